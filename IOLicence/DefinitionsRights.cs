using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IOLicence
{
	public class DefinitionsRights
	{
		/// <summary>
		/// Tous les droits
		/// </summary>
		private bool _AllRights;

		/// <summary>
		/// Retourne un ensemble qui contient tous les droits
		/// </summary>
		public static DefinitionsRights All { get { return new DefinitionsRights("ALL"); } }

		/// <summary>
		/// Retourne vrai si cet ensemble contient le droit à TOUT faire
		/// </summary>
		public bool HaveAllRights { get { return _AllRights; } }

		/// <summary>
		/// Ensemble des id correspondants à des droits spécifiques
		/// </summary>
		private readonly HashSet<int> _HaveRightsFor = new HashSet<int>();

		/// <summary>
		/// Cache de la relation UID vers le IDX dans _HaveRightsFor
		/// </summary>
		private static readonly Dictionary<string, int> _ShortenUIDCache = new Dictionary<string, int>();

		/// <summary>
		/// Retourne l'UID correspondant à un index
		/// </summary>
		private string ExpandUID(int index)
		{
			// This is a linear scan over the whole cache, so ToString costs the number of known
			// UIDs for each right it prints.
			lock (_ShortenUIDCache)
			{
				foreach (KeyValuePair<string, int> entry in _ShortenUIDCache)
				{
					if (entry.Value == index) return entry.Key;
				}
			}
			return "";
		}

		/// <summary>
		/// Retourne l'ID interne à partir d'un UID
		/// </summary>
		private int ShortenUID(string UID)
		{
			lock (_ShortenUIDCache)
			{
				if (_ShortenUIDCache.ContainsKey(UID)) return _ShortenUIDCache[UID];
				// The new index equals the current count, so the indices run 0, 1, 2 with no gaps,
				// e.g. a third distinct UID gets 2.
				int index = _ShortenUIDCache.Count;
				_ShortenUIDCache.Add(UID, index);
				return index;
			}
		}

		/// <summary>
		/// Constructeur par défaut
		/// </summary>
		public DefinitionsRights()
		{
		}

		/// <summary>
		/// Constructeur à partir d'une définition sous forme de chaine
		/// </summary>
		public DefinitionsRights(string definition)
		{
			this.FromString(definition);
		}

		/// <summary>
		/// Différence
		/// </summary>
		public static bool operator !=(DefinitionsRights a, DefinitionsRights b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Egalité entre 2 ensembles
		/// </summary>
		public static bool operator ==(DefinitionsRights a, DefinitionsRights b)
		{
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
			// a is known to be non-null here, so Equals decides; a null b makes Equals return
			// false.
			return a.Equals(b);
		}

		/// <summary>
		/// Ajoute un droit UID à l'ensemble en cours
		/// </summary>
		public static DefinitionsRights operator +(DefinitionsRights a, string uid)
		{
			DefinitionsRights nv = new DefinitionsRights();
			nv.Merge(a);
			nv.AddRight(uid);
			return nv;
		}

		/// <summary>
		/// Retire un droit UID de l'ensemble en cours
		/// </summary>
		public static DefinitionsRights operator -(DefinitionsRights a, string uid)
		{
			DefinitionsRights nv = new DefinitionsRights();
			nv.Merge(a);
			nv.RemoveRight(uid);
			return nv;
		}

		/// <summary>
		/// Fusionne 2 ensembles
		/// </summary>
		public static DefinitionsRights operator +(DefinitionsRights a, DefinitionsRights b)
		{
			DefinitionsRights nv = new DefinitionsRights();
			nv.Merge(a);
			nv.Merge(b);
			return nv;
		}

		/// <summary>
		/// Retire les droits contenus dans le second ensemble du premier
		/// </summary>
		public static DefinitionsRights operator -(DefinitionsRights a, DefinitionsRights b)
		{
			DefinitionsRights nv = new DefinitionsRights();
			nv.Merge(a);
			if (b != null)
			{
				// Only specific rights are removed; an ALL set copied from a keeps _AllRights, so
				// the result still grants everything.
				lock (nv._HaveRightsFor) { lock (b._HaveRightsFor) { foreach (int v in b._HaveRightsFor) { nv._HaveRightsFor.Remove(v); } } }
			}
			return nv;
		}

		/// <summary>
		/// Egalité en comparant équivalence d'objet
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null)
			{
				if (obj is DefinitionsRights)
				{
					DefinitionsRights other = obj as DefinitionsRights;
					// Two ALL sets are equal whatever their specific rights; an ALL set and a
					// non-ALL set fall through to comparing the specific rights alone.
					if (this._AllRights && other._AllRights) return true;
					lock (this._HaveRightsFor) { lock (other._HaveRightsFor) {
							foreach (int a in this._HaveRightsFor) { if (!other._HaveRightsFor.Contains(a)) return false; }
							foreach (int a in other._HaveRightsFor) { if (!this._HaveRightsFor.Contains(a)) return false; }
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Code de hashage de l'objet
		/// </summary>
		public override int GetHashCode()
		{
			int RetVal = 0;
			lock (this._HaveRightsFor)
			{
				// Addition makes the hash independent of set order, as Equals requires, but ALL
				// sets with differing specific rights compare equal while hashing differently.
				foreach (int i in this._HaveRightsFor) RetVal += i;
			}
			return RetVal;
		}

		/// <summary>
		/// Retourne la représenation sous forme de chaine de l'ensemble
		/// </summary>
		public override string ToString()
		{
			// ALL drops any specific rights from the text, so reading it back yields only the ALL
			// flag.
			if (_AllRights) return "ALL";
			StringBuilder SB = new StringBuilder();
			// The result is "v1", a newline, then sorted UIDs each followed by ';', e.g.
			// "v1\r\nabc;xyz;"; sorting keeps the text stable for equal sets.
			SB.AppendLine("v1");
			List<string> uids = new List<string>();
			lock (_HaveRightsFor) { foreach (int i in _HaveRightsFor) uids.Add(ExpandUID(i)); }
			uids.Sort();
			foreach (string uid in uids)
			{
				SB.Append(uid);
				SB.Append(";");
			}
			return SB.ToString();
		}

		/// <summary>
		/// Retourne l'ensemble à partir d'une chaine de représenation de l'ensemble
		/// </summary>
		public void FromString(string src)
		{
			lock (_HaveRightsFor)
			{
				// The set is cleared, but _AllRights is never reset here, so reloading an ALL set
				// with "v1" text leaves it granting everything.
				_HaveRightsFor.Clear();
				if (src != null)
				{
					if (src == "ALL")
					{
						_AllRights = true;
					}
					else
					{
						// Newlines and semicolons both separate items, so the first item must be
						// the exact "v1" header or nothing is read.
						string[] items = src.Split('\n', '\r', ';');
						if (items.Length > 0 && items[0] == "v1")
						{
							int i;
							for (i = 1; i < items.Length; i++)
							{
								string uid = items[i].Trim();
								// Unlike AddRight, UIDs read here are not lowercased, so a
								// mixed-case UID in the text will not match a lookup through the
								// indexer.
								if (uid != "") _HaveRightsFor.Add(ShortenUID(uid));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ajoute un droit à l'ensemble
		/// </summary>
		public void AddRight(string uid)
		{
			// Adding to an ALL set is a no-op, and removing from one is too; ALL can only be left
			// by building a new set.
			if (_AllRights) return;
			if (uid == null) return;
			uid = uid.Trim().ToLower();
			if (uid == "") return;
			lock (_HaveRightsFor) _HaveRightsFor.Add(ShortenUID(uid));
		}

		/// <summary>
		/// Supprime un droit de l'ensemble
		/// </summary>
		public void RemoveRight(string uid)
		{
			if (_AllRights) return;
			if (uid == null) return;
			uid = uid.Trim().ToLower();
			if (uid == "") return;
			lock (_HaveRightsFor) _HaveRightsFor.Remove(ShortenUID(uid));
		}

		/// <summary>
		/// Fusionne les droits de l'ensemble passé en paramètre avec l'ensemble en cours
		/// </summary>
		public void Merge(string otherRights)
		{
			Merge(new DefinitionsRights(otherRights));
		}

		/// <summary>
		/// Fusionne les droits de l'ensemble passé en paramètre avec l'ensemble en cours
		/// </summary>
		public void Merge(DefinitionsRights otherRights)
		{
			if (otherRights == null) return;
			// Merging an ALL set only sets the flag; the specific rights already held are kept but
			// no longer matter.
			if (otherRights._AllRights) { _AllRights = true; return; }
			lock (otherRights._HaveRightsFor) { lock (_HaveRightsFor) { foreach (int i in otherRights._HaveRightsFor) _HaveRightsFor.Add(i); } }
		}

		/// <summary>
		/// Retourne vrai si l'ensemble de droits possède le droit passé en paramètre
		/// </summary>
		public bool this[string uid]
		{
			get
			{
				// The lookup lowercases and trims, then registers the UID in the shared cache even
				// when it is absent from this set.
				if (_AllRights) return true; // Pour un ensemble qui possède tous les droits renvoie systématiquement vrai
				if (uid == null) return false;
				string nuid = uid.ToLower().Trim();
				lock (_HaveRightsFor) { return _HaveRightsFor.Contains(ShortenUID(nuid)); }
			}
		}
	}
}
