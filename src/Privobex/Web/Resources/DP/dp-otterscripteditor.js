// dp-otterscripteditor: an Ace editor bound to a text observable.
DP.Component('dp-otterscripteditor', {
    createViewModel: function (params, info) {
        var host = $('<div style="height:300px"></div>').appendTo(info.element);
        var editor = ace.edit(host[0]);
        editor.setValue(ko.unwrap(params.Text) || '', -1);
        editor.setReadOnly(!!ko.unwrap(params.ReadOnly));
        if (ko.isObservable(params.Text))
            editor.session.on('change', function () { params.Text(editor.getValue()); });
        return {};
    }
}, '<div></div>');
