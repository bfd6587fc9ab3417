using LoadResources;
using logger;
using NetworkLayer.Comm;
using NetworkLayer.Utilitaires;
using norroZo.IMail;
using norroZo.IMail;
using RepClient;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Utilitaire.IMessage;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using TemplateObjet;
using System.Runtime.InteropServices;

namespace norroZo.IMail
{
	/// <summary>
	/// Message universel
	/// </summary>
	public class UMessage : RepQueuedWork
	{
		public delegate void BaliseGetValueEventHandler(BaliseGetValueEventArgs balise);		

		public class Bouncing
		{
			/// <summary>
			/// Liste des destinataires retournés
			/// </summary>
			public string[] Address = new string[0];

			/// <summary>
			/// Etat de retour
			/// </summary>
			public string Error = "";

			/// <summary>
			/// Indique si l'opération peut-être tentée plus tard
			/// </summary>
			public bool Retry;

			/// <summary>
			/// Constructeur
			/// </summary>
			public Bouncing(Exception ex, string[] recipients, bool retry)
			{
				Address = recipients;
				Error = ex.Message;
				Retry = retry;
			}

			/// <summary>
			/// Constructeur
			/// </summary>
			public Bouncing(Exception ex, string recipient, bool retry)
				: this(ex, new string[] { recipient }, retry)
			{ }
		}

		/// <summary>
		/// définition d'une balise
		/// </summary>
		public class Balise
		{
			public readonly string Name;
			public readonly string Value;

			public Balise(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}



		public class BaliseGetValueEventArgs
		{
			public readonly string BaliseName;

			/// <summary>
			/// Valeur à renvoyer
			/// </summary>
			public string Value;

			internal BaliseGetValueEventArgs(string baliseName)
			{
				BaliseName = baliseName;
			}
		}

		// Msg info
		private string _SystemName = null;
		private string _Sender = null;
		private string _SenderName = null;
		private int _BouncingNo = 0;
		private UMessageModele _MsgBaseElements = new UMessageModele();
		private List<UMessageAttachment> _Attachments = new List<UMessageAttachment>();

		/// <summary>
		/// Enregistrement du traitement de l'envoi
		/// </summary>
		public static bool RegisterProcessingHandler(UMessageProcessor msgProcess, bool force = false)
		{
			return UMessageModele.RegisterScheme(msgProcess, force);
		}

		#region Gestion des membres du message universel

		/// <summary>
		/// Liste des destinataires
		/// </summary>
		[XmlElement("recipients")]
		public string[] Recipients
		{
			set { _MsgBaseElements.Recipients = value; }
			get { return _MsgBaseElements.Recipients; }
		}

		/// <summary>
		/// Nombre de rejets d'envois
		/// </summary>
		[XmlElement("bounce")]
		public int BouncingNo
		{
			set { _BouncingNo = value; }
			get { return _BouncingNo; }
		}

		/// <summary>
		/// Nom du système à l'origine de l'envoi (fixe l'adresse sender)
		/// </summary>
		[XmlElement("system-from")]
		public string SystemName
		{
			set { _SystemName = value; }
			get { return _SystemName; }
		}

		/// <summary>
		/// Profil de l'expéditeur
		/// </summary>
		[XmlElement("sender-profil")]
		public string Sender
		{
			set { _Sender = value; }
			get { return _Sender; }
		}

		/// <summary>
		/// Nom de l'expéditeur
		/// </summary>
		[XmlElement("sender-name")]
		public string SenderName
		{
			set { _SenderName = value; }
			get { return _SenderName; }
		}

		/// <summary>
		/// Sujet du message
		/// </summary>
		[XmlElement("msg-subject")]
		public string Subject
		{
			set { _MsgBaseElements.Subject = value; }
			get { return _MsgBaseElements.Subject; }
		}

		/// <summary>
		/// Corps du message
		/// </summary>
		[XmlElement("msg-body-small")]
		public string SmallBody
		{
			set { _MsgBaseElements.SmallBody = value; }
			get { return _MsgBaseElements.SmallBody; }
		}

		/// <summary>
		/// Corps du message
		/// </summary>
		[XmlElement("msg-body")]
		public string BigBody
		{
			set { _MsgBaseElements.BigBody = value; }
			get { return _MsgBaseElements.BigBody; }
		}

		/// <summary>
		/// Encoding du message
		/// </summary>
		[XmlElement("content-encoding"), DefaultValue(null)]
		public Encoding Encoding
		{
			set { _MsgBaseElements.Encoding = value; }
			get { return _MsgBaseElements.Encoding; }
		}

		/// <summary>
		/// Si le corps du message est en html
		/// </summary>
		[XmlElement("bigbody-html"), DefaultValue(true)]
		public bool BigBodyIsHTML
		{
			set { _MsgBaseElements.BigBodyIsHTML = value; }
			get { return _MsgBaseElements.BigBodyIsHTML; }
		}

		/// <summary>
		/// Priorité du message
		/// </summary>
		[XmlElement("msg-priority")]
		public IMailPriorities Priority
		{
			set { _MsgBaseElements.Priority = value; }
			get { return _MsgBaseElements.Priority; }
		}

		/// <summary>
		/// Indique que le message est à caractère publicitaire
		/// </summary>
		[XmlElement("msg-adv")]
		public bool Advertising
		{
			set { _MsgBaseElements.Advertising = value; }
			get { return _MsgBaseElements.Advertising; }
		}

		/// <summary>
		/// Liste des attachements
		/// </summary>
		[XmlElement("attachments")]
		public UMessageAttachment[] Attachements
		{
			set { _Attachments = new List<UMessageAttachment>(); if (value != null) _Attachments.AddRange(value); }
			get { return _Attachments.ToArray(); }
		}

		/// <summary>
		/// Ajoute des destinataires en vérifiant qu'ils sont corrects.
		/// </summary>
		/// <param name="recipients">Destinataires dans un tableau</param>
		public void AddRecipients(string[] recipients)
		{
			_MsgBaseElements.AddRecipients(recipients);
		}

		/// <summary>
		/// Ajoute des destinataires en vérifiant qu'ils sont corrects.
		/// </summary>
		/// <param name="recipients">Destinataires dans une chaîne</param>
		public void AddRecipients(string recipients)
		{
			_MsgBaseElements.AddRecipients(recipients);
		}

		/// <summary>
		/// Ajoute un destinataire
		/// </summary>
		/// <param name="recipient">Destinataire</param>
		public void AddRecipient(string recipient)
		{
			_MsgBaseElements.AddRecipient(recipient);
		}

		// Extrait les destinataires ayant un scheme donné
		public string[] ExtractRecipientsWithScheme(string scheme)
		{
			List<string> result = new List<string>();
			foreach (string recipient in _MsgBaseElements.Recipients)
			{
				// Null and blank entries are skipped here, whereas the removal methods below keep
				// them when they do not match.
				if (recipient != null && recipient.Trim() != "")
				{
					if (UMessageModele.GetScheme(recipient) == scheme)
						result.Add(recipient);
				}
			}
			return result.ToArray();
		}

		// Vire tous les destinataires ayant un scheme particulier; Retourne False si rien n'a été supprimé
		public bool RemoveRecipientsWithScheme(string scheme)
		{
			List<string> result = new List<string>();
			string[] recipient = _MsgBaseElements.Recipients;
			foreach(string rec in recipient)
			{
				if (UMessageModele.GetScheme(rec) != scheme)
					result.Add(rec);
			}

			_MsgBaseElements.Recipients = result.ToArray();

			// True when at least one entry was removed. Duplicates of a removed value are all
			// removed.
			return result.Count != recipient.Length;
		}

		// Vire un destinataire; Retourne False si rien n'a été supprimé
		public bool RemoveRecipient(string recipientToRemove)
		{
			List<string> result = new List<string>();
			string[] recipient = _MsgBaseElements.Recipients;
			foreach (string rec in recipient)
			{
				if (rec != recipientToRemove)
					result.Add(rec);
			}

			_MsgBaseElements.Recipients = result.ToArray();

			return result.Count != recipient.Length;
		}

		/// <summary>
		/// Ajoute un attachement
		/// </summary>
		/// <param name="attachment">Attachement à ajouter</param>
		/// <param name="extension">Extension à ajouter au nom de l'attachement</param>
		/// <param name="balises">Liste des balises à rajouter à l'attachement</param>
		public void AddAttachment(UMessageAttachment attachment, string extension = "", UMessageAttachmentZipMethod zipMethod = UMessageAttachmentZipMethod.Auto, Balise[] balises = null)
		{
			// Auto follows the template's ZipAttachement setting.
			if (zipMethod == UMessageAttachmentZipMethod.Auto)
				zipMethod = (_MsgBaseElements.ZipAttachement ? UMessageAttachmentZipMethod.Zip : UMessageAttachmentZipMethod.NoZip);

			if (attachment != null)
			{
				// Nom de l'attachement
				if (attachment.AutoName && _MsgBaseElements.AttachmentName != null && _MsgBaseElements.AttachmentName != "")
				{
					attachment.Name = _MsgBaseElements.AttachmentName;
					if (extension != "" && !attachment.Name.EndsWith(extension))
						attachment.Name += extension;

					attachment.ContentType = attachment.AutodetectContentType();
				}
				else if (extension != "")
				{
					if (!attachment.Name.EndsWith(extension))
						attachment.Name += extension;
					attachment.ContentType = attachment.AutodetectContentType();
				}

				// Balises
				if (balises != null)
				{
					// Tags in the name are replaced by exact, case-sensitive "{name}" text.
					foreach (Balise balise in balises)
						attachment.Name = attachment.Name.Replace("{" + balise.Name + "}", balise.Value);
				}

				// Gestion du zip
				switch (zipMethod)
				{
					case UMessageAttachmentZipMethod.Zip:
						
						string zipArchive = Path.GetTempFileName();
								
						try
						{
							using (Stream fs = File.Open(zipArchive, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
							using (ZipSecurizedArchive zipArchiveStream = new ZipSecurizedArchive(fs))
							{
								zipArchiveStream.Password = null; // V4.13 :Pas de zip encrypté
								zipArchiveStream.AddFile(attachment.DataFilename, attachment.Name);
							}

							// The archive entry keeps the attachment's name, and the attached file
							// is that name plus ".zip" with an application/zip type.
							_Attachments.Add(UMessageAttachment.CreateFromFile(zipArchive, attachment.Name + ".zip", "application/zip", true));
						}
						finally
						{
							// The source file is deleted even if zipping failed, whenever
							// DeleteAfterSent is set.
							if (attachment.DeleteAfterSent)
								File.Delete(attachment.DataFilename);									
						}

						break;

					default:
						_Attachments.Add(attachment);
						break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Event appelé lors de la résolution d'une balise
		/// </summary>
		public event BaliseGetValueEventHandler BaliseGetValue;

		/// <summary>
		/// Prépare le message à l'envoi sur le replicateur
		/// </summary>
		private UMessage _PrepareSending(ContexteMetier ctx, string systemName)
		{
			// Uniquement s'il y a au moins un destinataire
			if (_MsgBaseElements.Recipients.Length == 0)
				throw new Exception(LoadPack.Translate("Aucun destinataire n'a été précisé"));

			// Copie les données du message
			UMessage msg = (UMessage)SerializableXml<RepCommon.RepQueuedWork>.LoadFromXML(ToXml());
			
			// Résoud les balises
			msg.Subject = ResolveBalises(ctx, Subject);
			msg.SmallBody = ResolveBalises(ctx, SmallBody);
			msg.BigBody = ResolveBalises(ctx, BigBody);

			// Les pièces attachées doivent être copiées sur le replicateur
			msg._Attachments.Clear();
			foreach (UMessageAttachment attachment in _Attachments)
			{
				// Duplique l'attachement
				UMessageAttachment attachedAttachment = attachment.Clone();
				attachedAttachment.Name = ResolveBalises(ctx, attachedAttachment.Name);
				attachedAttachment.DataFilename = "spool/umessage/" + Guid.NewGuid().ToString();

				// Le copie sur le replicateur
				ctx.SendFilesToReplicateur(attachment.DataFilename, attachedAttachment.DataFilename);

				// Le rajoute sur le message
				msg.AddAttachment(attachedAttachment);

				// Supprime le fichier de l'attachement si besoin
				if (attachedAttachment.DeleteAfterSent)
					File.Delete(attachment.DataFilename);
			}

			// Prépare l'expéditeur du message
			if (systemName != null && systemName != "")
			{
				switch (systemName.ToLower())
				{
					case "{{mag}}":
						new SQLDirectReader(ctx.Pool, String.Format("SELECT nom, mail1 FROM magasin WHERE no_magasin = {0}", ctx.RepNoMagasin)).OnData((r, result) =>
						{
							// When several rows come back, the last row's name and mail win. The
							// result looks like "NAME <mail>", with the name upper-cased and the
							// mail lower-cased.
							while (result.DataReader.Read())
							{
								// Nom du magasin
								systemName = result.DataReader.GetString(0).ToUpper();

								// Email du magasin
								string mail = result.DataReader.GetString(1).ToLower();

								if (mail != null && mail != "")
									systemName += " <" + mail + ">";
							}
						}).Execute(ctx.ProgressTraitment);	
						break;
				}

				msg._SystemName = systemName;
				msg._SenderName = systemName;
			}
			else
			{
				// Without a system name, the sending user's profile becomes the sender. That
				// profile also receives the bounce and error notices.
				msg._Sender = ctx.UserParam.No_Profil;
				msg._SenderName = ctx.UserParam.Username;
			}

			return msg;
		}

		/// <summary>
		/// Met le message dans la mailbox de l'expéditeur en vue d'un envoi sur le réplicateur
		/// </summary>
		public void Send(ContexteMetier ctx, string systemName = null)
		{
			// Prépare l'envoi
			UMessage msg = _PrepareSending(ctx, systemName);
			
			// Ajout au log des travaux à faire			
			ctx.EnqueueWork(msg);
		}

		/// <summary>
		/// Converti les erreurs de bouncing en exceptions
		/// </summary>
		public static Exception ConvertBouncesToException(IEnumerable<Bouncing> bouncingList)
		{
			StringBuilder errors = new StringBuilder();
			errors.AppendLine(LoadPack.Translate("Une erreur s'est produite lors de l'envoi des données. Elles n'ont pas pu être intégralement être délivrées. "));

			foreach (Bouncing bounce in bouncingList)
			{
				StringBuilder addresses = new StringBuilder();
				foreach(string address in bounce.Address)
				{
					if (addresses.Length > 0)
						addresses.Append(", ");
					addresses.Append(address);
				}
				errors.Append("@");
				errors.Append(addresses.ToString());
				errors.Append(" : ");
				errors.Append(bounce.Error);
				errors.Append(" ; ");
			}

			return new Exception(errors.ToString());
		}

		/// <summary>
		/// Exécute l'envoi entièrement dans le même processus
		/// </summary>
		/// <param name="ctx">Contexte du replicateur</param>
		/// <param name="cleanupOnSuccess">Indique s'il faut faire le cleanup lorsque l'envoi s'est bien passé</param>
		/// <param name="cleanupOnError">Indique s'il faut faire le cleanup lorsque l'envoi s'est mal passé</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		public Bouncing[] SendNow(ContexteReplicateur ctx, string systemName = null, bool cleanupOnSuccess = true, bool cleanupOnError = true, bool throwExceptionOnBouncing = false)
		{
			// Prépare l'envoi
			UMessage msg = _PrepareSending(ctx, systemName);

			ReplicationDaemon parentDaemon = ctx.Daemon;
			Bouncing[] bounces = msg._ProceedToSend(parentDaemon, ctx.ProgressTraitment, cleanupOnSuccess, cleanupOnError);

			if (bounces != null && bounces.Length > 0)
			{
				if (throwExceptionOnBouncing)
					throw ConvertBouncesToException(bounces);
			}

			return bounces;
		}

		/// <summary>
		/// Retraitement à faire avant la mise dans le log
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		public override bool OnEnqueue(ProgressTraitment traitment, VNWDaemon daemon)
		{
			ReplicationDaemon parentDaemon = daemon as ReplicationDaemon;

			HashSet<string> schemes = _MsgBaseElements.GetSchemes();

			// Spécificité pour les messageries internes
			string scheme = "imsg";
			// Internal mailbox recipients are delivered right away at enqueue time, not through
			// the queue. Any bounce there aborts the enqueue with an exception.
			if (schemes.Contains(scheme))
			{
				UMessageProcessor processObj = UMessageModele.GetSchemeHandler(scheme) as UMessageProcessor;
				if (processObj != null)
				{
					using (traitment.Logs.Do("Envoi par {0}", scheme))
					{
						List<Bouncing> bounces = new List<Bouncing>();
						processObj.Process(traitment, parentDaemon, this, ExtractRecipientsWithScheme(scheme), bounces);

						if (bounces.Count > 0)
							throw ConvertBouncesToException(bounces);
					}
				}
				else
					throw new NotSupportedException(LoadPack.StringFormat("Le système d'envoi de message ne sait pas gérer les adresses de type imsg"));

				// Si tous les destinataires ont le scheme "imsg", rien ne doit être envoyé sortant
				if (schemes.Count == 1)
				{
					Cleanup(parentDaemon);
					return false;
				}
				else // S'il y a d'autres destinataires extérieurs, elimine tous les des messages internes
					RemoveRecipientsWithScheme(scheme);
			}

			return base.OnEnqueue(traitment, daemon);
		}

		/// <summary>
		/// Titre du travail
		/// </summary>
		public override string GetWorkTitle()
		{
			return this.ToString();
		}

		/// <summary>
		/// Affichage textuel du message
		/// </summary>
		public override string ToString()
		{
			return LoadPack.StringFormat("Message unifié '{0}'", Subject);
		}

		/// <summary>
		/// Envoi un email d'erreurs liées à des rebounds sur le message
		/// </summary>
		private void _SendBounceNotice(ReplicationDaemon parentDaemon, ProgressTraitment workingTraitment, IEnumerable<Bouncing> bouncingList)
		{			
			if (bouncingList != null)
			{
				using (DisposableContexteReplicateur repCtx = DisposableContexteReplicateur.Init(workingTraitment, parentDaemon))
				{
					MetierMsg msg = new MetierMsg("Polaris", LoadPack.Translate("Problème temporaire d'envoi"));
					
					// Messages sent under a system name have no user profile, so their notices go
					// to the system alert profiles instead.
					if (_SystemName != null && _SystemName != "")
						msg.AddDestinataireNos(MetierMsg.GetProfilsForSystemAlert(repCtx, TypeInfoSyst.SystemAlerts, new List<string>()));
					else
						msg.AddDestinataireNos(new String[] { _Sender });

					msg.AppendSalutation(LoadPack.Translate("Bonjour,"));
					msg.AppendLine(LoadPack.StringFormat("Vous recevez ce message pour vous avertir que l'envoi de {0} n'a pas pu être immédiatement effectué. Vous trouverez le détail des erreurs ci-dessous.", this.ToString()));
					// The announced wait is for the next attempt number, matching the delay
					// SendBounces uses for the queued retry.
					msg.AppendLine(LoadPack.StringFormat("Note : ces erreurs étant considérées comme temporaires, le système tentera de renvoyer votre message dans {0}.", LoadPack.FormatDuration(BouncingTimeWait(BouncingNo + 1))));

					msg.Append("<ul>");
					int count = 0;
					foreach (Bouncing bounce in bouncingList)
					{
						StringBuilder addresses = new StringBuilder();
						foreach (string address in bounce.Address)
						{
							if (addresses.Length > 0)
								addresses.Append(", ");
							addresses.Append(address);
						}

						msg.Append("<li>");
						msg.Append(LoadPack.StringFormat("Le message n'a pas pu être remis immédiatement à {0} pour la raison suivante : ", addresses.ToString()));
						msg.Append("<br/>");
						msg.Append(bounce.Error);
						msg.Append("</li>");
						count++;
					}
					msg.Append("</ul>");
					msg.AppendSignature(LoadPack.Translate("Système d'envoi de Polaris"));

					// On envoit le message uniquement lorsqu'il y a au moine une erreur
					if (count > 0)
						msg.Send(repCtx);
				}
			}
		}


		/// <summary>
		/// Envoi un email d'erreurs liées à des rebounds sur le message
		/// </summary>
		private void _SendError(ReplicationDaemon parentDaemon, ProgressTraitment workingTraitment, IEnumerable<Bouncing> bouncingList)
		{
			if (bouncingList != null)
			{
				using (DisposableContexteReplicateur repCtx = DisposableContexteReplicateur.Init(workingTraitment, parentDaemon))
				{
					MetierMsg msg = new MetierMsg("Polaris", LoadPack.Translate("Erreur d'envoi"));
					if (_SystemName != null && _SystemName != "")
						msg.AddDestinataireNos(MetierMsg.GetProfilsForSystemAlert(repCtx, TypeInfoSyst.SystemAlerts, new List<string>()));
					else
						msg.AddDestinataireNos(new String[] { _Sender });

					msg.AppendSalutation(LoadPack.Translate("Bonjour,"));
					msg.AppendLine(LoadPack.StringFormat("Vous recevez ce message pour vous avertir que l'envoi de {0} n'a pas pu être intégralement effectué. Vous trouverez le détail des erreurs ci-dessous.", this.ToString()));

					msg.Append("<ul>");
					int count = 0;
					foreach (Bouncing bounce in bouncingList)
					{
						StringBuilder addresses = new StringBuilder();
						foreach (string address in bounce.Address)
						{
							if (addresses.Length > 0)
								addresses.Append(", ");
							addresses.Append(address);
						}

						msg.Append("<li>");
						msg.Append(LoadPack.StringFormat("Le message n'a pas été remis à {0} pour la raison suivante : ", addresses.ToString()));
						msg.Append("<br/>");
						msg.Append(bounce.Error);
						msg.Append("</li>");
						count++;
					}
					msg.Append("</ul>");
					msg.AppendSignature(LoadPack.Translate("Système d'envoi de Polaris"));

					// On envoit le message uniquement lorsqu'il y a au moine une erreur
					if (count > 0)
						msg.Send(repCtx);
				}
			}
		}

		/// <summary>
		/// Renvoi le temps à attendre avant de faire un nouvel envoi en fonction du nombre de bounces déjà tenté
		/// </summary>
		public TimeSpan BouncingTimeWait(int bouncingNo)
		{
			switch (bouncingNo)
			{
				// Delays grow with each attempt. Any number beyond 5, or below 1, waits 24 hours.
				case 1: return new TimeSpan(0, 10, 0);	// 1er bounce : 10 minutes
				case 2: return new TimeSpan(0, 30, 0);	// 2eme bounce : 30 minutes
				case 3: return new TimeSpan(1, 0, 0);	// 3eme bounce : 1 heure
				case 4: return new TimeSpan(3, 0, 0);	// 4eme bounce : 3 heures
				case 5: return new TimeSpan(12, 0, 0);	// 5eme bounce : 12 heures
				default: return new TimeSpan(24, 0, 0);	// le reste : 24 heures
			}
		}

		// Creation d'un message 
		public bool SendBounces(IEnumerable<Bouncing> bounceList, ReplicationDaemon parentDaemon, ProgressTraitment workingTraitment)
		{
			// Constitue une liste d'adresses
			StringBuilder recipientsList = new StringBuilder();
			foreach(Bouncing bounce in bounceList)
			{
				foreach(string address in bounce.Address)
				{
					if (recipientsList.Length > 0)
						recipientsList.Append("; ");
					recipientsList.Append(address);
				}
			}

			// Si la liste est vide, ne rien faire
			if (recipientsList.Length == 0)
				return true;

			workingTraitment.Logs.Warning("Erreur d'envoi pour {0}", recipientsList);
			workingTraitment.Logs.DoStep("envoi des erreurs");

			// Vérifie que le nombre de tentatives d'envois n'est pas dépassé
			int MAX_RETRIES = 6;
			// Worked example: a message with BouncingNo 0 queues a copy with BouncingNo 1, sent
			// after 10 minutes. The copies go on through 30 min, 1 h, 3 h, 12 h and 24 h. A copy
			// carrying BouncingNo 7 no longer re-queues and sends the final error notice instead.
			if (_BouncingNo <= MAX_RETRIES)
			{
				// Tentative de re-envoi d'un bounce sur le réplicateur
				try
				{
					// Prépare un nouveau message de rejet
					UMessage bounceMsg = (UMessage)SerializableXml<RepQueuedWork>.LoadFromXMLWithError(ToXml());
					bounceMsg._MsgBaseElements.Recipients = new string[0];
					bounceMsg.AddRecipients(recipientsList.ToString());
					bounceMsg.BouncingNo++;

					using (DisposableContexteReplicateur ctx = DisposableContexteReplicateur.Init(workingTraitment, parentDaemon))
					{
						ctx.EnqueueWork(bounceMsg, DateTime.Now.Add(BouncingTimeWait(bounceMsg.BouncingNo)));
					}
				}
				catch
				{
					// En cas d'erreur, sauter directement toutes les étapes
					_BouncingNo = MAX_RETRIES + 1;
				}
			}

			if (_BouncingNo > MAX_RETRIES)
			{
				// Fin des envois possibles, on avertit directement les destinataires initiaux
				_SendError(parentDaemon, workingTraitment, bounceList);
				// True tells the caller that this message is finished and its attachments may be
				// removed. False means a queued retry still needs them.
				return true;
			}

			return false;
		}


		/// <summary>
		/// Nettoyage partagé du message
		/// </summary>
		public void Cleanup(ReplicationDaemon parentDaemon)
		{
			if (_Attachments != null)
			{
				foreach (var attachment in _Attachments)
				{
					// Attachment names are paths relative to the daemon zone folder. Files already
					// gone are skipped silently.
					string attachmentPath = parentDaemon.Config.ZonePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + attachment.DataFilename;
					if (File.Exists(attachmentPath))
						File.Delete(attachmentPath);
				}
			}
		}

		// Traite l'envoi proprement dit, retourne les rejets d'envois, la liste pouvant être vide s'il n'y en a pas
		private Bouncing[] _ProceedToSend(ReplicationDaemon parentDaemon, ProgressTraitment workingTraitment, bool cleanupOnSuccess, bool cleanupOnError)
		{
			// Réparti les destinataires
			Dictionary<string, List<string>> recipientsBySchemesHandlers = new Dictionary<string, List<string>>();
			List<Bouncing> bounceList = new List<Bouncing>();

			using (workingTraitment.Logs.Do("Envoi par message universel")) //V5.95 plus de lang
			{
				workingTraitment.Logs.DoStep("initialisation");
				
				// V5.95 ici on a la liste des scheme corrects par daemon type
				foreach (string recipient in _MsgBaseElements.Recipients)
				{
					try
					{
						string scheme = UMessageModele.GetScheme(recipient);
						if (!recipientsBySchemesHandlers.ContainsKey(scheme))
							recipientsBySchemesHandlers.Add(scheme, new List<string>());
						recipientsBySchemesHandlers[scheme].Add(recipient); // V5.95 on fait ici, une liste par schema correct
					}
					catch (Exception error)
					{
						bounceList.Add(new Bouncing(error, recipient, false));
					}
				}

				workingTraitment.Logs.DoStep("envoi");

				// Envoi pour chaque méthode d'envoi
				foreach (KeyValuePair<string, List<string>> kv in recipientsBySchemesHandlers)
				{
					try
					{
						UMessageProcessor processObj = UMessageModele.GetSchemeHandler(kv.Key) as UMessageProcessor;
						if (processObj != null)
						{
							using (workingTraitment.Logs.Do("Envoi par {0}", kv.Key))
								processObj.Process(workingTraitment, parentDaemon, this, kv.Value, bounceList); //V5.95 car on parle timeout du sendmail : on les fait dans l'ordre
						}
						else
							throw new NotSupportedException(LoadPack.StringFormat("Le système d'envoi de message ne sait pas gérer les adresses de type {0}", kv.Key));
					}
					catch (NotSupportedException error)
					{
						bounceList.Add(new Bouncing(error, kv.Value.ToArray(), false)); // V5.95 On prepare le tableau des rejets
					}
					catch (Exception error)
					{
						bounceList.Add(new Bouncing(error, kv.Value.ToArray(), false));
					}
				}

				// Stockage du message dans un dossier spécifique si c'est un envoi direct
				if (_SystemName == null || _SystemName == "")
				{
					// Stocke le message uniquement la première fois
					if (_BouncingNo == 0)
					{
						using (workingTraitment.Logs.Do("Stockage du message dans éléments envoyés"))
						{
							try
							{
								using (DisposableContexteReplicateur repCtx = DisposableContexteReplicateur.Init(workingTraitment, parentDaemon))
								{
									MetierMsg msg = new MetierMsg(_SenderName, Subject);
									// Both bodies are joined with the big body first. Otherwise
									// whichever body is non-empty is used.
									if (SmallBody != "" && BigBody != "")
										msg.MessageBody = BigBody + "<br/><br/>" + SmallBody;
									else if (BigBody != "")
										msg.MessageBody = BigBody;
									else
										msg.MessageBody = SmallBody;

									msg.AddDestinataires(_MsgBaseElements.GetRecipients());
									msg.StoreSent(repCtx, false);
								}
							}
							catch (Exception error)
							{ workingTraitment.Logs.Warning(error); }
						}
					}
				}
			}

			// S'il ya au moins une erreur d'envoi
			if (bounceList.Count > 0)
			{
				// Renvoi les erreurs temporaires par email
				List<Bouncing> criticalError = new List<Bouncing>();
				List<Bouncing> retryError = new List<Bouncing>();
				foreach (Bouncing bounce in bounceList)
				{
					if (bounce.Retry)
						retryError.Add(bounce);
					else
						criticalError.Add(bounce);
				}

				if (retryError.Count > 0)
					_SendBounceNotice(parentDaemon, workingTraitment, retryError);

				if (criticalError.Count > 0)
					_SendError(parentDaemon, workingTraitment, criticalError);

				// Le message doit être retenté plus tard
				bounceList = retryError;
			}

			// Si tout a été envoyé, supprime les fichiers attachés
			if ((cleanupOnSuccess && bounceList.Count == 0) || (cleanupOnError && bounceList.Count > 0))
				Cleanup(parentDaemon);

			return bounceList.ToArray();
		}

		/// <summary>
		/// Exécute le message dans le daemon
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1031:Ne pas intercepter les types d'exception généraux")]
		public override void Run(ProgressTraitment workingTraitment, VNWDaemon parentDaemon)
		{
			ReplicationDaemon repDaemon = parentDaemon as ReplicationDaemon;

			// The first send runs with cleanupOnError false so the attachment files stay on disk
			// for the retry copy. They are deleted only once SendBounces reports that no further
			// retry will be queued.
			if (SendBounces(_ProceedToSend(repDaemon, workingTraitment, true, false), repDaemon, workingTraitment))
				Cleanup(repDaemon);
		}

		#region Résolution des balises

		/// <summary>
		/// Resolve les balises du texte
		/// </summary>
		private string ResolveBalises(ContexteMetier ctx, string text)
		{
			StringBuilder str = new StringBuilder(text);

			// Resolve les balises
			Regex regex = new Regex(@"\{(?<balise>[a-zA-Z0-9_-]+)\}", RegexOptions.Compiled | RegexOptions.IgnoreCase);
			foreach (Match match in regex.Matches(text))
			{
				BaliseGetValueEventArgs balise = new BaliseGetValueEventArgs(match.Groups["balise"].Value.ToLower().Trim());

				/*
				 * Calcul la valeur de la balise si elle n'est pas encore définie
				 */
				if (balise.Value == null)
				{
					// All time tags use one snapshot of the clock taken here, so the values within
					// one tag are consistent. Tag names were lowercased above, so {Y} and {y}
					// resolve alike. A tag that nothing resolves keeps its braces in the text.
					DateTime now = DateTime.Now;

					switch (balise.BaliseName)
					{
						case "licence":
							balise.Value = ctx.UserParam.Licence.LicenceID;
							break;

						case "licence-name":
							balise.Value = ctx.UserParam.Licence.Name;
							break;

						case "y":
							balise.Value = now.Year.ToString();
							break;

						case "y2":
							// This drops the first two characters, so a four-digit year yields its
							// last two digits.
							balise.Value = now.Year.ToString().Substring(2);
							break;

						case "m":
							balise.Value = String.Format("{0:00}", now.Month);
							break;

						case "d":
							balise.Value = String.Format("{0:00}", now.Day);
							break;

						case "j": // Jour de la semaine
							balise.Value = String.Format("{0:00}", (int)now.DayOfWeek);
							break;

						case "ja": // Jour de l'année
							balise.Value = String.Format("{0:000}", now.DayOfYear);
							break;

						case "h":
							balise.Value = String.Format("{0:00}", now.Hour);
							break;

						case "i":
							balise.Value = String.Format("{0:00}", now.Minute);
							break;

						case "s":
							balise.Value = String.Format("{0:00}", now.Second);
							break;

						// Unknown names go to the BaliseGetValue subscribers. A handler that
						// leaves Value null leaves the tag untouched.
						default:
							if (BaliseGetValue != null)
								BaliseGetValue(balise);
							break;
					}
				}

				// StringBuilder.Replace swaps every occurrence of the tag text, so a tag repeated
				// in the text is resolved once per match with the same value.
				if (balise.Value != null)
					str.Replace(match.Value, balise.Value);
			}

			return str.ToString();
		}

		#endregion

		/// <summary>
		/// Supprime les balises d'un html
		/// </summary>
		public static string ConvertHtmlMsg(string message)
		{
			Regex regex = new Regex(@"(\<[^\>]+\>)", RegexOptions.Compiled);
			message = regex.Replace(message, (match) =>
			{
				string tag = match.Groups[0].Value;
				// Every tag, line breaks included, is replaced by an empty string.
				switch (tag)
				{
					case "<br>":
					case "<br/>":
					case "</p>":
						return "";
				}
				return "";
			});

			// Entities are decoded only after the tags are stripped, so encoded "&lt;" text
			// survives as a literal "<" and is not removed as a tag.
			return System.Web.HttpUtility.HtmlDecode(message);
		}

		public UMessage()
		{ }

		public UMessage(UMessageModele templateMsg)
		{
			// The template is copied through XML, so later changes to this message do not affect
			// the template object.
			_MsgBaseElements = SerializableXml<UMessageModele>.LoadFromXML(templateMsg.ToXml());
		}
	}
}
