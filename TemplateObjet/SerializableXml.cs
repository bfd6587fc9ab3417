using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TemplateObjet
{
    /// <summary>
    /// XML serialization of an object under its runtime type. Loading reads the root element and
    /// picks, among the loaded types assignable to T, the one with that root name, so a base type
    /// loads its derived instances.
    /// </summary>
    public class SerializableXml<T> : ISerializableXml
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _Serializers = new ConcurrentDictionary<Type, XmlSerializer>();
        private static readonly ConcurrentDictionary<string, Type> _RootTypes = new ConcurrentDictionary<string, Type>();

        private static XmlSerializer GetSerializer(Type type)
        {
            return _Serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        private static string RootName(Type type)
        {
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute));
            return root != null && !string.IsNullOrEmpty(root.ElementName) ? root.ElementName : type.Name;
        }

        /// <summary>
        /// Type to read for a root element: T itself, or the loaded type assignable to T with
        /// that root name; T when none matches (the serializer then reports the error).
        /// </summary>
        private static Type FindType(string rootName)
        {
            Type cached;
            if (RootName(typeof(T)) == rootName) return typeof(T);
            if (_RootTypes.TryGetValue(rootName, out cached)) return cached;
            foreach (Assembly a in new[] { typeof(T).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Type found = types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && RootName(t) == rootName);
                if (found != null) return _RootTypes.GetOrAdd(rootName, found);
            }
            return typeof(T);
        }

        private static T Read(XmlReader reader)
        {
            reader.MoveToContent();
            object obj = GetSerializer(FindType(reader.LocalName)).Deserialize(reader);
            IOperationAfterXmlLoad after = obj as IOperationAfterXmlLoad;
            if (after != null) after.OnXmlLoad();
            return (T)obj;
        }

        /// <summary>
        /// Writes the document that ToXml gives, so that an override of ToXml is saved too.
        /// </summary>
        private void Write(XmlWriter writer)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(this.ToXml())))
            {
                reader.MoveToContent();
                writer.WriteNode(reader, true);
            }
        }

        private static string Serialize(object obj)
        {
            if (obj == null) return "";
            using (StringWriter sw = new StringWriter())
            {
                GetSerializer(obj.GetType()).Serialize(sw, obj);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Reads an object from its XML; null (default) when the text is not a valid document.
        /// </summary>
        public static T LoadFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return default(T);
            try
            {
                return LoadFromXMLWithError(xml);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Reads an object from its XML and throws when the text is not a valid document.
        /// </summary>
        public static T LoadFromXMLWithError(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                return Read(reader);
        }

        /// <summary>
        /// Reads a file, its encoding taken from its mark or declaration; file errors are thrown,
        /// invalid XML gives null (default).
        /// </summary>
        public static T LoadFromXmlFile(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                try
                {
                    using (XmlReader reader = XmlReader.Create(fs))
                        return Read(reader);
                }
                catch (XmlException) { return default(T); }
                catch (InvalidOperationException) { return default(T); }
            }
        }

        /// <summary>
        /// Reads a file in the encoding given; throws on any error.
        /// </summary>
        public static T LoadFile(string path, Encoding enc)
        {
            using (StreamReader sr = new StreamReader(path, enc))
            using (XmlReader reader = XmlReader.Create(sr))
                return Read(reader);
        }

        public static string ToXml(T obj)
        {
            return Serialize(obj);
        }

        public virtual string ToXml()
        {
            return Serialize(this);
        }

        public void SaveAsXML(Stream s)
        {
            using (XmlWriter writer = XmlWriter.Create(s, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                Write(writer);
        }

        public void SaveAsXML(TextWriter s)
        {
            using (XmlWriter writer = XmlWriter.Create(s, new XmlWriterSettings { Indent = true, CloseOutput = false }))
                Write(writer);
        }

        public void SaveToXmlFile(string Filename, Encoding Encoding)
        {
            using (XmlWriter writer = XmlWriter.Create(Filename, new XmlWriterSettings { Indent = true, Encoding = Encoding }))
                Write(writer);
        }

        public void SaveToXmlFile(string Filename)
        {
            SaveToXmlFile(Filename, Encoding.UTF8);
        }
    }
}
