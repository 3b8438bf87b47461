/*
 * Policy choosing between executing only on change or executing every time.
 */
using Privobex.Otter.Data;

namespace Privobex.Otter.Plans
{
    [UndisclosedAttribute]
    public enum ExecutionPolicy
    {
        ExecuteOnChange,
        AlwaysExecute
    }
}
