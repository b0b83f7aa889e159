// Plays Revit's part with the add-in, on the Revit stand-in: starts it, clicks its button once on a floor plan,
// shows what the document then holds and shuts the add-in down. With --belvilix the BelviLix add-on is loaded.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Revit.QuavaRio;
using Welvidor.BelviLix;

namespace RevitHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var host = new UIControlledApplication();
            if (args.Contains("--belvilix"))
            {
                host.LoadedApplications.Add(new BelviLixApplication());
            }
            var addIn = new QuavaRioApplication();
            Report(() => Console.WriteLine("OnStartup: " + addIn.OnStartup(host)));
            foreach (RibbonPanel panel in host.GetRibbonPanels(Tab.AddIns))
            {
                Console.WriteLine("Ribbon panel: " + panel.Name);
                foreach (RibbonItem button in panel.Items)
                {
                    Console.WriteLine("  Button: " + button.ItemText);
                }
            }

            var document = new Document();
            var floorPlan = new UIDocument(document, new View { ViewType = ViewType.FloorPlan });
            var commandData = new ExternalCommandData(new UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2024" }, floorPlan));
            string message = string.Empty;
            Report(() => Console.WriteLine("InsertDevice: " + new InsertDevice().Execute(commandData, ref message, new ElementSet())));
            Console.WriteLine("Message: " + message);
            foreach (Element element in new FilteredElementCollector(document).Where(e => e is Family || e is FamilyInstance))
            {
                Console.WriteLine(element.GetType().Name + ": " + element.Name);
            }

            Report(() => Console.WriteLine("OnShutdown: " + addIn.OnShutdown(host)));
        }

        /// <summary>Revit reports an exception from an add-in and goes on.</summary>
        private static void Report(Action hostCall)
        {
            try
            {
                hostCall();
            }
            catch (Exception exc)
            {
                Console.WriteLine("Revit reports " + exc.GetType().Name + ": " + exc.Message);
            }
        }
    }
}
