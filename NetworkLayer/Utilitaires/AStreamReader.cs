using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace NetworkLayer.Utilitaires
{
   /// <summary>
   /// Line reader over a seekable stream that decodes UTF-8 and can return lines from the start of
   /// the file or, after Revert, from the end towards the start. CR, LF and CRLF all end a line.
   /// </summary>
   public class AStreamReader
   {
      private byte[] _Buffer = new byte[256];
      private bool _EndOfFile;
      private int _PositionInBuffer;
      /// <summary>
      /// Longueur valide dans le buffer de lecture
      /// </summary>
      private int _BufferValidLen;
      private bool _IgnoreNextLF;
      /// <summary>
      /// En lecture inverse, un saut de ligne au début du fichier laisse une première ligne vide à rendre
      /// </summary>
      private bool _LigneVideEnTete;
      private System.Text.Decoder _StringDecoder;
      private bool _Inited;
      private Stream _BaseStream;

      /// <summary>
      /// Cette propriété indique si on a atteint la fin du flux et lu tout le dernier bloc
      /// </summary>
      public bool EndOfStream
      {
         get { return this._EndOfFile && (this._LectureNormale ? this._PositionInBuffer >= this._BufferValidLen : this._PositionInBuffer < 0 && !this._LigneVideEnTete); }
      }

      public AStreamReader( String Path) : this( new FileStream( Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
      }

      /// <summary>
      /// Seeking is required because backward reading moves the position back by one buffer each
      /// time.
      /// </summary>
      public AStreamReader(Stream BaseStream)
      {
         this._StringDecoder = Encoding.UTF8.GetDecoder();
         this._BaseStream = BaseStream;
         if (!this._BaseStream.CanSeek)
            throw new ArgumentException( "AStreamReader nécessite un flux qui supporte le positionnage...");
      }

      private bool _LectureNormale = true;

      /// <summary>
      /// Switching direction drops the buffer but keeps the stream position; call Restart
      /// afterwards to begin from the matching end.
      /// </summary>
      public void Revert()
      {
         this._LectureNormale = !this._LectureNormale;
         this._BufferValidLen = 0;
         this._IgnoreNextLF = false;
      }

      public void Restart()
      {
         if (this._LectureNormale)
            this._BaseStream.Seek( 0, SeekOrigin.Begin);
         else
            this._BaseStream.Seek( 0, SeekOrigin.End);
         this._Inited = true;
         this._EndOfFile = false;
         this._LigneVideEnTete = false;
         this._BufferValidLen = 0;
         this._PositionInBuffer = 0;
         // When the file ends with a line break, backward mode reads and discards one line first,
         // so the empty text after it is not returned as the last line.
         if (!this._LectureNormale && this._BaseStream.Length > 0)
         {
            this._BaseStream.Seek( -1, SeekOrigin.End);
            int dernier = this._BaseStream.ReadByte();
            if (dernier == 0xA || dernier == 0xD)
               this.ReadBackward();
         }
      }

      public String ReadLine()
      {
         if (!this._Inited)
            this.Restart();

         if (this._LectureNormale)
            return this.ReadForward();
         else
            return this.ReadBackward();
      }

      /// <summary>
      /// Scans the buffer from its end toward index 0, prepending bytes until a CR or LF is found,
      /// then loads the previous block of the file.
      /// </summary>
      private String ReadBackward()
      {
         List<byte> retour = new List<byte>();

         while (!this._EndOfFile || this._PositionInBuffer >= 0)
         {
            int start = this._PositionInBuffer;
            bool breakFound = false;

            while (!breakFound && this._PositionInBuffer >= 0 && this._BufferValidLen > 0)
            {
               if (this._Buffer[this._PositionInBuffer] == 0xA || this._Buffer[this._PositionInBuffer] == 0xD)
               {
                  breakFound = true;
                  break;
               }
               this._PositionInBuffer--;
            }

            int retstart = this._PositionInBuffer + 1;
            // When the loop stopped on a break, retstart is just after it; when it ran off the
            // buffer, PositionInBuffer is -1 and the whole front part is taken.
            int retlen = start - retstart + 1;
            if (retlen > 0)
            {
               byte[] retstr = new byte[retlen];
               Array.Copy( this._Buffer, retstart, retstr, 0, retlen);
               retour.InsertRange( 0, retstr);
            }

            if (breakFound)
            {
               // A CRLF pair seen backwards is LF then CR; skip the CR too. If the LF sat at index
               // 0, the CR may end the previous block, so remember to skip it there. A break at the
               // file start leaves an empty first line to return.
               bool lf = this._Buffer[this._PositionInBuffer] == 0xA;
               this._PositionInBuffer--;
               if (this._PositionInBuffer >= 0)
               {
                  if (lf && this._Buffer[this._PositionInBuffer] == 0xD)
                     this._PositionInBuffer--;
               }
               else
                  this._IgnoreNextLF = lf;
               this._LigneVideEnTete = this._EndOfFile && this._PositionInBuffer < 0;

               if (retour.Count > 0)
               {
                  char[] strRet = new char[retour.Count];
                  // The whole line is decoded at once with flush true, so multibyte characters
                  // split across blocks are joined first.
                  int nbCharDecod = this._StringDecoder.GetChars( retour.ToArray(), 0, retour.Count, strRet, 0, true);
                  return new string( strRet, 0, nbCharDecod);
               }
               else
                  return "";
            }
            else
            {
               // At the file start, the bytes gathered are its first line.
               if (this._EndOfFile)
               {
                  char[] strRet = new char[retour.Count];
                  return new string( strRet, 0, this._StringDecoder.GetChars( retour.ToArray(), 0, retour.Count, strRet, 0, true));
               }

               int retToRead = 0;
               // Reads one block behind the current position, or only the remaining head of the
               // file, then seeks back so Position marks the start of the loaded block.
               if (this._BaseStream.Position >= this._Buffer.Length)

                  retToRead = this._Buffer.Length;
               else
                  retToRead = (int) this._BaseStream.Position;

               this._BaseStream.Seek( -retToRead, SeekOrigin.Current);
               this._BufferValidLen = this._BaseStream.Read( this._Buffer, 0, retToRead);
               this._BaseStream.Seek( -retToRead, SeekOrigin.Current);
               this._PositionInBuffer = this._BufferValidLen - 1;
               if (this._IgnoreNextLF && this._Buffer[this._PositionInBuffer] == 0xD)
                  this._PositionInBuffer--;
               this._IgnoreNextLF = false;

               // The file start is reached when the block loaded begins on it, short or not; its
               // lines are still returned.
               if (this._BaseStream.Position == 0)
                  this._EndOfFile = true;
            }
         }

         this._LigneVideEnTete = false;
         return "";
      }

      /// <summary>
      /// Scans forward for CR or LF, decoding pieces as it goes; the decoder keeps partial UTF-8
      /// sequences between blocks because flush is false.
      /// </summary>
      private String ReadForward()
      {
         StringBuilder retour = new StringBuilder();
         char[] cars = new char[this._Buffer.Length];
         while (!this._EndOfFile || this._PositionInBuffer < this._BufferValidLen)
         {
            int start = this._PositionInBuffer;
            bool breakFound = false;

            while (!breakFound && this._PositionInBuffer < this._BufferValidLen)
            {
               if (this._Buffer[this._PositionInBuffer] == 0xA || this._Buffer[this._PositionInBuffer] == 0xD)
               {
                  breakFound = true;
                  break;
               }
               this._PositionInBuffer++;
            }

            int lentocopy = this._PositionInBuffer - start;
            if (lentocopy > 0)
            {
               int nbCharDecoded = this._StringDecoder.GetChars( this._Buffer, start, lentocopy, cars, 0, false);
               if (nbCharDecoded > 0)
                  retour.Append( cars, 0, nbCharDecoded);
            }

            if (breakFound)
            {
               // Consumes the LF of a CRLF; if the CR was the last byte of the block, the LF is
               // read from the stream now, so that the end of the file is known.
               bool cr = this._Buffer[this._PositionInBuffer] == 0xD;
               this._PositionInBuffer++;
               if (this._PositionInBuffer < this._BufferValidLen)
               {
                  if (cr && this._Buffer[this._PositionInBuffer] == 0xA)
                     this._PositionInBuffer++;
               }
               else if (cr && !this._EndOfFile)
               {
                  if (this._BaseStream.ReadByte() != 0xA)
                     this._BaseStream.Seek( -1, SeekOrigin.Current);
                  else if (this._BaseStream.Position == this._BaseStream.Length)
                     this._EndOfFile = true;
               }

               return retour.ToString();
            }
            else
            {
               // At the end of the file, the text gathered is its last line.
               if (this._EndOfFile)
                  return retour.ToString();

               this._BufferValidLen = this._BaseStream.Read( this._Buffer, 0, this._Buffer.Length);
               this._PositionInBuffer = 0;

               // The end of the file is reached when the block read ends on it, short or not; the
               // lines of the final block are still returned.
               if (this._BaseStream.Position == this._BaseStream.Length)
                  this._EndOfFile = true;
            }
         }

         return "";
      }

      public void Close()
      {
         this._BaseStream.Close();
      }
   }
}
