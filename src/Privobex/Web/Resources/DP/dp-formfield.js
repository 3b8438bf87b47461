// dp-formfield: a labelled row around a field.
DP.Component('dp-formfield', function (params) {
    this.Label = params.Label;
}, '<div class="form-field"><label data-bind="text: Label"></label><!-- ko template: { nodes: $componentTemplateNodes } --><!-- /ko --></div>');
