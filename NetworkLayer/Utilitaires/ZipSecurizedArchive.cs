using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace NetworkLayer.Utilitaires
{
   /// <summary>
   /// Zip archive written to a stream, encrypted when a password is set.
   /// </summary>
   public class ZipSecurizedArchive : ZipOutputStream
   {
      public ZipSecurizedArchive(Stream output) : base(output)
      {
      }

      /// <summary>
      /// Adds a file under the entry name given.
      /// </summary>
      public void AddFile(string sourcePath, string entryName)
      {
         ZipEntry entry = new ZipEntry(ZipEntry.CleanName(entryName));
         entry.DateTime = File.GetLastWriteTime(sourcePath);
         PutNextEntry(entry);
         using (FileStream source = File.OpenRead(sourcePath))
            source.CopyTo(this);
         CloseEntry();
      }
   }
}
