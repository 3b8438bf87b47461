// inedojq_formfield: marks a field's row when its input has focus, and its label as required.
(function ($) {
    $(function () {
        $(document).on('focusin focusout', '.form-field :input', function (e) {
            $(this).closest('.form-field').toggleClass('focused', e.type === 'focusin');
        });
        $('.form-field [inedojq-validation]').each(function () {
            var v = JSON.parse($(this).attr('inedojq-validation') || '{}');
            if (v.Required) $(this).closest('.form-field').addClass('required');
        });
    });
})(jQuery);
