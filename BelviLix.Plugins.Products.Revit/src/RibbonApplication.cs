/*
 * Builds the plugin's ribbon controls on Revit's Add-Ins tab. It finds or creates a panel named
 * after the customer and adds push buttons either to that panel or to a split button. It also
 * converts GDI bitmaps into WPF image sources for button icons. Callers get the panel first, then
 * convert each icon and pass it to the button methods.
 */
using Autodesk.Revit.UI;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace BelviLix.Plugins.Products.Revit
{
    public class RibbonApplication
    {
        private string customerName;

        public RibbonApplication(string customerName)
        {
            this.customerName = customerName;
        }

        public RibbonPanel GetPluginRibbonPanel(UIControlledApplication application)
        {
            RibbonPanel ribbonPanel = null;

            try
            {
                // If creation throws Revit's ArgumentException, the Add-Ins panels are searched
                // for one with the same name. With several matches the last one wins; with none
                // the method returns null.
                ribbonPanel = application.CreateRibbonPanel(Tab.AddIns, this.customerName);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                // Find already existing panel
                foreach (var panel in application.GetRibbonPanels(Tab.AddIns))
                {
                    if (panel.Name.Equals(this.customerName))
                    {
                        ribbonPanel = panel;
                    }
                }
            }

            return ribbonPanel;
        }

        public void AddPluginButton(Assembly assembly, RibbonPanel panel, string commandName, string className, ImageSource largeImage = null, ImageSource image = null, string toolTip = null, string longDescription = null, ImageSource toolTipImage = null)
        {

            // The internal button name is the command name with every space removed, so "Insert
            // Device" becomes "InsertDevice"; the split-button overload below only trims outer
            // spaces. The command class is loaded from the given assembly's file.
            PushButton pushButton = panel.AddItem(new PushButtonData(
                commandName.Replace(" ", String.Empty), commandName, assembly.Location, className)) as PushButton;

            pushButton.Image = image;
            pushButton.LargeImage = largeImage;
            pushButton.ToolTip = toolTip;
            pushButton.LongDescription = longDescription;
            pushButton.ToolTipImage = toolTipImage;
        }

        public void AddPluginButton(Assembly assembly, SplitButton splitButton, string commandName, string className, ImageSource largeImage = null, ImageSource image = null, string toolTip = null, string longDescription = null, ImageSource toolTipImage = null)
        {
            PushButtonData btnData = new PushButtonData(commandName.Trim(), commandName, assembly.Location, className);

            btnData.ToolTip = toolTip;
            btnData.LongDescription = longDescription;
            btnData.Image = image;
            btnData.LargeImage = largeImage;
            btnData.ToolTipImage = toolTipImage;

            splitButton.AddPushButton(btnData);
        }

        public ImageSource ToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap creates an unmanaged GDI bitmap that the caller must release, so the
            // handle is freed with DeleteObject right after conversion. A failed delete throws a
            // Win32Exception built from the last Win32 error.
            IntPtr handle = bitmap.GetHbitmap();
            ImageSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    handle,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(handle))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return source;
        }

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr theObject);
    }
}
