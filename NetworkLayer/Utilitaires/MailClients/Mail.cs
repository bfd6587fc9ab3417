namespace NetworkLayer.Utilitaires.MailClients
{
   /// <summary>
   /// A mail on a mail server.
   /// </summary>
   public class Mail
   {
   }
}
