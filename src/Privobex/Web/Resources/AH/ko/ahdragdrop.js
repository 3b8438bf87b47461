// ahdragdrop: Knockout binding that makes a list sortable and writes the new order back.
ko.bindingHandlers.ahdragdrop = {
    init: function (element, valueAccessor) {
        var list = valueAccessor();
        $(element).sortable({
            update: function (e, ui) {
                var from = ko.utils.arrayIndexOf(list(), ko.dataFor(ui.item[0]));
                var to = ui.item.index();
                $(element).sortable('cancel');
                var item = list.splice(from, 1)[0];
                list.splice(to, 0, item);
            }
        });
    }
};
