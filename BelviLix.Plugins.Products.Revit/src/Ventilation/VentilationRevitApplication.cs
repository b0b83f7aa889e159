/*
 * Connects the shared ventilation application to Revit's add-in lifecycle. OnStartup creates the
 * Revit ventilation service and runs base initialization. CreateRibbonPanel and the button helpers
 * then build the ribbon, and each command calls InitCommand to capture the Revit application and
 * active document and hand them to the service. CommandInsert guards the base insert with a view
 * check, and the platform overrides answer from the captured service and application. OnShutdown
 * clears the customer's temporary files.
 */
using Autodesk.Revit.UI;
using BelviLix.Plugins.Models;
using System;
using System.Drawing;
using System.Reflection;
using BelviLix.Plugins.UI;

namespace BelviLix.Plugins.Products.Revit.Ventilation
{
    public class VentilationRevitApplication : VentilationApplication
    {
        protected Autodesk.Revit.ApplicationServices.Application revitApp;
        protected Autodesk.Revit.UI.UIDocument                   revitDoc;
        private RibbonApplication                                ribbonApplication;
        private VentilationRevitService                          revitService;

        public VentilationRevitApplication(string pluginName, string loggingConfigurationFile)
            : base(pluginName, loggingConfigurationFile)
        {
        }

        public RibbonPanel CreateRibbonPanel(UIControlledApplication application)
        {
            // The RibbonApplication is created here, so both button helpers need this method to
            // have run first; the panel is named after the customer in CustomerData.
            this.ribbonApplication = new RibbonApplication(this.CustomerData.Customer);
            return this.ribbonApplication.GetPluginRibbonPanel(application);
        }

        public void AddPluginButtonToPanel(Assembly assembly, RibbonPanel panel, string commandName, string className, Bitmap largeImage = null, Bitmap image = null, string toolTip = null, string longDescription = null, Bitmap toolTipImage = null)
        {
            ribbonApplication.AddPluginButton(assembly, panel, commandName, className, ribbonApplication.ToImageSource(largeImage), ribbonApplication.ToImageSource(image), toolTip, longDescription, ribbonApplication.ToImageSource(toolTipImage));
        }
        
        public void AddPluginButtonToSplitButton(Assembly assembly, SplitButton splitButton, string commandName, string className, Bitmap largeImage = null, Bitmap image = null, string toolTip = null, string longDescription = null, Bitmap toolTipImage = null)
        {
           
            ribbonApplication.AddPluginButton(assembly, splitButton, commandName, className, ribbonApplication.ToImageSource(largeImage), ribbonApplication.ToImageSource(image), toolTip, longDescription, ribbonApplication.ToImageSource(toolTipImage));
        }

        public int InitCommand(ExternalCommandData commandData)
        {
            this.revitApp = commandData.Application.Application;
            this.revitDoc = commandData.Application.ActiveUIDocument;

            // The service comes from the base field set in OnStartup; if it is not a
            // VentilationRevitService it receives no Revit context. The method returns 0 in every
            // case.
            this.revitService = ventilationService as VentilationRevitService;
            if (null != this.revitService)
            {
                this.revitService.Initialize(this.revitApp, this.revitDoc);
            }

            return 0;
        }

        public virtual Result OnStartup(UIControlledApplication application)
        {
            try
            {   
                // Initialize ventilation service
                ventilationService = new VentilationRevitService(application);

                // Base intialization
                Initialize();
            }
            catch (Exception exc)
            {
                this.ShowException(exc, this.PluginName);
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        public virtual Result OnShutdown(UIControlledApplication application)
        {
            // clear temp files
            this.CustomerData.ApplicationTempFilesClear();

            return Result.Succeeded;
        }
        public void CommandInsert(Version pluginVersion)
        {
            // The base insert runs only when the active view passes the check; otherwise the user
            // has already been shown the reason.
            if (RevitUtils.CheckValidRevitView(CustomerSpecificData.ApplicationName, revitDoc))
            {
                base.CommandInsert(pluginVersion);
            }
        }

        public override string GetPlatformName()
        {
            // Reads the service captured by InitCommand, so a command must have been initialized
            // before the platform name is asked for.
            if (this.revitService.BelviLixLoaded)
            {
                return "MCRevit";
            }
            else
            {
                return "Revit";
            }
        }
        public override string GetPlatformVersion()
        {
            return this.revitApp.VersionNumber;
        }
    }
}
