/*
 * Runs the insert path end to end against the stubbed Revit document. Each test gets fresh
 * customer data under a unique name from the constructor, and Dispose clears its temp files.
 * Insert deserializes DeviceXml, fills a temporary QPD database through CreateTempDatabase, and
 * hands that database's stream to ProductToRevit.AddProduct. Elements then reads back the families
 * and instances that were created.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Products.Revit;
using BelviLix.Plugins.QPD;
using Xunit;

// The add-in keeps its service, its customer data and the add-on's API in static members.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelviLix.Plugins.Tests
{
    /// <summary>
    /// The selector's device, through the temporary QPD database, into a Revit family and instance, as
    /// VentilationRevitService.InsertAirDevice joins them.
    /// </summary>
    public class RevitInsertTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty document.
        /// </summary>
        private readonly UIDocument uiDoc = new UIDocument(new Document(), new View { ViewType = ViewType.FloorPlan });

        public RevitInsertTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test's customer data,
            // and so its temp folder, is its own.
            CustomerData.CustomerSpecificData = CustomerData.CreateCustomerData("Tests", Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            // Clears the temp QPD files the test left, even when it failed.
            CustomerData.CustomerSpecificData.ApplicationTempFilesClear();
        }

        /// <summary>
        /// The second variant is the selected one, with AirFlow 100 and Offset 2500. The existent
        /// argument picks the copy or create path in CreateTempDatabase.
        /// </summary>
        internal static string DeviceXml(string code, string partClass, string existent = "false") => $@"<AirDevice>
  <ID>D1</ID><DatabaseExistent>{existent}</DatabaseExistent><Class>{partClass}</Class><PartClassName>{partClass}</PartClassName>
  <DeviceType>Diffuser</DeviceType><SizingMode>2</SizingMode>
  <ProductCodes><ProductCode Area=""ALL"">{code}</ProductCode></ProductCodes>
  <Variants>
    <Variant><ID>V1</ID><Selected>0</Selected><ProductCodes><ProductCode Area=""ALL"">{code}-1</ProductCode></ProductCodes><AirFlow>50</AirFlow></Variant>
    <Variant><ID>V2</ID><Selected>1</Selected><ProductCodes><ProductCode Area=""ROW"">R2</ProductCode><ProductCode Area=""ALL"">{code}-2</ProductCode></ProductCodes><AirFlow>100</AirFlow><Offset>2500</Offset></Variant>
  </Variants>
</AirDevice>";

        private static AirDevice CreateTempDatabase(string xml, QPDManager qpd)
        {
            AirDevice device = XmlSerializeUtils.DeserializeObject<AirDevice>(xml);
            // OpenTempDb takes the device by ref. The tests later read QpdTempFileName and
            // QpdMemoryStream from that device.
            qpd.OpenTempDb(ref device);
            if (device.DatabaseExistent == true)
            {
                qpd.CopyAirDeviceRecords(ref device);
            }
            else
            {
                qpd.CreateAirDeviceRecords(device);
            }
            qpd.CloseDB();
            return device;
        }

        private bool Insert(string code, string partClass, ref string statusMsg)
        {
            var qpd = new QPDManager();
            AirDevice device = CreateTempDatabase(DeviceXml(code, partClass), qpd);
            // The selected index is 1, so this is V2, and its Offset 2500 and AirFlow 100 reach
            // the instance.
            Variant variant = device.Variants[device.GetSelectedVariantIndex()];
            return new ProductToRevit("Tests", new Autodesk.Revit.ApplicationServices.Application(), uiDoc, device.GetAirDeviceProductCodeAll(),
                device.GetSelectedVariantId(), device.SizingMode, device.Class, qpd.GetDatabaseStream(device.QpdTempFileName),
                variant.Offset, variant.AirFlow).AddProduct(ref statusMsg);
        }

        private T[] Elements<T>() where T : Element
        {
            return new FilteredElementCollector(uiDoc.Document).WherePasses(new ElementClassFilter(typeof(T))).Cast<T>().ToArray();
        }

        [Fact]
        public void InsertBuildsTheFamilyAndPlacesAnInstanceWithOffsetAndAirFlow()
        {
            string statusMsg = string.Empty;

            // The ':' and '/' are among the characters StaticUtils strips from RFA names, so
            // "VX:100/200" yields a family and symbol named VX100200.
            Assert.True(Insert("VX:100/200", "AirTerminal", ref statusMsg), statusMsg);

            Assert.Equal("VX100200", Assert.Single(Elements<Family>()).Name);
            FamilyInstance instance = Assert.Single(Elements<FamilyInstance>());
            Assert.Equal("VX100200", instance.Symbol.Name);
            // The offset is stored in feet, 2500 / 304.8 ≈ 8.202100, and the flow in cubic feet
            // per second, 100 / 28.316846592 ≈ 3.531467. Both are compared to six decimals.
            Assert.Equal(2500 / 304.8, instance.Parameters["INSTANCE_FREE_HOST_OFFSET_PARAM"], 6);
            Assert.Equal(100 / 28.316846592, instance.Parameters["RBS_DUCT_FLOW_PARAM"], 6);
        }

        /// <summary>
        /// A family name already held by another product class gets the next free _NNNN suffix,
        /// while the same class reuses its family. With "ABC_", AirValve takes ABC_, then
        /// AirTerminal gets ABC_0001, not ABC__0001, and Damper gets ABC_0002.
        /// </summary>
        [Theory]
        [InlineData("ABC", "AirValve,AirTerminal", "ABC,ABC_0001")]
        [InlineData("ABC_", "AirValve,AirTerminal,Damper", "ABC_,ABC_0001,ABC_0002")]
        [InlineData("ABC", "AirTerminal,AirTerminal", "ABC")]
        public void NameTakenByAnotherProductClassGetsTheNextNumber(string code, string partClasses, string families)
        {
            string statusMsg = string.Empty;
            foreach (string partClass in partClasses.Split(','))
            {
                Assert.True(Insert(code, partClass, ref statusMsg), statusMsg);
            }

            Assert.Equal(families.Split(','), Elements<Family>().Select(family => family.Name));
            // Every insert places one instance, even when it reuses an existing family.
            Assert.Equal(partClasses.Split(',').Length, Elements<FamilyInstance>().Length);
        }

        [Fact]
        public void EmptyQpdStreamGivesFalseAndTheCreatorsErrorsAndLeavesNoFamily()
        {
            string statusMsg = string.Empty;
            // An empty MemoryStream has length 0, so the family creator finds no PartClassName and
            // returns an error before adding anything.
            var productToRevit = new ProductToRevit("Tests", new Autodesk.Revit.ApplicationServices.Application(), uiDoc, "ABC", "V1", 1, "AirTerminal", new MemoryStream(), 0, 100);

            Assert.False(productToRevit.AddProduct(ref statusMsg));

            // Each error becomes its objectId, a colon, its description and a newline. The
            // objectId here is V1, the value passed after ABC.
            Assert.Equal("V1: The QPD stream holds no product." + Environment.NewLine, statusMsg);
            Assert.Empty(Elements<Family>());
        }

        [Theory]
        [InlineData("false")]
        [InlineData("true")]
        public void TempDatabaseHoldsTheDeviceUntilDeleted(string existent)
        {
            var qpd = new QPDManager();
            AirDevice device = CreateTempDatabase(DeviceXml("ABC", "AirTerminal", existent), qpd);

            // The file lies under the customer temp folder, so the clear in Dispose reaches it.
            Assert.StartsWith(CustomerData.CustomerSpecificData.TempFolder, device.QpdTempFileName);
            // The device's in-memory stream matches what GetDatabaseStream reads back from the
            // file.
            Assert.Equal(device.QpdMemoryStream.ToArray(), qpd.GetDatabaseStream(device.QpdTempFileName).ToArray());
            // The QPD stream holds the device as AirDevice XML. On both the copy and create paths
            // it keeps SizingMode 2 and the selected variant's ALL code, ABC-2.
            AirDevice stored = XmlSerializeUtils.DeserializeObject<AirDevice>(new StreamReader(device.QpdMemoryStream).ReadToEnd());
            Assert.Equal(2, stored.SizingMode);
            Assert.Equal(2, device.SizingMode);
            Assert.Equal("ABC-2", stored.GetSelectedVariantProductCodeAll());

            // DeleteDB removes the temporary file itself, not only its records.
            qpd.DeleteDB(device.QpdTempFileName);
            Assert.False(File.Exists(device.QpdTempFileName));
        }
    }
}
