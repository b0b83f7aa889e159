/*
 * Turns an object of type T into XML text and back with XmlSerializer. Because serializing writes
 * to a StringWriter, the XML declaration names utf-16.
 */
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public static class XmlSerializeUtils
    {
        public static T DeserializeObject<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static string SerializeObject<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
