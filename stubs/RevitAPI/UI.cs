// Stand-in for the Revit API's user interface part (Autodesk.Revit.UI), which only Revit itself holds: the
// host's applications, the command context, the ribbon and the user's placement of an instance. Shows nothing.
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }
    public enum Tab { AddIns }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIDocument
    {
        public UIDocument(Document document, View activeView) { Document = document; ActiveView = activeView; }
        public Document Document { get; }
        public View ActiveView { get; }

        /// <summary>The user clicks once in the view: one instance of the symbol is placed.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol symbol)
        {
            // There is no cancel and no check here. In Revit the user may place several instances,
            // and ending with Esc throws OperationCanceledException.
            Document.AddElement(new FamilyInstance(symbol));
        }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application, UIDocument activeUIDocument)
        {
            Application = application;
            ActiveUIDocument = activeUIDocument;
        }
        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public List<IExternalApplication> LoadedApplications { get; } = new List<IExternalApplication>();

        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName)
        {
            if (panels.Exists(p => p.Name == panelName))
            {
                throw new Exceptions.ArgumentException("A panel named " + panelName + " already exists.");
            }
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(Tab tab) { return panels; }
    }

    public class RibbonPanel
    {
        public RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public RibbonItem AddItem(PushButtonData data)
        {
            // Item names aren't checked for duplicates here, unlike Revit, which throws when the
            // name is already used in the panel.
            var button = new PushButton(data);
            Items.Add(button);
            return button;
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource ToolTipImage { get; set; }
    }

    public class RibbonItem
    {
        public string Name { get; protected set; }
        public string ItemText { get; protected set; }
    }

    public class PushButton : RibbonItem
    {
        /// <summary>
        /// Only the name, text and class name are copied here. The tooltip, long description and
        /// images set on the data are not carried over, unlike Revit, where the button takes them
        /// from the data.
        /// </summary>
        public PushButton(PushButtonData data) { Name = data.Name; ItemText = data.Text; ClassName = data.ClassName; }
        public string ClassName { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource ToolTipImage { get; set; }
    }

    public class SplitButton : RibbonItem
    {
        private readonly List<PushButton> buttons = new List<PushButton>();

        public PushButton AddPushButton(PushButtonData data)
        {
            var button = new PushButton(data);
            buttons.Add(button);
            return button;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : System.EventArgs { }
}
