// inedojq_codeeditor: turns a textarea into an Ace editor that writes back into the textarea.
(function ($) {
    $.fn.inedojq_codeeditor = function (options) {
        options = options || {};
        return this.each(function () {
            var area = $(this).hide();
            var host = $('<div class="code-editor" style="height:300px"></div>').insertAfter(area);
            var editor = ace.edit(host[0]);
            editor.setValue(area.val(), -1);
            if (options.mode) editor.session.setMode('ace/mode/' + options.mode);
            editor.setReadOnly(!!options.readOnly);
            editor.session.on('change', function () { area.val(editor.getValue()); });
        });
    };
})(jQuery);
