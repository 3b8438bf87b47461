// dp-tagtextbox: a select2 tag box bound to an observable array of strings.
DP.Component('dp-tagtextbox', function (params) {
    this.params = params;
}, '<input type="hidden" data-bind="value: ko.unwrap(params.SelectedTags || []).join(\',\')" />');
