/*
 * Models the air device the selector sends as XML: the device with its product codes and its
 * variants, one of which is marked selected. The selected-variant helpers find that variant by
 * Selected being "1" and read its ID or its whole-product code. The QPD file name and stream are
 * left out of the XML and are filled in by the QPD manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// An air device as the web selector hands it over in XML.
    /// </summary>
    public class AirDevice
    {
        private static readonly Random random = new Random();

        public string ID { get; set; }
        public bool? DatabaseExistent { get; set; }
        public string Class { get; set; }
        public string PartClassName { get; set; }
        public string DeviceType { get; set; }
        public short SizingMode { get; set; }
        public List<ProductCode> ProductCodes { get; set; } = new List<ProductCode>();
        public List<Variant> Variants { get; set; } = new List<Variant>();

        /// <summary>The temporary QPD database that carries this device.</summary>
        [XmlIgnore]
        public string QpdTempFileName { get; set; }

        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        public int GetSelectedVariantIndex()
        {
            // Gives -1 when no variant has Selected "1"; when several have it, the first one
            // counts.
            return Variants.FindIndex(variant => variant.Selected == "1");
        }

        public string GetSelectedVariantId()
        {
            // With no selected variant the index is -1, and the list indexer throws
            // ArgumentOutOfRangeException; the same holds for GetSelectedVariantProductCodeAll.
            return Variants[GetSelectedVariantIndex()].ID;
        }

        public string GetAirDeviceProductCodeAll()
        {
            return ProductCode.GetAll(ProductCodes);
        }

        public string GetSelectedVariantProductCodeAll()
        {
            return ProductCode.GetAll(Variants[GetSelectedVariantIndex()].ProductCodes);
        }

        public string CreateRandomUserCode(string prefix)
        {
            // Next(10000) gives 0 to 9999, padded to four digits: prefix "VX" and 42 give
            // "VX0042".
            return prefix + random.Next(10000).ToString("0000");
        }
    }

    public class Variant
    {
        public string ID { get; set; }
        public string Selected { get; set; }
        public List<ProductCode> ProductCodes { get; set; } = new List<ProductCode>();
        public float AirFlow { get; set; }
        public float Offset { get; set; }
        public string UserCode { get; set; }
    }

    public class ProductCode
    {
        /// <summary>Where the code applies; "ALL" is the code of the whole product.</summary>
        [XmlAttribute]
        public string Area { get; set; }

        [XmlText]
        public string Code { get; set; }

        internal static string GetAll(List<ProductCode> productCodes)
        {
            // Gives null when no code has Area "ALL"; when several do, the first one wins.
            return productCodes.Find(productCode => productCode.Area == "ALL")?.Code;
        }
    }
}
