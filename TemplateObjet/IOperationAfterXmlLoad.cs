/*
 * Declares one post-load callback; UserConfortXML implements it to rebuild its preference
 * dictionary.
 */
using System.Xml.Serialization;


namespace TemplateObjet
{
	public interface IOperationAfterXmlLoad
	{
		void OnXmlLoad();
	}
}
