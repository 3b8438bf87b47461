// knockout-modal: binding that opens its URL in a framed dialog when the element is clicked.
ko.bindingHandlers.modal = {
    init: function (element, valueAccessor) {
        jQuery(element).on('click', function () {
            var v = ko.unwrap(valueAccessor());
            return inedojq_frameddialog(typeof v === 'string' ? v : v.url, v);
        });
    }
};
