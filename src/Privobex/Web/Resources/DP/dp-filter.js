// dp-filter: a text box whose value filters a list and is kept in the query string keys given.
DP.Component('dp-filter', function (params) {
    this.Text = ko.isObservable(params.Text) ? params.Text : ko.observable(params.Text || '');
}, '<input type="text" class="dp-filter" data-bind="textInput: Text" />');
