// Stand-in for Welvidor.BelviLix.API.V1, the API of the BelviLix add-on for Revit, which can't be had here.
using System.IO;

namespace Welvidor.BelviLix.API.V1
{
    public enum ApiStatusCode { Success, Fail, NotSupported }

    public interface IApiAccess
    {
        IApi Api { get; }
    }

    public interface IApi
    {
        IProductManagement ProductManagement { get; }
    }

    public interface IProductManagement
    {
        ApiStatusCode AddProductToDataset(MemoryStream qpdStream, int productClass, string deviceType, ref string productId);
        ApiStatusCode StartProductInstallation(int productClass, string productId);
    }
}
