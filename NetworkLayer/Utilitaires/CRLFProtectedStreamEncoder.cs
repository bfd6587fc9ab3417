using System;
using System.Text;
using System.IO;


namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// CRLFProtectedStreamEncoder:
    /// Permet d'encoder les caractères \r et \n dans un stream.
    /// Utile pour le transfert de données entre plusieurs serveur via les objets Sessions (par exemple)
    /// entre deux serveur WCF.
    /// </summary>
    public class CRLFProtectedStreamEncoder : Stream
    {
        /// <summary>
        /// Every CR or LF written through this stream becomes the escape prefix plus one letter
        /// ('r' or 'n'), and Read turns those sequences back into bytes, so the base stream carries
        /// no raw line breaks.
        /// </summary>
        public readonly Stream BaseStream ;
        private readonly byte[] _EscapeSequenceLF, _EscapeSequenceCR ;
        private readonly int _EscapeSequenceLen;


        /// <summary>
        /// TRUE
        /// </summary>
        public override bool CanRead { get { return true; } }

        /// <summary>
        /// FALSE
        /// </summary>
        public override bool CanSeek { get { return false; } }

        /// <summary>
        /// TRUE
        /// </summary>
        public override bool CanWrite { get { return true; } }

        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        private int DecodeReadBuffer(byte[] OutBuffer,int offset,int count,bool Finalize)
        {
            int total_filled = 0;
            int found_pos, copylen ;
            int read_pos = 0 ;
            int write_offset = 0 ;
            // Last index where a whole escape sequence still fits in the valid part of the buffer.
            // A shorter tail is left for the next fill, or for the final flush at end of stream.
            int endscan = _ReadBufferValidLen - _EscapeSequenceLen ;
            // Est-ce que l'on a trouvé le pattern Escape ?
            while (read_pos<=endscan && count>0)
            {
                // Both candidates are compared in one pass, because the CR and LF sequences differ
                // only in their last byte. For example, with a prefix of "\\", "\\r" decodes to 13
                // and "\\n" decodes to 10.
                bool still_looking_for_CR = true ;
                bool still_looking_for_LF = true ;
                for (int scan_offset = 0 ; scan_offset < _EscapeSequenceLen ; scan_offset++)
                {
                    byte b = _ReadBuffer[read_pos + scan_offset];
                    if (b!=_EscapeSequenceLF[scan_offset])
                    {
                        still_looking_for_LF = false ;
                        if (!still_looking_for_CR)
                            break ;
                    }
                    if (b!=_EscapeSequenceCR[scan_offset])
                    {
                        still_looking_for_CR = false ;
                        if (!still_looking_for_LF)
                            break ;
                    }
                }
                if (still_looking_for_LF || still_looking_for_CR)
                {
                    // Escape sequence trouvée
                    found_pos = read_pos - write_offset ;
                    if (found_pos > 0)
                    {
                        // On recopie les données jusqu'à la séquence
                        Array.Copy(_ReadBuffer,write_offset,OutBuffer,offset,found_pos) ;
                        offset += found_pos ;
                    }
                    // on écrit le caractère voulu
                    if (still_looking_for_CR)
                    {
                        OutBuffer[offset++] = 13 ;
                    }
                    else
                    {
                        OutBuffer[offset++] = 10 ;
                    }
                    // on calcule les compteurs
                    count -- ;
                    // Counts the plain bytes copied plus the single decoded byte, while the escape
                    // sequence itself uses _EscapeSequenceLen input bytes.
                    total_filled += found_pos + 1 ;
                    // on saute le pattern dans le buffer entrée Read
                    read_pos += _EscapeSequenceLen ;
                    // pour le flush du buffer
                    write_offset = read_pos ;
                }
                else
                {
                    // on avance d'un offset
                    count -- ;
                    read_pos ++ ;
                }
            }
            // on flush les sequences pas encodées
            found_pos = read_pos - write_offset ;
            if (found_pos > 0)
            {
                // on recopie les données jusqu'à la fin de la séquence possible qu'on a trouvé mais pas encore décodée (donc pas recopié dans OutBuffer)
                Array.Copy(_ReadBuffer,write_offset,OutBuffer,offset,found_pos) ;
                offset += found_pos ;
                total_filled += found_pos ;
            }
            // on clean le buffer si possible
            if (Finalize && count > 0)
            {
                found_pos = _ReadBufferValidLen - read_pos ;
                if (found_pos>count)
                {
                    Array.Copy(_ReadBuffer,read_pos,OutBuffer,offset,count) ;
                    total_filled += count ;
                    read_pos += count ;
                }
                else if (found_pos>0)
                {
                    Array.Copy(_ReadBuffer,read_pos,OutBuffer,offset,found_pos) ;
                    total_filled += found_pos ;
                    read_pos += found_pos ;
                }
            }
            // à ce stade on a flush tout ce qui convenait à l'affichage de l'inputBuffer
            _ReadBufferValidLen = _ReadBufferValidLen - read_pos ;
            if (_ReadBufferValidLen>0)
            {
                // on shift l'inBuffer
                byte[] newbuff = new byte[_ReadBuffer.Length];
                Array.Copy(_ReadBuffer,read_pos,newbuff,0,_ReadBufferValidLen);
                _ReadBuffer = newbuff ;
            }
            return total_filled ;
        }

        private byte[] _ReadBuffer = null ;
        private int _ReadBufferValidLen = 0 ;
        
        /// <summary>
        /// READ
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Je préalloue au premier appel
            if (_ReadBuffer == null)
            {
                _ReadBuffer = new byte[8192];
                _ReadBufferValidLen = 0 ;
            }

            int TotalRd = 0 ;
            while (count>0)
            {
                // When the buffer is full, no refill happens and decoding works only on the bytes
                // already held.
                int avail = _ReadBuffer.Length - _ReadBufferValidLen ;
                if (avail>0)
                {
                    int rd_count = BaseStream.Read(_ReadBuffer,_ReadBufferValidLen,avail) ;
                    // At end of stream the remaining bytes are decoded with Finalize set, so any
                    // trailing partial sequence is emitted as it is.
                    if (rd_count==0)
                    {
                        if (_ReadBufferValidLen>0)
                        {
                            TotalRd += DecodeReadBuffer(buffer,offset,count,true) ;
                        }
                        // EOF
                        return TotalRd  ;
                    }
                    _ReadBufferValidLen += rd_count ;
                }
                int decode_count = DecodeReadBuffer(buffer,offset,count,false) ;
                count -= decode_count ;
                offset += decode_count ;
                TotalRd += decode_count ;
            }
            return TotalRd ;

        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // local_cursor marks the start of the plain bytes not yet written. They are written in
            // runs between line breaks rather than one byte at a time.
            int local_cursor = offset ;
            while (count>0)
            {
                byte b = buffer[offset] ;
                if (b=='\n' || b=='\r')
                {
                    // on flush jusqu'à l'offset
                    int precount = offset - local_cursor ;
                    if (precount>0)
                    {
                        BaseStream.Write(buffer,local_cursor,precount) ;
                    }
                    if (b == '\n')
                    {
                        // on écrit la séquence d'escape
                        BaseStream.Write(_EscapeSequenceLF,0,_EscapeSequenceLen);
                    }
                    else
                    {
                        BaseStream.Write(_EscapeSequenceCR,0,_EscapeSequenceLen);
                    }
                    // on slide local_cursor
                    local_cursor = offset = offset + 1 ;
                }
                else
                {
                    offset++ ;
                }
                count -- ;
            }
            int endflush = offset - local_cursor ;
            if (endflush>0)
            {
                BaseStream.Write(buffer,local_cursor,endflush);
            }
        }

        /// <summary>
        /// NOT IMPLEMENTED
        /// </summary>
        public override void Flush()
        {
            return;
        }

        public CRLFProtectedStreamEncoder(Stream BaseStream,byte[] EchapSequence)
        {
            this.BaseStream = BaseStream ;
            int esc_len = EchapSequence.Length ;
            // One extra byte holds the suffix letter that tells CR from LF.
            _EscapeSequenceLen = esc_len + 1 ;
            _EscapeSequenceCR = new byte[_EscapeSequenceLen] ;
            _EscapeSequenceLF = new byte[_EscapeSequenceLen] ;
            Array.Copy(EchapSequence,_EscapeSequenceCR,esc_len) ;
            Array.Copy(EchapSequence,_EscapeSequenceLF,esc_len) ;
            _EscapeSequenceCR[esc_len] = (byte)'r' ;
            _EscapeSequenceLF[esc_len] = (byte)'n' ;
        }

        /// <summary>
        /// The escape prefix is converted to bytes as ASCII.
        /// </summary>
        public CRLFProtectedStreamEncoder(Stream BaseStream,string EchapSequence) : this(BaseStream,Encoding.ASCII.GetBytes(EchapSequence))
        {
        }
    }
}
