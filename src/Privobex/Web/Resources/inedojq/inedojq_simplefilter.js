// inedojq_simplefilter: shows only the items of a list whose text contains the filter box's text.
function inedojq_simplefilter(options) {
    options = options || {};
    var box = jQuery(options.filterSelector || options.textBoxSelector);
    box.on('input keyup', function () {
        var text = (box.val() || '').toLowerCase();
        jQuery(options.itemSelector || options.listSelector).each(function () {
            jQuery(this).toggle(jQuery(this).text().toLowerCase().indexOf(text) >= 0);
        });
    });
}
