using System.Linq;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.API.V1;

namespace BelviLix.Plugins.McRevClient
{
    /// <summary>
    /// Finds the BelviLix add-on among the host's loaded applications.
    /// </summary>
    public class McRevApiClient
    {
        private readonly string clientId;

        public McRevApiClient(string clientId)
        {
            this.clientId = clientId;
        }

        /// <summary>The add-on's API; null when the add-on isn't loaded.</summary>
        public static IApiAccess ApiAccess { get; private set; }

        public void Initalize(UIControlledApplication application)
        {
            ApiAccess = application.LoadedApplications.OfType<IApiAccess>().FirstOrDefault();
        }
    }
}
