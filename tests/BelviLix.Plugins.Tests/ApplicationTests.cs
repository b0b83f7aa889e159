/*
 * Drives QuavaRioApplication as Revit would. Start runs OnStartup on a host until the WPF images
 * fail, which leaves the service and customer data set. Tests then read the configurator URL from
 * the registry or its default, check that OnShutdown deletes the temp folder, and check that the
 * platform name depends on whether a BelviLixApplication is among the host's loaded applications.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Revit.QuavaRio;
using Microsoft.Win32;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    /// <summary>
    /// The add-in as Revit starts it, runs its command and shuts it down.
    /// </summary>
    public class ApplicationTests
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER whose SelectionURL value, when present, replaces the default
        /// configurator URL.
        /// </summary>
        private const string PluginRegistryKey = "SOFTWARE\\Brinevan\\Brinevan Vent.X BelviLix Plugin";

        private static QuavaRioApplication Start(UIControlledApplication host)
        {
            var application = new QuavaRioApplication();
            // The ribbon button's images are WPF's, which doesn't load under Mono; the service and the
            // customer data are set before that.
            Assert.IsType<TypeLoadException>(Record.Exception(() => application.OnStartup(host)));
            return application;
        }

        [Fact]
        public void ConfiguratorUrlComesFromTheRegistryElseTheDefault()
        {
            // With false, DeleteSubKeyTree does not throw when the key is absent, so the default
            // URL is checked from a clean state on any machine.
            Registry.CurrentUser.DeleteSubKeyTree(PluginRegistryKey, false);
            Assert.Equal("http://configurator.example/search_terminals.xhtml", new QuavaRioApplication().CustomerData.WebApplicationUrl);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PluginRegistryKey))
            {
                key.SetValue("SelectionURL", "http://localhost:8080/selector");
            }
            try
            {
                Assert.Equal("http://localhost:8080/selector", new QuavaRioApplication().CustomerData.WebApplicationUrl);
            }
            finally
            {
                // Removing the key even when the assertion fails keeps the next run's default
                // check valid.
                Registry.CurrentUser.DeleteSubKeyTree(PluginRegistryKey, false);
            }
        }

        [Fact]
        public void ShutdownClearsTheTempFolder()
        {
            var host = new UIControlledApplication();
            QuavaRioApplication application = Start(host);
            string tempFolder = application.CustomerData.TempFolder;
            // CreateDirectory does nothing if the folder already exists. The file written next
            // makes shutdown remove a folder that is not empty.
            Directory.CreateDirectory(tempFolder);
            File.WriteAllText(Path.Combine(tempFolder, "left.qpd"), "records");

            Assert.Equal(Result.Succeeded, application.OnShutdown(host));

            Assert.False(Directory.Exists(tempFolder));
        }

        [Theory]
        [InlineData(true, "MCRevit")]
        [InlineData(false, "Revit")]
        public void PlatformIsMcRevitWhenTheBelviLixAddOnIsLoaded(bool loaded, string platformName)
        {
            var host = new UIControlledApplication();
            if (loaded)
            {
                // Only this case registers the add-on among the host's loaded applications, which
                // turns the platform name from Revit into MCRevit.
                host.LoadedApplications.Add(new BelviLixApplication());
            }
            Start(host);

            // A second instance that was never started is asked, so the platform it reports must
            // come from what Start set up, not from this object's own startup.
            var command = new QuavaRioApplication();
            var document = new UIDocument(new Document(), new View { ViewType = ViewType.FloorPlan });
            // The version number given to the Application is what GetPlatformVersion returns.
            command.InitCommand(new ExternalCommandData(new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2024" }, document)));

            Assert.Equal(platformName, command.GetPlatformName());
            Assert.Equal("2024", command.GetPlatformVersion());
        }
    }
}
