// DP: DpContext binds a page's model (the invocation written by DpPageBase/DpControlBase) to its
// root element with Knockout, checks the model's validators and posts the model back as JSON.
var DP = DP || {};
function DpContext(invocation) {
    this.invocation = invocation;
}
DpContext.prototype.Initialize = function () {
    var self = this, inv = this.invocation;
    var vm = ko.mapping.fromJS(inv.Data || {});
    $.each(inv.Computeds || [], function (i, c) { vm[c.Name] = ko.pureComputed(c.Computed, vm); });
    vm.Errors = ko.observableArray([]);
    vm.Posting = ko.observable(false);
    vm.$dp = self;
    this.model = vm;
    ko.applyBindings(vm, document.getElementById(inv.RootElementId));
    if (inv.RefreshInterval)
        setInterval(function () { self.Post(); }, inv.RefreshInterval * 1000);
};
DpContext.prototype.Validate = function () {
    var vm = this.model, errors = [];
    $.each(this.invocation.Validators || [], function (i, p) {
        var v = p.Validator, value = ko.unwrap(vm[p.Name]);
        var text = value === null || value === undefined ? '' : String(value);
        if (v.Required && !$.trim(text)) errors.push(p.Name + ' is required.');
        else if (text && v.Type === 1 && !/^-?\d+$/.test(text)) errors.push(p.Name + ' must be a whole number.');
        else if (text && v.Type === 2 && isNaN(Number(text))) errors.push(p.Name + ' must be a number.');
        else if (text && v.Pattern && !new RegExp('^(?:' + v.Pattern + ')$').test(text)) errors.push(p.Name + ' is not in the expected format.');
    });
    vm.Errors(errors);
    return errors.length === 0;
};
DpContext.prototype.Request = function (headers) {
    return $.ajax({
        url: this.invocation.PostUrl,
        type: 'POST',
        contentType: 'application/json',
        dataType: 'json',
        headers: headers,
        data: JSON.stringify(ko.mapping.toJS(this.model))
    });
};
DpContext.prototype.Post = function () {
    var self = this, vm = this.model;
    if (!this.Validate()) return;
    // the properties whose [DpValidate] names a server validator are asked first; any message stops the save
    var checks = $.map(this.invocation.Validators || [], function (p) { return p.Validator.Server ? self.ValidateOnServer(p.Name) : null; });
    $.when.apply($, checks).done(function () { if (!vm.Errors().length) self.Save(); });
};
DpContext.prototype.Save = function () {
    var vm = this.model;
    vm.Posting(true);
    this.Request({ 'x-inedodp-ptype': 'default' })
        .done(function (data, status, xhr) {
            var redirect = xhr.getResponseHeader('x-inedodp-redirect');
            var close = xhr.getResponseHeader('x-inedodp-closemodal');
            if (redirect) { window.location.href = redirect; return; }
            if (close && window.parent !== window && window.parent.inedojq_frameddialog_close) {
                var o = JSON.parse(close);
                window.parent.inedojq_frameddialog_close(window.name, o.RedirectParentUrl, o.TriggerRefresh, o.CloseModalArgs);
                return;
            }
            ko.mapping.fromJS(data, vm);
        })
        .fail(function (xhr) { vm.Errors([xhr.responseText || xhr.statusText]); })
        .always(function () { vm.Posting(false); });
};
DpContext.prototype.ValidateOnServer = function (propertyName) {
    var vm = this.model;
    return this.Request({ 'x-inedodp-ptype': 'validate', 'x-inedodp-vprop': propertyName })
        .done(function (r) { if (r && !r.IsValid) vm.Errors.push(r.Message); });
};
ko.bindingHandlers.dp = {
    init: function (element, valueAccessor, allBindings, viewModel, bindingContext) {
        $(element).on('click', function () {
            var dp = bindingContext.$root.$dp;
            dp[ko.unwrap(valueAccessor())]();
            return false;
        });
    }
};
