// Stand-in for the outside library RepClient: the replicator's remote settings.
namespace RepClient.Utilitaires
{
    /// <summary>
    /// Settings of the replication service edited from its options: the mail gateway.
    /// </summary>
    public class RepRemoteConfig
    {
        public string SmtpHost = "";
        public int SmtpPort = 25;
        public bool SmtpSSL;
        public string SmtpUser = "";
        public string SmtpPassword = "";
    }
}
