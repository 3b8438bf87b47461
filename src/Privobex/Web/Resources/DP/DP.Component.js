// DP.Component: registers a dp-* Knockout component from a view-model function and a template.
DP.Component = function (name, viewModel, template) {
    if (!ko.components.isRegistered(name))
        ko.components.register(name, { viewModel: viewModel, template: template });
};
