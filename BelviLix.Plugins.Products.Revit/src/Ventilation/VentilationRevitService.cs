/*
 * Inserts an air device either through the BelviLix API, when that API is reachable, or directly
 * into the Revit project through ProductToRevit. Each insert builds a temporary QPD database from
 * the device, checks the sizing mode and picks the target, and reports any failure in a message
 * box. The temporary database is deleted afterwards in every case. Initialize must supply the
 * Revit application and document before a direct Revit insert.
 */
using System;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Models;
using System.Windows;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.McRevClient;

namespace BelviLix.Plugins.Products.Revit.Ventilation
{
    public class VentilationRevitService : Plugins.Models.Ventilation.VentilationService
    {
        /// <summary>
        /// Generated once when the type is first used, so every service instance in the process
        /// registers its API client with the same id.
        /// </summary>
        private static string mcRevitApiClientId = System.Guid.NewGuid().ToString();
        protected UIDocument revitDoc;
        protected Autodesk.Revit.ApplicationServices.Application revitApp { get; set; }       
        private QPDManager qpdManager;

        /// <summary>
        /// The value comes from McRevApiClient's static ApiAccess, not from the client built in the
        /// constructor, which is not kept. BelviLixLoaded is true whenever this value is non-null.
        /// </summary>
        public object MagiRevClient
        {
            get
            {
                return McRevApiClient.ApiAccess;
            }
        }

        public bool BelviLixLoaded
        {
            get
            {
                if (null == this.MagiRevClient)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public VentilationRevitService(UIControlledApplication revitUiApplication)
        {
            var apiClient = new McRevApiClient(mcRevitApiClientId);
            apiClient.Initalize(revitUiApplication);
        }

        public override string InsertAirDevice(AirDevice airDevice)
        {
            string statusMsg = string.Empty;

            try
            {
                CreateTempDatabase(ref airDevice);

                // Sizing modes above 2 are rejected before any insert. The check follows
                // CreateTempDatabase, which receives the device by ref.
                if (airDevice.SizingMode > 2)
                {
                    throw new Exception("Database error.");
                }
                else
                {
                    if(BelviLixLoaded)
                    {
                        ProductToBelviLix(airDevice);
                    }
                    else
                    {
                        // Offset and air flow come from the selected variant, and the QPD stream
                        // is read from the temporary database file named on the device.
                        ProductToRevit productToRevit =
                            new ProductToRevit(CustomerSpecificData.ApplicationName, this.revitApp, this.revitDoc, airDevice.GetAirDeviceProductCodeAll(), airDevice.GetSelectedVariantId(), airDevice.SizingMode, airDevice.Class, this.qpdManager.GetDatabaseStream(airDevice.QpdTempFileName), airDevice.Variants[airDevice.GetSelectedVariantIndex()].Offset, airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow);

                        if (!productToRevit.AddProduct(ref statusMsg))
                        {
                            throw new Exception(statusMsg);
                        }
                    }
                }   

                // Success returns the selected variant's product code; a failure shows a message
                // naming the target and falls through to return null.
                return airDevice.GetSelectedVariantProductCodeAll();
            }
            catch (Exception exc)
            {
                string target = BelviLixLoaded ? "BelviLix" : "Revit"; 
                MessageBox.Show($"Cannot insert device to {target} project." + Environment.NewLine + exc.Message, "Air device insert operation", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            finally
            {
                // Delete temporary database, after a failed insert too
                DeleteTempDatabase(airDevice);
            }

            return null;
        }

        public void Initialize(Autodesk.Revit.ApplicationServices.Application revitApplication, UIDocument revitUiDocument)
        {
            this.revitApp = revitApplication;
            this.revitDoc = revitUiDocument;
        }

        /// <summary>
        /// Inserts air device to BelviLix
        /// </summary>
        /// <param name="airDevice"></param>
        private void ProductToBelviLix(AirDevice airDevice)
        {
            // Get QPD product class name
            int qpdProductClass = this.qpdManager.GetPartClassId(airDevice.PartClassName);

            // If the API access does not implement IApiAccess, the insert is cancelled with an
            // exception. The product id is passed by ref, so whatever id AddProductToDataset
            // leaves in it is the one StartProductInstallation installs.
            var belviLixAccess = MagiRevClient as Welvidor.BelviLix.API.V1.IApiAccess;
            
            if ( null != belviLixAccess ) 
            { 
                string productId = airDevice.GetSelectedVariantId();

                // Add product to BelviLix product manager
                Welvidor.BelviLix.API.V1.ApiStatusCode result
                    = belviLixAccess.Api.ProductManagement.AddProductToDataset(airDevice.QpdMemoryStream, qpdProductClass, 
                                                                               airDevice.DeviceType, ref productId);

                // Fail gives false, which cancels the insert; NotSupported and unknown codes throw.
                if(VerifyBelviLixApiResult(result))
                {
                    // Start product installation
                    if(!VerifyBelviLixApiResult(belviLixAccess.Api.ProductManagement.StartProductInstallation(qpdProductClass, productId)))
                    {
                        throw new System.Exception("The action was canceled. BelviLix could not install the product.");
                    }
                }
                else
                {
                    throw new System.Exception("The action was canceled. BelviLix could not add the product.");
                }
            }   
            else
            {
                throw new System.Exception("The action was canceled. Cannot access to BelviLix for Revit API.");
            }
        }
        /// <summary>
        /// Creates temporary QPD database for data operations
        /// </summary>
        /// <param name="airDevice"></param>
        private void CreateTempDatabase(ref AirDevice airDevice)
        {
            this.qpdManager = new QPDManager();
            this.qpdManager.OpenTempDb(ref airDevice);
            // DatabaseExistent is checked against both false and null. Records are created from
            // the device when no database exists or the flag is unset, and copied into the device
            // only when it is true. The database is closed before the insert reads it back by file
            // name.
            if (false == airDevice.DatabaseExistent || null == airDevice.DatabaseExistent)
            {
                this.qpdManager.CreateAirDeviceRecords(airDevice);
            }
            else
            {
                this.qpdManager.CopyAirDeviceRecords(ref airDevice);
            }

            this.qpdManager.CloseDB();
        }

        private void DeleteTempDatabase(AirDevice airDevice)
        {
            // Uses the manager created by the latest CreateTempDatabase call.
            this.qpdManager.DeleteDB(airDevice.QpdTempFileName);
        }

        private bool VerifyBelviLixApiResult(Welvidor.BelviLix.API.V1.ApiStatusCode magiResult)
        {
            // Callers turn false into a cancellation message of their own, while the messages
            // thrown here reach the user through InsertAirDevice's message box.
            switch(magiResult)
            {
                case Welvidor.BelviLix.API.V1.ApiStatusCode.Fail:         return false;
                case Welvidor.BelviLix.API.V1.ApiStatusCode.NotSupported: throw new System.Exception("The action was canceled. Product class not supported by BelviLix.");
                case Welvidor.BelviLix.API.V1.ApiStatusCode.Success:      return true;
                default:                                                throw new System.Exception("The action was canceled. Unknown status from BelviLix.");
            }
        }
    }
}
