/*
 * Keeps named user preference values together with a usage order. A dictionary keyed by name
 * serves LoadParam and SauvParam, while the public ListSauve is the form written to XML. CalCulDic
 * rebuilds the dictionary from the list after loading, and CalCulList rebuilds the list sorted by
 * Ordre before saving, so dictionary edits reach the list only through CalCulList. Ordre comes
 * from a shared counter that each new entry and each LoadParam hit takes and then increments.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;


namespace TemplateObjet
{
	public class UserConfort
	{
		[NonSerialized()]
		private Dictionary<string, UserConfort.InfoSauv> _DicSauve = new Dictionary<string, UserConfort.InfoSauv>();

		public UserConfort.SauvPos SauvPosition = new UserConfort.SauvPos();

		public List<UserConfort.InfoSauv> ListSauve = new List<UserConfort.InfoSauv>();

		private int _Ordre;

		public UserConfort()
		{
		}

		public void CalCulDic()
		{
			this._DicSauve.Clear();
			foreach (UserConfort.InfoSauv info in this.ListSauve)
			{
				if (info.Key == null)
				{
					continue;
				}
				// Dictionary.Add throws an ArgumentException if two list entries share a key;
				// entries with a null Key are skipped.
				this._DicSauve.Add(info.Key, info);
			}
		}

		internal void CalCulList()
		{
			this.ListSauve.Clear();
			foreach (KeyValuePair<string, UserConfort.InfoSauv> kvp in this._DicSauve)
			{
				this.ListSauve.Add(kvp.Value);
			}
			this.ListSauve.Sort(new Comparison<UserConfort.InfoSauv>(this._Compare));
		}

		public object LoadParam(string Nom, object Defaut)
		{
			return this.LoadParam(Nom, Defaut, true);
		}

		public object LoadParam(string Nom, object Defaut, bool AutoInc)
		{
			if (!this._DicSauve.ContainsKey(Nom))
			{
				this._DicSauve.Add(Nom, new UserConfort.InfoSauv(Nom, Defaut, ref this._Ordre));
			}
			else
			{
				// Reading an existing entry moves it to the latest order, so CalCulList places the
				// most recently read entries last.
				this._DicSauve[Nom].Ordre = this._Ordre++;
				return this._DicSauve[Nom].Value;
			}
			return Defaut;
		}

		public void SauvParam(string Nom, object Valeur)
		{
			if (!this._DicSauve.ContainsKey(Nom))
			{
				this._DicSauve.Add(Nom, new UserConfort.InfoSauv(Nom, Valeur, ref this._Ordre));
			}
			else
			{
				this._DicSauve[Nom].Value = Valeur;
			}
		}

		private int _Compare(UserConfort.InfoSauv X, UserConfort.InfoSauv Y)
		{
			return X.Ordre.CompareTo(Y.Ordre);
		}

		public class InfoSauv
		{
			public string Key = "";

			public object Value;

			public int Ordre;

			public InfoSauv()
			{
			}

			public InfoSauv(KeyValuePair<string, object> D, ref int Ordre)
			{
				this.Key = D.Key;
				this.Value = D.Value;
				this.Ordre = Ordre++;
			}

			public InfoSauv(string Key, object Value, ref int Ordre)
			{
				this.Key = Key;
				this.Value = Value;
				this.Ordre = Ordre++;
			}
		}

		public class SauvPos
		{
			public int Left = -1;

			public int Top = -1;

			public int Width = -1;

			public int Height = -1;

			public int WindowState = -1;

			public bool Defaut = true;

			public SauvPos()
			{
			}
		}
	}
}
