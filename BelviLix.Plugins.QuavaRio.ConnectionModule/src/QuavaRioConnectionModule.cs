/*
 * Runs the air-device insert flow: shows the Brinevan web view, deserializes the XML it returns
 * into an AirDevice, validates it, then lets a platform-specific dialog fill in the selected
 * variant before returning the device. A cancelled dialog or an unmatched platformId returns null,
 * and any exception also returns null after showing an error box.
 */
namespace BelviLix.Plugins.QuavaRio.ConnectionModule
{
  using System;
  using BelviLix.Plugins.Models;
  using BelviLix.Plugins.Models.Ventilation;
  using BelviLix.Plugins.UI;
  using System.Windows;
  using BelviLix.Plugins.UI.Brinevan.VentX;

  public class QuavaRioConnectionModule : VentilationDIMSwConnectionModule
  {
    public override AirDevice StartInsertOperation(string platformId, Version pluginVersion, string applicationName)
    {
      try
      {
        string platformIdentifier = string.Empty;
        // Only "REVIT" is renamed, to "MCREVIT", and only for the page's Plugin parameter; "MCACA"
        // is passed unchanged.
        if (platformId == "REVIT")
        {
          platformIdentifier = "MC" + platformId;
        }
        else
        {
          platformIdentifier = platformId;
        }
        BrinevanView brinevanView = new BrinevanView(platformIdentifier, pluginVersion, applicationName, CustomerData.CustomerSpecificData);
        if (brinevanView.ShowDialog() == true)
        {
          //Build Air Device
          AirDevice airDevice = XmlSerializeUtils.DeserializeObject<AirDevice>(brinevanView.BrinevanOutput);

            // A device with a null or empty ID is marked as already existing in the database.
            if (string.IsNullOrEmpty(airDevice.ID))
            {
                //Set the value of DatabaseExistent to True
                airDevice.DatabaseExistent = true;
            }

            //Check validation
            if (airDevice == null || !airDevice.ProductCodes.Exists(prodCode => prodCode.Area == "ALL") 
              || !airDevice.Variants.Exists(variant => variant.Selected == "1")
              || !airDevice.Variants.Exists(variant => variant.ProductCodes.Exists(prodCode => prodCode.Area == "ALL")))
            {
              // Thrown when the device has no product code with Area "ALL", no variant has
              // Selected "1", or no variant has an "ALL" product code. That last variant need not
              // be the selected one. The catch turns this into the error box.
              throw new Exception();
            }
            //Get selected variant index
            int selectedIndex = airDevice.GetSelectedVariantIndex();
            // This switches on the raw platformId, not platformIdentifier, so "MCREVIT" arrives only
            // when the caller passes it directly.
            switch (platformId)
            {
              // The dialog is prefilled with a random user code built from "AirD" and the selected
              // variant's air flow. On OK, both values are written back to that variant.
              case "MCACA":
                InsertDialog acaInsertDialog = new InsertDialog
                  (applicationName_: applicationName,
                  userCode_: airDevice.CreateRandomUserCode("AirD"), 
                  airFlow_: airDevice.Variants[selectedIndex].AirFlow);
                if (acaInsertDialog.ShowDialog() == true)
                {
                  //Set userCode and airFlow
                  airDevice.Variants[selectedIndex].UserCode = acaInsertDialog.UserCode;
                  airDevice.Variants[selectedIndex].AirFlow = acaInsertDialog.AirFlow;
                  return airDevice;
                }
                else
                {
                  // Cancelling leaves the switch and returns null without a message.
                  break;
                } 
              //Revit
              case "REVIT":
                // The selected variant's air flow and offset are edited the same way.
                InsertDialogRevit revitInsertDialog = new InsertDialogRevit(applicationName_: applicationName, airFlow_: airDevice.Variants[selectedIndex].AirFlow);
                if (revitInsertDialog.ShowDialog() == true)
                {
                  //Set offSet and airFlow
                  airDevice.Variants[selectedIndex].Offset = revitInsertDialog.Offset;
                  airDevice.Variants[selectedIndex].AirFlow = revitInsertDialog.AirFlow;
                  return airDevice;
                }
                else
                {
                  break;
                }
              case "MCREVIT":
                return airDevice;
            }
        }
      }
      //Incorrect air device data
      catch (Exception)
      {
        MessageBox.Show(messageBoxText: "Incorrect air device data.",
        caption: "Air device insert operation",
        button: MessageBoxButton.OK,
        icon: MessageBoxImage.Hand);
      }
      // Also reached when the web view closes without a true result.
      return null;
    }

  }
}
