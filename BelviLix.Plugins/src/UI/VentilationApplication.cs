/*
 * Holds the platform-independent part of a plug-in. The constructor names the plug-in and loads
 * the log4net settings. Initialize publishes this object's CustomerData as the shared instance.
 * CommandInsert asks the connection module for a device and hands any device it gets to the static
 * service. Subclasses give the platform name and version, and they must set the module and the
 * service before a command runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using log4net;
using log4net.Config;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// The platform-independent part of a ventilation plug-in: the selector hands a device to the service.
    /// </summary>
    public abstract class VentilationApplication
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(VentilationApplication));

        /// <summary>Static, since the host makes a new application object for each command, and only the
        /// one it started at startup has made the service.</summary>
        protected static VentilationService ventilationService;
        protected VentilationDIMSwConnectionModule ventilationConnModule;

        protected VentilationApplication(string pluginName, string loggingConfigurationFile)
        {
            PluginName = pluginName;
            Assembly assembly = GetType().Assembly;
            // GetType() is the concrete subclass, so the settings file is read from the folder of
            // the plug-in's own assembly and applied to that assembly's repository.
            XmlConfigurator.Configure(LogManager.GetRepository(assembly),
                new FileInfo(Path.Combine(Path.GetDirectoryName(assembly.Location), loggingConfigurationFile)));
        }

        public string PluginName { get; }
        public CustomerData CustomerData { get; set; }

        public CustomerData CustomerSpecificData
        {
            get { return CustomerData.CustomerSpecificData; }
        }

        public void Initialize()
        {
            // Until this runs, the shared CustomerSpecificData that other classes read stays null.
            CustomerData.CustomerSpecificData = CustomerData;
        }

        public void CommandInsert(Version pluginVersion)
        {
            // The platform name is upper-cased, so "Revit" is passed as "REVIT".
            AirDevice airDevice = ventilationConnModule.StartInsertOperation(GetPlatformName().ToUpper(), pluginVersion, CustomerData.ApplicationName);
            if (airDevice != null)
            {
                // The product code the service returns is discarded here.
                ventilationService.InsertAirDevice(airDevice);
            }
        }

        public void ShowException(Exception exc, string caption)
        {
            log.Error(caption, exc);
            MessageBox.Show(exc.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public Version GetAssemblyPluginVersion()
        {
            return GetType().Assembly.GetName().Version;
        }

        public string GetAssemblyTitle()
        {
            return GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        }

        public abstract string GetPlatformName();
        public abstract string GetPlatformVersion();
    }
}
