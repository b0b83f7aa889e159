/*
 * Registers a Revit add-in that adds one ribbon button for inserting ventilation devices. When the
 * button runs, the InsertDevice command builds a new QuavaRioApplication, initialises it from the
 * command data and calls CommandInsertDevice. That call first runs an update check, then hands
 * insertion to the ventilation base class along with the plugin version. Errors are shown to the
 * user, labelled with the customer application name and version.
 */
using System;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Reflection;
using BelviLix.Plugins.Revit.QuavaRio.Properties;
using BelviLix.Plugins.Products.Revit.Ventilation;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.QuavaRio.ConnectionModule;

namespace BelviLix.Plugins.Revit.QuavaRio
{
    public class QuavaRioApplication : VentilationRevitApplication, IExternalApplication
    {
        private const string CustomerName = "Brinevan";
        private const string AppPluginName = "Brinevan Vent.X BelviLix Plugin for Revit";
        private const string DimensionApp = "Vent.X";
        public const string RevitCommandInsertDevice = "Insert Vent.X device";
        private const string PluginsRegistrySubKey = "Vent.X";

        private Updater updater;

        public System.Version PluginVersion { get; set; }
        public string AppName { get; set; }

        /// <summary>
        /// Sets up the updater to run PluginUpdater.exe from the folder of the executing assembly.
        /// CreateCustomerData must run before Logo, ApplicationName and the registry settings are
        /// assigned, because it replaces the CustomerData object.
        /// </summary>
        public QuavaRioApplication() : base(AppPluginName, "BelviLix.Plugins.Revit.Brinevan.VentX.dll.log4net")
        {
            updater = new Updater(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PluginUpdater.exe", "mcrev", AppPluginName, PluginsRegistrySubKey, false);
            ventilationConnModule = new QuavaRioConnectionModule();
            PluginVersion = GetAssemblyPluginVersion();
            AppName = GetAssemblyTitle();
            CustomerData = CustomerData.CreateCustomerData(CustomerName, AppPluginName);
            CustomerData.Logo = Properties.Resources.customerLogo;
            CustomerData.ApplicationName = AppName;
            CustomerData.PluginRegistryKey = "SOFTWARE\\Brinevan\\Brinevan Vent.X BelviLix Plugin";
            CustomerData.ConfiguratorWebAppUrlRegValue = "SelectionURL";
            // GetConfiguratorUrl is given the registry value name above and a literal address.
            CustomerData.WebApplicationUrl = CustomerData.GetConfiguratorUrl("http://configurator.example/search_terminals.xhtml");
        }

        public override Result OnStartup(UIControlledApplication application)
        {
            // The base startup runs before the ribbon panel is created, so base initialisation is
            // done first.
            base.OnStartup(application);
            
            RibbonPanel ribbonPanel = CreateRibbonPanel(application);

            // This type-name string must match the full name of the InsertDevice class below, or
            // the button cannot locate its command.
            AddPluginButtonToPanel(Assembly.GetExecutingAssembly(), ribbonPanel, RevitCommandInsertDevice, "BelviLix.Plugins.Revit.QuavaRio.InsertDevice",
                Resources.Insert_32, Resources.Insert_16, "Inserts a new Vent.X device", 
                "Insert a new Vent.X air diffuser device to BelviLix project\r\nwith Vent.X selection tool.", Resources.customerLogoRibbon);

            return Result.Succeeded;
        }

        public void CommandInsertDevice()
        {
           try
            {
                // Any positive result from the check stops insertion without an error. Zero or a
                // negative value lets insertion go ahead.
                if (updater.Check(false) > 0)
                {
                    return;
                }

                base.CommandInsert(this.PluginVersion);
            }
            catch (System.Exception ex)
            {
                // Exceptions are handled here, so insertion failures don't reach the catch block
                // in Execute.
                base.ShowException(ex, CustomerData.GetApplicationNameVersion());
            }
        }
    }


    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class InsertDevice : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Each run creates a fresh instance, so no state is shared with the instance Revit
            // started. InitCommand must be called before CommandInsertDevice.
            QuavaRioApplication application = new QuavaRioApplication();
            try
            {
                application.InitCommand(commandData);
                application.CommandInsertDevice();
            }
            catch (System.Exception ex)
            {
                // The message is passed back to Revit along with the Failed result.
                message = ex.Message;
                application.ShowException(ex, application.CustomerData.GetApplicationNameVersion());
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Result.Succeeded;
        }
    }

}
