/*
 * Encodes written bytes in HTTP chunked transfer encoding onto another stream. Write gathers bytes
 * in a fixed-size buffer and sends a chunk each time the buffer would overflow. Flush and Close
 * send whatever is still buffered as a shorter chunk. Close then writes the terminating zero-size
 * chunk, so it must come after the last write to end the body. Only writing is supported: reading,
 * seeking, Length and Position throw.
 */
using System;
using System.IO;
namespace NetworkLayer.Utilitaires
{
   public class ChunkedTransfertStreamEncoder : Stream
   {
      private Stream _OutStream;
      private byte[] _ChunkBuffer;
      private int _ChunkBufferPosition;
      /// <summary>
      /// Every constructor replaces this value before the buffer is allocated, so it sets the
      /// largest payload of one chunk.
      /// </summary>
      private int _ChunkSize = 32768;
      /// <summary>
      /// When true, Close closes the output stream; otherwise Close only flushes it, unless it is a
      /// VNWNetStream.
      /// </summary>
      private bool _CloseBaseStreamOnClose;

      public ChunkedTransfertStreamEncoder( Stream OutputStream)
         : this( OutputStream, 32768)
      {       
      }

      public ChunkedTransfertStreamEncoder( Stream OutputStream, int ChunkSize)
          : this( OutputStream, ChunkSize, false)
      {
      }

      public ChunkedTransfertStreamEncoder( Stream OutputStream, int ChunkSize, bool CloseBaseStream)
      {
         this._OutStream = OutputStream;
         this._ChunkSize = ChunkSize;
         this._ChunkBuffer = new byte[ this._ChunkSize];
         this._CloseBaseStreamOnClose = CloseBaseStream;
      }

      #region "Stream overrides"
      public override bool CanRead
      {
         get { return false; }
      }

      public override bool CanSeek
      {
         get { return false; }
      }

      public override bool CanWrite
      {
         get { return true; }
      }

      public override void Flush()
      {
         this._InternalFlush();
         if (!(_OutStream is NetworkLayer.Comm.VNWNetStream))
            _OutStream.Flush();
      }

      private void _InternalFlush()
      {
         // Nothing is written for an empty buffer, because a zero-size chunk would mark the end of
         // the body.
         if ( this._ChunkBufferPosition > 0 )
         {
            // The size line is the byte count in hexadecimal; for example, 32768 bytes gives
            // "8000\r\n", followed by the data and a CRLF.
            byte[] siz= System.Text.Encoding.ASCII.GetBytes(this._ChunkBufferPosition.ToString("X") + "\r\n");
            this._OutStream.Write( siz, 0, siz.Length);
            this._OutStream.Write( this._ChunkBuffer, 0, this._ChunkBufferPosition);            
            siz = System.Text.Encoding.ASCII.GetBytes( "\r\n");
            this._OutStream.Write( siz, 0, siz.Length);

            this._ChunkBufferPosition = 0;
         }
      }

      public override void Close()
      {
         this._InternalFlush();
         // The zero-size chunk and the blank line after it end the chunked body, with no trailers.
         byte[] siz = System.Text.Encoding.ASCII.GetBytes("0\r\n\r\n");          
         this._OutStream.Write( siz, 0, siz.Length);
         if (this._CloseBaseStreamOnClose)
            this._OutStream.Close();
         else
            if (!(_OutStream is NetworkLayer.Comm.VNWNetStream))
               this._OutStream.Flush();
      }

      public override long Length
      {
         get { throw new NotImplementedException();  }
      }

      public override long Position
      {
         get
         {
            throw new NotImplementedException();
         }
         set
         {
            throw new NotImplementedException();
         }
      }

      public override int Read( byte[] buffer, int offset, int count)
      {
         throw new NotImplementedException();
      }

      public override long Seek( long offset, System.IO.SeekOrigin origin)
      {
         throw new NotImplementedException();
      }

      public override void SetLength( long value)
      {
         throw new NotImplementedException();
      }

      public override void Write( byte[] buffer, int offset, int count)
      {
         // With a chunk size of 8, 5 bytes buffered and 10 written, 3 bytes fill the buffer, an
         // 8-byte chunk is sent, and the call recurses with the other 7, which fit. A write that
         // exactly fills the buffer is held until the next overflow, Flush or Close.
         if ( this._ChunkBufferPosition + count > this._ChunkSize)
         {
            int to_copy = this._ChunkSize - this._ChunkBufferPosition;
            System.Array.Copy( buffer, offset, this._ChunkBuffer, this._ChunkBufferPosition, to_copy);
            this._ChunkBufferPosition += to_copy;
            this._InternalFlush();
            this.Write( buffer, offset + to_copy, count - to_copy);
         }
         else
         {
            System.Array.Copy( buffer, offset, this._ChunkBuffer, this._ChunkBufferPosition, count);
            this._ChunkBufferPosition += count;
         }
      }
      #endregion
   }
}
