using System;
using System.Collections.Generic;
using System.Text;
using TemplateObjet;
using RepGestionBase;

namespace norroZo.IMail
{
    /// <summary>
    /// Class gérant l'envoi des messages

    /// dans le protocole sms:// pour la plateforme dispos-sms OVH

    /// </summary>
    public class UMessageSMS : UMessageProcessor
    {
        /// <summary>
        /// The client is created lazily inside the lock on _OVHServiceSeq and reused by later calls
        /// on the same processor instance.
        /// </summary>
        private com.ovh.www.managerService _OVHServices;

        /// <summary>
        /// Retourne l'id de ce process

        /// </summary>
        public override string ID
        {
            get { return "sms"; }
        }

        public override RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports Supporting
        {
            get
            {
                // Destinataire and Message are flagged but attachments are not; only SmallBody is
                // passed to the gateway.
                return RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports.Destinataire |
                RepGestionBase.Utilitaire.IMessage.UMessageHandler.Supports.Message;
            }
        }

        public override string SchemeName
        {
            get { return LoadResources.LoadPack.Translate("SMS"); }
        }

        /// <summary>
        /// Retourne true si le destinataire est de ce type

        /// </summary>
        public override bool Match(string recipient)
        {
            return recipient.StartsWith("sms://");
        }

        public string CleanRecipient(string recipient)
        {
            if (recipient.ToLower().StartsWith("sms://"))
                recipient = recipient.Substring(6);

            return recipient.Trim();
        }

        /// <summary>
        /// Transforme un numéro de téléphone normal en numéro de téléphone international

        /// </summary>
        public static string IntPhoneNumber(string phoneNumber, string isoPays)
        {
            // A number shorter than four characters is rejected both before and after spaces, dots
            // and dashes are stripped, so "1 2 3" becomes "123" and returns null.
            if (phoneNumber == null || phoneNumber.Length < 4)
                return null;

            phoneNumber = phoneNumber.Replace(" ", "").Replace(".", "").Replace("-", "");

            if (phoneNumber.Length < 4)
                return null;

            if (phoneNumber.StartsWith("+"))
                return phoneNumber; // Déjà un numéro international, rien de particulier à faire

            // Only the French locale is converted: the international prefix 00 becomes +, else the
            // leading 0, when there is one, is dropped and +33 added, e.g. "06 12 34 56 78" becomes
            // "+33612345678". Any other locale, including null, returns null.
            if (isoPays == "fr-FR")
            {
                if (phoneNumber.StartsWith("00"))
                    return "+" + phoneNumber.Substring(2);
                return "+33" + (phoneNumber.StartsWith("0") ? phoneNumber.Substring(1) : phoneNumber);
            }

            return null;
        }

        public static bool IsCompatible(string phoneNumber, string isoPays = null)
        {
            // Normalisation comes first. With the default null locale, only numbers already
            // starting with "+" survive, because only fr-FR is converted.
            phoneNumber = IntPhoneNumber(phoneNumber, isoPays);

            if (phoneNumber == null)
                return false;

            // The length is at least four here, so both Substring calls stay in range. For example
            // "+33612345678" splits into "+33" and "612345678", which passes because it starts
            // with 6; any other prefix returns false.
            string indicatif = phoneNumber.Substring(0, 3);
            phoneNumber = phoneNumber.Substring(3);

            switch (indicatif)
            {
                // Pour la france, seules les numéros de portable sont supportés
                case "+33":
                    return phoneNumber.StartsWith("6") || phoneNumber.StartsWith("7");
            }

            return false;
        }

        /// <summary>
        /// This lock serialises lazy creation, proxy assignment, login, sends and logout on the
        /// shared client across concurrent Process calls.
        /// </summary>
        private object _OVHServiceSeq = new object();

        /// <summary>
        /// Traite un message avec ce processeur

        /// </summary>
        public override void Process(ProgressTraitment workingTraitment, ReplicationDaemon parentDaemon, UMessage msg,
            IEnumerable<string> recipients, List<UMessage.Bouncing> bouncingList)
        {
            RepEnvironment env = parentDaemon.CreateEnvironment();
            var paramsValues = env.UserParams;

            // Only the gateway type falls back to empty, so a missing type reaches the default
            // branch; the other settings are checked inside the ovh branch.
            string passerelleType = paramsValues.GetString("Network.SMS.PasserelleType") ?? "";
            string username = paramsValues.GetString("Network.SMS.Username");
            string password = paramsValues.GetString("Network.SMS.Password");
            string serviceName = paramsValues.GetString("Network.SMS.ServiceName");
            string senderName = paramsValues.GetString("Network.SMS.SenderName");

            // The type is matched after trimming and lowercasing, so " OVH " selects the ovh
            // branch.
            switch (passerelleType.Trim().ToLower())
            {
                case "ovh":
                    {
                        // Each missing or empty setting throws before any network call; these
                        // errors reach the caller instead of becoming bounces.
                        if (username == null || username == "")
                            throw new Exception(LoadResources.LoadPack.Translate("Un nom d'utilisateur est requis pour utiliser cette passerelle SMS, merci d'en spécifier un dans les paramètres de l'application"));
                        if (password == null || password == "")
                            throw new Exception(LoadResources.LoadPack.Translate("Un mot de passe est requis pour utiliser cette passerelle SMS, merci d'en spécifier un dans les paramètres de l'application"));
                        if (serviceName == null || serviceName == "")
                            throw new Exception(LoadResources.LoadPack.Translate("Un nom de service est requis pour utiliser cette passerelle SMS, merci d'en spécifier un dans les paramètres de l'application"));
                        if (senderName == null || senderName == "")
                            throw new Exception(LoadResources.LoadPack.Translate("Un nom d'expéditeur est requis pour utiliser cette passerelle SMS, merci d'en spécifier un dans les paramètres de l'application"));

                        lock (_OVHServiceSeq)
                        {
                            if (_OVHServices == null)
                                _OVHServices = new com.ovh.www.managerService();

                            // The proxy is reassigned on every call while one is configured. With
                            // none configured, a proxy set earlier on the shared client stays in
                            // place.
                            if (parentDaemon.Config.Proxy != null)
                                _OVHServices.Proxy = parentDaemon.Config.Proxy.CreateProxyFromURL();

                            var services = _OVHServices;
                            // This session is used for every send and is logged out in the finally
                            // block below, even when validation or sends throw.
                            string session = services.login(username, password, "fr", false);

                            try
                            {
                                HashSet<string> validatedNumbers = new HashSet<string>();

                                foreach (string originalPhoneNumber in recipients)
                                {
                                    try
                                    {
                                        string phoneNumber = CleanRecipient(originalPhoneNumber);

                                        // A recipient that cleans to an empty string is skipped
                                        // without a bounce.
                                        if (phoneNumber != "")
                                        {
                                            // Normalizes the cleaned value; numbers are always
                                            // treated as French.
                                            phoneNumber = IntPhoneNumber(phoneNumber, "fr-FR");

                                            // Because fr-FR is always converted, null here only
                                            // means fewer than four usable characters remain.
                                            if (phoneNumber == null)
                                                throw new Exception(LoadResources.LoadPack.StringFormat("Le numéro {0} n'est pas pris en charge par le système",
                                                    originalPhoneNumber.Replace("sms://", "")));

                                            validatedNumbers.Add(phoneNumber);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A validation bounce carries the original recipient
                                        // string and false, while a send failure below carries the
                                        // normalised number and true.
                                        bouncingList.Add(new UMessage.Bouncing(ex, originalPhoneNumber, false));
                                    }
                                }

                                foreach (string phoneNumber in validatedNumbers)
                                {
                                    try
                                    {
                                        // Each send has its own log scope, and an exception
                                        // bounces only that number, so the remaining numbers are
                                        // still attempted.
                                        using (logger.LogProcess log = workingTraitment.Logs.DoAndLog("Envoi SMS de {0} vers {1}", msg.SenderName, phoneNumber))
                                            services.telephonySmsSend(session, serviceName, senderName, phoneNumber, msg.SmallBody, 60 * 24, 1, 0, 3, 1, "", !msg.Advertising);
                                    }
                                    catch (Exception ex)
                                    {
                                        bouncingList.Add(new UMessage.Bouncing(ex, phoneNumber, true));
                                    }
                                }
                            }
                            finally
                            {
                                services.logout(session);
                            }
                        }
                    }
                    break;
                default:
                    // Any type other than ovh, including an empty setting, throws before anything
                    // is sent.
                    throw new NotSupportedException(LoadResources.LoadPack.StringFormat("Type de passerelle SMS inconnu ({0}), types supportés : ovh", passerelleType));
            }
        }
    }
}
