/*
 * A simple control that receives a posted value under its key.
 */
using System.Web.UI;

namespace Privobex.Web.Controls
{
    public interface ISimplePostControl : ISimpleControl
    {
        string Key { get; set; }
        void SetValue(string value);
        void ProcessValidPost();
    }
}
