// inedojq_initmodal: sizes the dialog that holds this page to the page's modal settings.
function inedojq_initmodal(options) {
    options = options || {};
    var p = window.parent;
    if (!p || p === window || !p.jQuery) return;
    var box = p.jQuery('iframe[name="' + window.name + '"]').parent();
    var w = options.w || options.Width || options.minw || options.MinimumWidth;
    var h = options.h || options.Height || options.minh || options.MinimumHeight;
    if (w) box.dialog('option', 'width', w);
    if (h) box.dialog('option', 'height', h);
}
