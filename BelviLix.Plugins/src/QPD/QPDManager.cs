using System;
using System.IO;
using System.Text;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using Welvidor.RevitCommonUtils;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// The temporary QPD database that carries one air device to the family builder and to BelviLix: a file in
    /// the application's temp folder that holds the device's records as XML.
    /// </summary>
    public class QPDManager
    {
        private FileStream database;
        private AirDevice airDevice;
        private string records = string.Empty;

        public void OpenTempDb(ref AirDevice airDevice)
        {
            string folder = CustomerData.CustomerSpecificData.TempFolder;
            Directory.CreateDirectory(folder);
            airDevice.QpdTempFileName = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".qpd");
            database = new FileStream(airDevice.QpdTempFileName, FileMode.CreateNew, FileAccess.Write);
            this.airDevice = airDevice;
        }

        public void CreateAirDeviceRecords(AirDevice airDevice)
        {
            records = XmlSerializeUtils.SerializeObject(airDevice);
        }

        /// <summary>Writes the records the device already has and gives the device back as the database holds it.</summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice)
        {
            CreateAirDeviceRecords(airDevice);
            AirDevice stored = XmlSerializeUtils.DeserializeObject<AirDevice>(records);
            stored.QpdTempFileName = airDevice.QpdTempFileName;
            this.airDevice = airDevice = stored;
        }

        public void CloseDB()
        {
            // The records are serialized to a string, so they declare utf-16.
            using (var writer = new StreamWriter(database, Encoding.Unicode))
            {
                writer.Write(records);
            }
            airDevice.QpdMemoryStream = GetDatabaseStream(airDevice.QpdTempFileName);
        }

        public MemoryStream GetDatabaseStream(string file)
        {
            return new MemoryStream(File.ReadAllBytes(file));
        }

        public void DeleteDB(string file)
        {
            File.Delete(file);
        }

        public int GetPartClassId(string partClassName)
        {
            return QpdUtils.partClassNameToId(partClassName);
        }
    }
}
