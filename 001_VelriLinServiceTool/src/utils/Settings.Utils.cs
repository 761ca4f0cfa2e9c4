/*
 * Stores the tool's settings as XML in a file named "settings", resolved against the process's
 * current directory. SettingsData holds a single disclaimer flag. SerializeObject writes any
 * non-null object with an XmlSerializer built for its runtime type. DeSerializeObject reads the
 * file back into SettingsData and falls back to defaults when the file is missing or cannot be
 * read. ShellContext.Settings is filled from it at startup.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace VelriLin.ServiceTool.utils
{
    public class SettingsData
    {
        /// <summary>
        /// XmlSerializer writes public fields by name, so renaming this changes the file format,
        /// and existing files would load with the default false.
        /// </summary>
        public bool AcctepedDisclaimer = false;
    }

    public class SettingsUtils
    {
        private const string fileName = "settings";

        /// <summary>
        /// Serializes an object.
        /// </summary>
        public static void SerializeObject<SettingsData> (SettingsData serializableObject)
        {
            // A null argument writes nothing and leaves any existing file untouched.
            if (serializableObject == null) { return; }

            // Any serialization or write error is swallowed, leaving the previous file, if there
            // is one, in place.
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlSerializer xmlSerializer = new XmlSerializer(serializableObject.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    xmlSerializer.Serialize(stream, serializableObject);
                    // Rewinds the stream so that Load reads the serialized XML from its start.
                    stream.Position = 0;
                    doc.Load(stream);
                    doc.Save(fileName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deserializes an xml file into an object
        /// </summary>
        public static SettingsData DeSerializeObject()
        {
            if (string.IsNullOrEmpty(fileName)) { return null; }

            // Returned unchanged when deserialization throws, so callers get defaults instead of
            // an exception.
            SettingsData objectOut = new SettingsData();

            try
            {
                // A missing file is treated like a first run and returns defaults.
                if (!File.Exists(fileName)) return new SettingsData();
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(fileName);
                string xmlString = xmlDocument.OuterXml;
                
                using (StringReader read = new StringReader(xmlString))
                {
                    Type outType = typeof(SettingsData);

                    XmlSerializer serializer = new XmlSerializer(outType);
                    // With DTD processing prohibited, a file containing a DTD makes Deserialize
                    // throw, and the default object is returned.
                    using (XmlReader reader = new XmlTextReader(read) { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit })
                    {
                        objectOut = (SettingsData)serializer
                                            .Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                return objectOut;
            }

            return objectOut;
        }
    }
}
