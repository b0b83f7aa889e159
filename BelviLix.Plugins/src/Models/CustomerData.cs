using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// What one customer's plug-in shows and where it keeps its settings and temporary files.
    /// </summary>
    public class CustomerData
    {
        /// <summary>The customer data in force, published by the application at startup.</summary>
        public static CustomerData CustomerSpecificData { get; set; }

        public string Customer { get; set; }
        public string ApplicationName { get; set; }
        public Bitmap Logo { get; set; }
        public string PluginRegistryKey { get; set; }
        public string ConfiguratorWebAppUrlRegValue { get; set; }
        public string WebApplicationUrl { get; set; }

        /// <summary>The application's temp folder; the temporary QPD databases are made here.</summary>
        public string TempFolder { get; private set; }

        public static CustomerData CreateCustomerData(string customer, string pluginName)
        {
            return new CustomerData
            {
                Customer = customer,
                ApplicationName = pluginName,
                TempFolder = Path.Combine(Path.GetTempPath(), customer, pluginName)
            };
        }

        /// <summary>The selector's address from the registry, the current user's first, else the default.</summary>
        public string GetConfiguratorUrl(string defaultUrl)
        {
            foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = root.OpenSubKey(PluginRegistryKey))
                {
                    string url = key?.GetValue(ConfiguratorWebAppUrlRegValue) as string;
                    if (!string.IsNullOrEmpty(url))
                    {
                        return url;
                    }
                }
            }
            return defaultUrl;
        }

        /// <summary>The application name and the version of the add-in that asks.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetApplicationNameVersion()
        {
            var version = Assembly.GetCallingAssembly().GetName().Version;
            return $"{ApplicationName} {version.Major}.{version.Minor}.{version.Build}";
        }

        public void ApplicationTempFilesClear()
        {
            if (Directory.Exists(TempFolder))
            {
                Directory.Delete(TempFolder, true);
            }
        }
    }
}
