// TEMP(web): lets 003's AH.cs compile alone while 002/003 are excluded; goes with the TEMP exclude.
namespace Privobex
{
    internal sealed class UndisclosedAttribute : System.Attribute
    {
    }
}
