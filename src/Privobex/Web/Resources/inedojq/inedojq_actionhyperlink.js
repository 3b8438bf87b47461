// inedojq_actionhyperlink: posts to an action URL, then redirects, re-renders a part or reloads.
function inedojq_actionhyperlink(url, options) {
    options = options || {};
    if (options.confirm && !window.confirm(options.confirm))
        return false;
    jQuery.post(url).done(function () {
        if (options.redirectOnClose) window.location.href = options.redirectOnClose;
        else if (options.updateSelector && window.inedojq_partialrender) inedojq_partialrender(options.updateSelector, options.updateData);
        else if (options.refreshOnClose) window.location.reload();
    });
    return false;
}
