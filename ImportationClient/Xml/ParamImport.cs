/*
 * Root object of the XML parameter file, loaded through SerializableXml and holding the client
 * settings.
 */
using System.Xml.Serialization;
using piu_Referencier.Common;
using TemplateObjet;

namespace ImportationClient.Xml
{
    [XmlInclude(typeof(TSeparateur))]
    [XmlInclude(typeof(TEncoding))]
    public class ParamImport : SerializableXml<ParamImport>
    {
        public ParamClient ParamClient = new ParamClient();
    }
}
