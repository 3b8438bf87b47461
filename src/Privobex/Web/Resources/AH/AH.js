// AH: the framework's client helpers; AhValidation shows the server's validation results next to
// each field and checks required fields before a form is sent.
var AH = AH || {};
AH.parseJson = function (text) { try { return text ? JSON.parse(text) : null; } catch (e) { return null; } };
var AhValidation = {
    InitializeForms: function () {
        $('[inedojq-validationresults]').each(function () {
            var r = AH.parseJson($(this).attr('inedojq-validationresults'));
            if (r && !r.IsValid)
                AhValidation.ShowError(this, r.Message);
        });
        $('form').on('submit', function () { return AhValidation.ValidateForm(this); });
    },
    ShowError: function (field, message) {
        $(field).addClass('validation-error').next('.validation-message').remove();
        $('<span class="validation-message"></span>').text(message || '*').insertAfter(field);
    },
    ValidateForm: function (form) {
        var ok = true;
        $(form).find('[inedojq-validation]').each(function () {
            var v = AH.parseJson($(this).attr('inedojq-validation')) || {};
            if (v.Required && !$.trim($(this).val())) {
                AhValidation.ShowError(this, (v.FieldName || 'This field') + ' is required.');
                ok = false;
            }
        });
        return ok;
    },
    Submit: function (link, cmd) {
        var form = $(link).closest('form');
        if (!form.length) return false;
        $('<input type="hidden" />').attr('name', cmd.Item1).val(cmd.Item2).appendTo(form);
        if (AhValidation.ValidateForm(form[0])) form[0].submit();
        return false;
    }
};
