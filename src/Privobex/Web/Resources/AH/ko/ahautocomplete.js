// ahautocomplete: Knockout binding that gives an input jQuery UI autocomplete over a list.
ko.bindingHandlers.ahautocomplete = {
    init: function (element, valueAccessor) {
        $(element).autocomplete({ source: ko.unwrap(valueAccessor()) || [], minLength: 0 });
    }
};
