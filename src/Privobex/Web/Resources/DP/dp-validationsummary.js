// dp-validationsummary: lists the context's validation errors.
DP.Component('dp-validationsummary', function (params, info) {
    this.Errors = params && params.Errors ? params.Errors : ko.observableArray([]);
}, '<ul class="dp-validationsummary" data-bind="foreach: Errors"><li data-bind="text: $data"></li></ul>');
