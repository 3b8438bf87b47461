// dp-content: shows HTML fetched from a URL.
DP.Component('dp-content', function (params) {
    var self = this;
    self.Html = ko.observable('');
    var url = ko.unwrap(params.Url);
    if (url) $.get(url).done(function (html) { self.Html(html); });
}, '<div data-bind="html: Html"></div>');
