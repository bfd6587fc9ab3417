/*
 * Stores settings keyed by a window name and a parameter name in an XML file under ./Cache or
 * ./Local. Construction loads the file into a dictionary and creates an empty file when none
 * exists. GetParam and SetParam work only in memory, on keys made of the window name, a space and
 * the parameter name. SauveXml writes the settings back through a temporary file that is swapped
 * in with File.Replace. OverwriteIfError deletes an unreadable file and starts over from an empty
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Xml;
using System.Xml.Serialization;


namespace TemplateObjet
{
	public class UtilisateurParam
	{
		public string DossierCache = "Cache";

		public string DossierLocal = "Local";

		/// <summary>
		/// Chooses the folder: true uses DossierCache and false uses DossierLocal; it must be set
		/// before LoadXml, which resolves the path.
		/// </summary>
		public bool EnCache;

		private string _NameFileXml = "";

		private Dictionary<string, UtilisateurParam.ParamGenerals.CValue> _DicParamValue = new Dictionary<string, UtilisateurParam.ParamGenerals.CValue>();

		private string _NomFile = "";

		public string NomFile
		{
			get
			{
				return this._NomFile;
			}
		}

		/// <summary>
		/// Used only by OverwriteIfError, which sets EnCache before loading.
		/// </summary>
		private UtilisateurParam()
		{
		}

		public UtilisateurParam(string NomFile) : this(NomFile, true)
		{
		}

		public UtilisateurParam(string NomFile, bool MettreEnCache)
		{
			this.EnCache = MettreEnCache;
			this.LoadXml(NomFile);
		}

		public static TemplateObjet.UtilisateurParam OverwriteIfError(string NomFile, bool MettreEnCache)
		{
			TemplateObjet.UtilisateurParam utilisateurParam;
			try
			{
				utilisateurParam = new TemplateObjet.UtilisateurParam(NomFile, MettreEnCache);
			}
			catch
			{
				// A fresh instance deletes the unreadable file and loads again, which writes an
				// empty file; an error at this stage reaches the caller.
				utilisateurParam = new TemplateObjet.UtilisateurParam()
				{
					EnCache = MettreEnCache
				};
				File.Delete(utilisateurParam.GetCompletePath(NomFile));
				utilisateurParam.LoadXml(NomFile);
			}
			return utilisateurParam;
		}

		/// <summary>
		/// Example: Filename "prefs" with EnCache true and DossierCache "Cache" gives
		/// "./Cache/prefs.V2.Xml" on a '/' system, creating the folder if needed; an empty folder
		/// name gives "prefs.V2.Xml" in the current directory.
		/// </summary>
		private string GetCompletePath(string Filename)
		{
			string path;
			if (!this.EnCache)
			{
				if (this.DossierLocal.Length != 0)
				{
					Directory.CreateDirectory(string.Concat(".", Path.DirectorySeparatorChar.ToString(), this.DossierLocal));
					path = string.Concat(new string[] { ".", Path.DirectorySeparatorChar.ToString(), this.DossierLocal.TrimEnd(Path.DirectorySeparatorChar), Path.DirectorySeparatorChar.ToString(), Filename, ".V2.Xml" });
				}
				else
				{
					path = string.Concat(Filename, ".V2.Xml");
				}
			}
			else if (this.DossierCache.Length != 0)
			{
				Directory.CreateDirectory(string.Concat(".", Path.DirectorySeparatorChar.ToString(), this.DossierCache));
				path = string.Concat(new string[] { ".", Path.DirectorySeparatorChar.ToString(), this.DossierCache.TrimEnd(Path.DirectorySeparatorChar), Path.DirectorySeparatorChar.ToString(), Filename, ".V2.Xml" });
			}
			else
			{
				path = string.Concat(Filename, ".V2.Xml");
			}
			return path;
		}

		public object GetParam(string NameWin, string Param, object defaut)
		{
			// Example: window "Main" and parameter "Width" use the key "Main Width".
			string key = string.Concat(NameWin, " ", Param);
			if (!this._DicParamValue.ContainsKey(key))
			{
				return defaut;
			}
			else
			{
				return this._DicParamValue[key].Value;
			}
		}

		public void LoadXml(string NomFile)
		{
			TemplateObjet.UtilisateurParam.ParamGenerals param = new TemplateObjet.UtilisateurParam.ParamGenerals();
			this._NomFile = NomFile;
			this._NameFileXml = this.GetCompletePath(NomFile);
			if (!File.Exists(this._NameFileXml))
			{
				param.SaveToXmlFile(this._NameFileXml, Encoding.UTF8);
			}
			else
			{
				param = SerializableXml<TemplateObjet.UtilisateurParam.ParamGenerals>.LoadFromXmlFile(this._NameFileXml);
				if (param == null)
				{
					param = new TemplateObjet.UtilisateurParam.ParamGenerals();
				}
			}
			foreach (TemplateObjet.UtilisateurParam.ParamGenerals.CValue value in param.Values)
			{
				// Add throws an ArgumentException on a duplicate Nom in the file, and also when
				// LoadXml runs twice on one instance, since the dictionary is never cleared.
				this._DicParamValue.Add(value.Nom, value);
			}
		}

		public void SauveXml()
		{
			// Writes to tmp.V2.Xml in the same folder first, so the real file is swapped only
			// after the whole write has succeeded.
			string completePath = this.GetCompletePath("tmp");
			TemplateObjet.UtilisateurParam.ParamGenerals valuesList = new TemplateObjet.UtilisateurParam.ParamGenerals();
			foreach (TemplateObjet.UtilisateurParam.ParamGenerals.CValue value in this._DicParamValue.Values)
			{
				valuesList.Values.Add(value);
			}
			valuesList.SaveToXmlFile(completePath, Encoding.UTF8);
			try
			{
				// Keeps the previous file as sav_ followed by the file name; when the target file
				// is missing the new one takes its place, and any other error reaches the caller.
				File.Replace(completePath, this._NameFileXml, this.GetCompletePath(string.Concat("sav_", this._NomFile)));
			}
			catch (FileNotFoundException) when (!File.Exists(this._NameFileXml))
			{
				File.Move(completePath, this._NameFileXml);
			}
		}

		/// <summary>
		/// Changes stay in memory until SauveXml is called.
		/// </summary>
		public void SetParam(string NameWin, string Param, object Valeur)
		{
			string key = string.Concat(NameWin, " ", Param);
			if (!this._DicParamValue.ContainsKey(key))
			{
				this._DicParamValue.Add(key, new UtilisateurParam.ParamGenerals.CValue(key, Valeur));
			}
			this._DicParamValue[key].Value = Valeur;
		}

		public class ParamGenerals : SerializableXml<UtilisateurParam.ParamGenerals>
		{
			public List<UtilisateurParam.ParamGenerals.CValue> Values = new List<UtilisateurParam.ParamGenerals.CValue>();

			public ParamGenerals()
			{
			}

			/// <summary>
			/// Nom holds the full combined key, so the file stores window and parameter names
			/// joined by a space.
			/// </summary>
			public class CValue
			{
				public string Nom = "";

				public object Value;

				public CValue()
				{
				}

				public CValue(string Nom, object Value)
				{
					this.Nom = Nom;
					this.Value = Value;
				}
			}
		}
	}
}
