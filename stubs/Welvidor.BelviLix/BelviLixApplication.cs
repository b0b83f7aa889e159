// Stand-in for the BelviLix add-on itself: an external application that Revit loads beside this add-in and
// that hands out its API. It keeps the products it is given and installs nothing into a model.
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.API.V1;

namespace Welvidor.BelviLix
{
    public class BelviLixApplication : IExternalApplication, IApiAccess, IApi, IProductManagement
    {
        private readonly Dictionary<string, byte[]> products = new Dictionary<string, byte[]>();

        public IApi Api { get { return this; } }
        public IProductManagement ProductManagement { get { return this; } }

        public Result OnStartup(UIControlledApplication application) { return Result.Succeeded; }
        public Result OnShutdown(UIControlledApplication application) { return Result.Succeeded; }

        public ApiStatusCode AddProductToDataset(MemoryStream qpdStream, int productClass, string deviceType, ref string productId)
        {
            if (productClass <= 0) return ApiStatusCode.NotSupported;
            if (qpdStream == null || qpdStream.Length == 0) return ApiStatusCode.Fail;
            products[productClass + "/" + productId] = qpdStream.ToArray();
            return ApiStatusCode.Success;
        }

        public ApiStatusCode StartProductInstallation(int productClass, string productId)
        {
            return products.ContainsKey(productClass + "/" + productId) ? ApiStatusCode.Success : ApiStatusCode.Fail;
        }
    }
}
