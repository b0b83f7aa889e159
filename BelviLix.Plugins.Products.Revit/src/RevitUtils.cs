/*
 * Decides whether a product may be inserted, based on the active Revit document and view. It
 * rejects family documents, the project browser, and elevation or section views, in that order,
 * and shows a stop message box titled with the application name for the first rule that fails. Any
 * other view type is accepted and returns true without a dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;

namespace BelviLix.Plugins.Products.Revit
{
    public class RevitUtils
    {
        public static bool CheckValidRevitView(string appName, UIDocument uiDoc)
        {
            string  errorMsg = string.Empty;
            bool    canInsert = false;

            // Check Family Document
            if (uiDoc.Document.IsFamilyDocument)
            {
                errorMsg = "Command is not allowed in Family document.";
            }

            else if (uiDoc.ActiveView.ViewType == ViewType.ProjectBrowser)
            {
                errorMsg = "Please select Floor plan view.";
            }
            else if (uiDoc.ActiveView.ViewType == ViewType.Elevation || uiDoc.ActiveView.ViewType == ViewType.Section)
            {
                errorMsg = "This type of component cannot be placed in Elevation or Section view.";
            }
            else
            {
                canInsert = true;
            }

            if (!canInsert)
            {
                MessageBox.Show(errorMsg, appName, MessageBoxButton.OK, MessageBoxImage.Stop);
            }

            return canInsert;
        }
    }
}
