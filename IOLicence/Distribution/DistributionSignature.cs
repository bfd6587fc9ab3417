/*
 * Signs XML files with an enveloped XML-DSig signature and loads serialized DistributionFile
 * objects while recording whether their signature verifies. Save serializes the object with
 * XmlSerializer, then, if a private key exists, Sign reopens the file, strips old top-level
 * Signature elements and appends a new signature over the whole document. ImportFromXml reads the
 * stream once as an XmlDocument to check the first Signature element, first against certificates
 * and then against raw RSA keys. It then rewinds and deserializes the same stream, which must
 * therefore be seekable. A missing or failing signature does not stop loading; it only leaves
 * IsAuthentified false.
 */
using System;
using LoadResources;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;
using logger;

namespace IOLicence.Distribution
{
	public class DistributionSignature
	{
		/// <summary>
		/// Signe un fichier xml
		/// </summary>
		public static void Sign(string Filename)
		{
			Sign(Filename, null);
		}

		/// <summary>
		/// Signe un fichier xml
		/// </summary>
		public static void Sign(string Filename, RSACryptoServiceProvider PrivateKey)
		{
			if (PrivateKey == null)
			{
				// Without a passed key, IOLicence.VEGAPrivateKey is used; with neither, this
				// throws before the file is read.
				if (IOLicence.VEGAPrivateKey == null) throw new ArgumentException(LoadPack.Translate("La clé privée principale est introuvable !"));
				PrivateKey = IOLicence.VEGAPrivateKey;
			}
			XmlDocument SourceXml = new XmlDocument();
			SourceXml.PreserveWhitespace = true;
			SourceXml.Load(Filename);

			// Avant toute chose, effacer toute signature
			foreach (XmlNode X in SourceXml.DocumentElement)
			{
				XmlNode tmp = X;
				// Removes a run of consecutive Signature siblings starting at X, so only root
				// children are stripped and an old signature is never folded into the new digest.
				while (tmp != null && tmp.LocalName == "Signature")
				{
					XmlNode tmp2 = tmp; tmp = tmp.NextSibling;
					SourceXml.DocumentElement.RemoveChild(tmp2);
				}
			}

			// Création de la signature
			SignedXml ToBeSigned = new SignedXml(SourceXml);
			ToBeSigned.SigningKey = PrivateKey;
			Reference r = new Reference();
			r.Uri = ""; // Base URL étant le document lui-même
			// The enveloped transform leaves the Signature element out of the digest, so appending
			// it afterwards keeps the signature valid.
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
			r.AddTransform(env);
			ToBeSigned.AddReference(r);
			ToBeSigned.ComputeSignature();
			XmlElement xmlDigitalSignature = ToBeSigned.GetXml();
			// The signature element is imported so it belongs to SourceXml before being appended
			// to the root.
			SourceXml.DocumentElement.AppendChild(SourceXml.ImportNode(xmlDigitalSignature, true));
			SourceXml.Save(Filename);
		}
	}

	/// <summary>
	/// The authentication fields are excluded from both binary and XML serialization and are filled
	/// in by ImportFromXml after loading.
	/// </summary>
	[Serializable()]
	public class DistributionFile<DataSet> where DataSet : new()
	{
		public DataSet Data;

		[NonSerialized]
		[XmlIgnore]
		internal bool _Authentified = false;

		[NonSerialized]
		[XmlIgnore]
		private X509Certificate2 _AuthenticateCert = null;

		public bool IsAuthentified { get { return _Authentified; } }

		public X509Certificate2 Signataire { get { return _AuthenticateCert; } }

		public DistributionFile()
		{
			Data = new DataSet();
		}

		public DistributionFile(DataSet DataToSave)
		{
			this.Data = DataToSave;
		}

		public void ExportToXml(Stream St)
		{
			XmlSerializer XS = new XmlSerializer(typeof(DistributionFile<DataSet>));
			XS.Serialize(St, this);
		}

		public static DistributionFile<DataSet> ImportFromStdAuthArchiveXml(string Filename)
		{
			// The file is opened read-only with shared read access and is closed even if the
			// import throws.
			Stream S = System.IO.File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				return ImportFromStdAuthArchiveXml(S);
			}
			finally { S.Close(); }
		}

		public static DistributionFile<DataSet> ImportFromStdAuthArchiveXml(Stream St)
		{
			// Certificates registered under "DistributionArchive" are tried first, then
			// IOLicence.VEGAPublicKey.
			return ImportFromXml(St, IOLicence.GetPublicCertificates("DistributionArchive"), new RSACryptoServiceProvider[1] { IOLicence.VEGAPublicKey });
		}

		public static DistributionFile<DataSet> ImportFromXml(Stream St, params RSACryptoServiceProvider[] PublicKeys)
		{
			// With no keys given, this falls back to IOLicence.VEGAPublicKey, and no certificates
			// are tried on this path.
			if (PublicKeys == null || PublicKeys.Length < 1) PublicKeys = new RSACryptoServiceProvider[1] { IOLicence.VEGAPublicKey };
			return ImportFromXml(St, null, PublicKeys);
		}

		public static DistributionFile<DataSet> ImportFromXml(Stream St, X509Certificate2[] PublicCertificates, RSACryptoServiceProvider[] PublicKeys)
		{
			// The start position is kept so the stream can be read twice, once for verification
			// and once for deserialization.
			long InitPos = St.Position;
			bool SignedOK = false;
			X509Certificate2 Authenticator = null;
			try
			{
				XmlDocument tmp = new XmlDocument();
				// With a null resolver, external resources referenced by the document are not
				// fetched during load.
				tmp.XmlResolver = null;
				tmp.PreserveWhitespace = true;
				tmp.Load(St);
				SignedXml ToBeChecked = new SignedXml(tmp);
				ToBeChecked.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
				// Only the first element named Signature anywhere in the document is checked.
				XmlNodeList nodeList = tmp.GetElementsByTagName("Signature");
				if (nodeList != null && nodeList.Count > 0 && nodeList[0] != null)
				{
					ToBeChecked.LoadXml((XmlElement)nodeList[0]);
					if (PublicCertificates != null)
					{
						foreach (X509Certificate2 publicCertificate in PublicCertificates)
						{
							try
							{
								// An exception from one certificate is swallowed and the next is
								// tried; the first match becomes Signataire.
								SignedOK = ToBeChecked.CheckSignature(publicCertificate.PublicKey.Key);
								if (SignedOK)
								{
									Authenticator = publicCertificate;
									ULog.ThreadLog.Debug("L'archive a été signée avec le certificat de «{0}»", Authenticator.GetNameInfo(X509NameType.SimpleName, false));
									break;
								}
							}
							catch { }
						}
					}
					// Raw keys are tried only when no certificate matched, and a match here leaves
					// Signataire null.
					if (PublicKeys != null && !SignedOK)
					{
						foreach (RSACryptoServiceProvider key in PublicKeys)
						{
							try
							{
								SignedOK = ToBeChecked.CheckSignature(key);
								if (SignedOK) break;
							}
							catch { }
						}
					}
				}
			}
			catch { }
			finally { St.Seek(InitPos, SeekOrigin.Begin); }

			// Deserialization runs whatever SignedOK is, and any error it raises propagates,
			// unlike errors during verification.
			XmlSerializer XS = new XmlSerializer(typeof(DistributionFile<DataSet>));
			DistributionFile<DataSet> RetVal = (DistributionFile<DataSet>)XS.Deserialize(St);
			RetVal._AuthenticateCert = Authenticator;
			RetVal._Authentified = SignedOK;
			return RetVal;
		}

		public static DistributionFile<DataSet> CreateFrom(string Filename)
		{
			DistributionFile<DataSet> RetVal = null;
			StreamReader R = null;
			try
			{
				R = new StreamReader(Filename);
				RetVal = CreateFrom(R);
			}
			finally { if (R != null) R.Close(); }
			return RetVal;
		}

		public static DistributionFile<DataSet> CreateFrom(StreamReader Stream)
		{
			DistributionFile<DataSet> RetVal = null;
			RetVal = ImportFromXml(Stream.BaseStream);
			return RetVal;
		}

		public void Save(string Filename)
		{
			StreamWriter W = null;
			try
			{
				// The writer is closed and set to null before signing so that Sign can reopen and
				// overwrite the file and finally does not close it again.
				W = new StreamWriter(Filename);
				this.ExportToXml(W.BaseStream);
				W.Close();
				W = null;
				// Without a private key, the file is saved unsigned.
				if (IOLicence.VEGAPrivateKey != null)
				{
					DistributionSignature.Sign(Filename);
				}
			}
			finally { if (W != null) W.Close(); }
		}

	}

	/// <summary>
	/// Exception pour signature non valide sur le fichier de distribution
	/// </summary>
	public class SignatureException : Exception
	{
		public SignatureException() :
			base(LoadPack.Translate("L'archive n'est pas reconnue comme étant une archive originale provenant de votre distributeur !")) { }
		public SignatureException(Exception InnerException) :
			base(LoadPack.Translate("L'archive n'est pas reconnue comme étant une archive originale provenant de votre distributeur !"), InnerException) { }
	}
}
