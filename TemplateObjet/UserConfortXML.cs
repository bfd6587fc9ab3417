/*
 * Wraps a UserConfort for XML persistence: ToXml first flattens the dictionary into ListSauve, and
 * OnXmlLoad rebuilds the dictionary from the loaded list.
 */
using System.Xml.Serialization;
using System.Runtime.CompilerServices;


namespace TemplateObjet
{
	public class UserConfortXML : SerializableXml<UserConfortXML>, IOperationAfterXmlLoad
	{
		private static string _UserConfortXMLVide = "";

		public UserConfort UserConfort = new UserConfort();

		public UserConfortXML()
		{
		}

		public override string ToXml()
		{
			this.UserConfort.CalCulList();
			return base.ToXml();
		}

		/// <summary>
		/// Rebuilds the preferences dictionary from the loaded list.
		/// </summary>
		public void OnXmlLoad()
		{
			this.UserConfort.CalCulDic();
		}

		public static string UserConfortXMLVide()
		{
			// Caches the XML of an empty instance on the first call; an empty string means it has
			// not been built yet.
			if (UserConfortXML._UserConfortXMLVide == "")
			{
				UserConfortXML._UserConfortXMLVide = (new UserConfortXML()).ToXml();
			}
			return UserConfortXML._UserConfortXMLVide;
		}
	}
}
