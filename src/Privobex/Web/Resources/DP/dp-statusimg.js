// dp-statusimg: a small status icon (Success, Warning, Error, ...).
DP.Component('dp-statusimg', function (params) {
    this.Status = params.Status;
    this.Size = params.Size;
}, '<span class="dp-statusimg" data-bind="attr: { title: ko.unwrap(Status) }, css: String(ko.unwrap(Status)).toLowerCase(), style: { width: Size, height: Size }"></span>');
