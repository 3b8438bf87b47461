// Stand-in for the outside SDK's licensing marker: a handler says whether it needs a licence.
namespace Privobex.Licensing
{
    public interface ILicenseable
    {
        bool LicenseRequired { get; }
    }
}
