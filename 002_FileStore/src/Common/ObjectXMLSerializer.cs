/*
 * Reads an XML document and turns it back into an object of type T. The document comes from an
 * ordinary file path or from an isolated storage folder. A reader is made for the source and a
 * serializer is built for T, plus any extra known types, and the reader is disposed once
 * deserialization finishes.
 */
namespace FileStore.Common
{
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Xml.Serialization;

    internal class ObjectXMLSerializer<T> where T : class
    {
        internal static T LoadFromDocumentFormat(Type[] extraTypes, string path, IsolatedStorageFile isolatedStorageFolder)
        {
            T list = default(T);
            using (TextReader reader = CreateTextReader(isolatedStorageFolder, path))
            {
                // The "as" cast gives null rather than throwing when the document's root
                // deserializes to a type that is not T.
                list = CreateXmlSerializer(extraTypes).Deserialize(reader) as T;
            }
            return list;
        }

        private static TextReader CreateTextReader(IsolatedStorageFile isolatedStorageFolder, string path)
        {
            TextReader reader = null;
            // Passing no isolated storage folder makes the path an ordinary file-system path;
            // otherwise it is resolved inside that folder and opened for reading.
            if (isolatedStorageFolder == null)
            {
                reader = new StreamReader(path);
            }
            else
            {
                reader = new StreamReader(new IsolatedStorageFileStream(path, FileMode.Open, isolatedStorageFolder));
            }
            return reader;
        }

        private static XmlSerializer CreateXmlSerializer(Type[] extraTypes)
        {
            Type type = typeof(T);
            XmlSerializer xmlSerializer = null;
            // Extra types let the serializer read derived types that appear in the document but
            // are not declared on T.
            if (extraTypes != null)
            {
                xmlSerializer = new XmlSerializer(type, extraTypes);
            }
            else
            {
                xmlSerializer = new XmlSerializer(type);
            }
            return xmlSerializer;
        }
    }
}
