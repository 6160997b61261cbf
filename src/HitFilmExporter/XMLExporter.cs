/*
 * Static helpers that write an object to an indented UTF-8 XML file with XmlSerializer and read
 * one back. Serialize builds the serializer from the object's runtime type, so a subclass is
 * written as itself. Deserialize builds it from T and casts the result.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace HitFilmExporter
{
    public class XMLExporter
    {
        public XMLExporter()
        {
        }

        public static void Serialize(object item, string path)
        {
            // Uses the runtime type, so a null item throws NullReferenceException here before any
            // file is created.
            XmlSerializer serializer = new XmlSerializer(item.GetType());

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = false;
            settings.Encoding = Encoding.GetEncoding("utf-8");

            // Creates or overwrites the file at path, and disposing the writer flushes it.
            using (XmlWriter xmlWriter = XmlWriter.Create(path, settings))
            {
                serializer.Serialize(xmlWriter, item);
            }
        }

        public static T Deserialize<T>(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Disposed on leaving, also when Deserialize throws.
            using StreamReader reader = new StreamReader(path);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTD declarations are skipped and no resolver is set, so no external references are
            // fetched while reading.
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;

            T output;
            // Reads the raw stream, so XmlReader detects the encoding itself from the bytes and
            // the declaration.
            using (XmlReader xmlReader = XmlReader.Create(reader.BaseStream, readerSettings))
            {
                output = (T)serializer.Deserialize(xmlReader);
            }

            return output;
        }
    }
}
