/*
 * Saves an object to a file in a folder and reads it back; the recent-companies list is kept so.
 */
using System.IO;
using System.Xml.Serialization;

namespace Common.Utilities
{
    public enum SerializationFormat
    {
        Xml
    }

    public static class Serializer
    {
        /// <summary>
        /// Returns the default of T when the file does not exist.
        /// </summary>
        public static T DeserializeFromFile<T>(string fileName, string folder, SerializationFormat format)
        {
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
                return default(T);
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void SerializeToFile<T>(T obj, string fileName, string folder, SerializationFormat format = SerializationFormat.Xml)
        {
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(Path.Combine(folder, fileName)))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }
    }
}
