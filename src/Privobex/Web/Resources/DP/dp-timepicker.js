// dp-timepicker: a text box with the jQuery timepicker, bound to a time string.
DP.Component('dp-timepicker', {
    createViewModel: function (params, info) {
        var input = $(info.element).find('input');
        input.timepicker({ timeFormat: ko.unwrap(params.TimeFormat) });
        return { Text: params.Text };
    }
}, '<input type="text" data-bind="value: Text" />');
