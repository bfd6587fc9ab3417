// Stand-in for the SMS web service of the SMS gateway (com.ovh.www.managerService). It is not
// reached here: each SMS it is asked to send is written as a text file in SmsFolder, and a session
// that login did not open (or that logout closed) is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace com.ovh.www
{
    public class managerService
    {
        /// <summary>
        /// Folder where the SMS are written.
        /// </summary>
        public static string SmsFolder = Path.Combine(Path.GetTempPath(), "sms");

        private static readonly HashSet<string> _Sessions = new HashSet<string>();

        public IWebProxy Proxy { get; set; }

        public string login(string nic, string password, string language, bool multisession)
        {
            if (string.IsNullOrEmpty(nic) || string.IsNullOrEmpty(password))
                throw new WebException("login refused");
            string session = Guid.NewGuid().ToString("N");
            lock (_Sessions) _Sessions.Add(session);
            return session;
        }

        public void telephonySmsSend(string session, string smsAccount, string numberFrom, string numberTo, string message, int smsValidity, int smsClass, int smsDeferred, int smsPriority, int smsCoding, string tag, bool noStop)
        {
            lock (_Sessions)
                if (!_Sessions.Contains(session)) throw new WebException("unknown session");
            Directory.CreateDirectory(SmsFolder);
            File.WriteAllText(Path.Combine(SmsFolder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + numberTo + ".txt"),
                "account: " + smsAccount + "\nfrom: " + numberFrom + "\nto: " + numberTo + "\nnostop: " + noStop + "\n\n" + message);
        }

        public void logout(string session)
        {
            lock (_Sessions) _Sessions.Remove(session);
        }
    }
}
