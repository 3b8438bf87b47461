// Stand-in for the SDK's variable template contracts (Privobex.Extensibility.VariableTemplates):
// the kinds of input a template variable takes, and list types whose values are computed.
using System.Collections.Generic;
using System.Threading.Tasks;
using Inedo.Documentation;
using Inedo.Serialization;

namespace Privobex.Extensibility.VariableTemplates
{
    /// <summary>
    /// The kind of a template variable. The four built-in kinds are the static instances; other
    /// kinds are persisted subclasses.
    /// </summary>
    public class VariableTemplateType
    {
        public static readonly VariableTemplateType Text = new BuiltInVariableTemplateType();
        public static readonly VariableTemplateType List = new BuiltInVariableTemplateType();
        public static readonly VariableTemplateType Checkbox = new BuiltInVariableTemplateType();
        public static readonly VariableTemplateType Constant = new BuiltInVariableTemplateType();

        private sealed class BuiltInVariableTemplateType : VariableTemplateType
        {
        }
    }

    public interface IVariableTemplate
    {
        string Name { get; }
        string Description { get; }
        VariableTemplateType Type { get; }
        string InitialValue { get; }
        bool Required { get; }
        bool Sensitive { get; }
        IReadOnlyList<string> ListValues { get; }
        bool ListRestrict { get; }
        bool ListMultiple { get; }
    }

    /// <summary>The scope a list of values is computed in.</summary>
    public sealed class VariableTemplateContext
    {
        public int? EnvironmentId { get; set; }
        public int? ServerId { get; set; }
    }

    /// <summary>A list type whose values are computed when the list is shown.</summary>
    public abstract class DynamicListVariableType : VariableTemplateType
    {
        public abstract Task<IEnumerable<string>> EnumerateListValuesAsync(VariableTemplateContext context);
        public abstract RichDescription GetDescription();
    }
}
