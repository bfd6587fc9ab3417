/*
 * Declares saving an object as XML to a stream, a text writer, a file with or without an explicit
 * encoding, or a string.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TemplateObjet
{
    public interface ISerializableXml
    {
        void SaveAsXML(Stream s);
        void SaveAsXML(TextWriter s);
        void SaveToXmlFile(String Filename, Encoding Encoding);
        void SaveToXmlFile(String Filename);
        String ToXml();
    }
}
