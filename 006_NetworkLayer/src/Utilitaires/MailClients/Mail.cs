namespace NetworkLayer.Utilitaires.MailClients
{
   /// <summary>
   /// A mail on a mail server.
   /// </summary>
   public class Mail
   {
      /// <summary>
      /// Identifier of the mail on its server.
      /// </summary>
      public string ServerId;
      public long Size;
      /// <summary>
      /// Raw content, once retrieved.
      /// </summary>
      public string Content;
   }
}
