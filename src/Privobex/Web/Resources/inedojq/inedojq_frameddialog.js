// inedojq_frameddialog: opens a URL in a jQuery UI dialog holding an iframe; the page inside
// closes it with inedojq_frameddialog_close (CloseModalPage) or a 'dialogclose' trigger.
(function ($) {
    var count = 0;
    window.inedojq_frameddialog = function (url, options) {
        options = options || {};
        var name = 'inedojq_frame' + (++count);
        var frame = $('<iframe frameborder="0" style="width:100%;height:100%"></iframe>').attr('name', name).attr('src', url);
        var box = $('<div></div>').append(frame).appendTo(document.body);
        box.dialog({
            modal: true,
            width: options.width || 600,
            height: options.height || 400,
            resizable: !!options.resizable,
            close: function () { box.remove(); }
        });
        frame.on('dialogclose', function (e, args) { finish(box, $.extend({}, options, args)); });
        box.data('inedojq-options', options);
        return false;
    };
    window.inedojq_frameddialog_close = function (frameName, redirectUrl, refresh, args) {
        var box = $('iframe[name="' + frameName + '"]').parent();
        finish(box, $.extend({}, box.data('inedojq-options'), { redirectOnClose: redirectUrl, refreshOnClose: refresh, args: args }));
    };
    function finish(box, options) {
        box.dialog('close');
        if (options.redirectOnClose) window.location.href = options.redirectOnClose;
        else if (options.updateSelector) inedojq_partialrender(options.updateSelector, options.updateData);
        else if (options.refreshOnClose) window.location.reload();
    }
    window.inedojq_partialrender = function (selector, data) {
        $.ajax({ url: window.location.href, headers: { 'inedojq-partialrender': data } })
            .done(function (html) { $(selector).replaceWith(html); });
    };
    $.fn.inedojq_frameddialog = function (options) {
        return this.each(function () { inedojq_frameddialog($(this).attr('href'), options); });
    };
})(jQuery);
