using System.IO;

namespace NetworkLayer.Utilitaires
{
    /// <summary>
    /// Stream that ignores everything written to it and always reports length and position 0.
    /// Nothing can be read from it.
    /// </summary>
    public class DummyStream : Stream
	{
        /// <summary>
        /// FALSE
        /// </summary>
		public override bool CanRead {	get { return false; } }
		
        /// <summary>
        /// TRUE
        /// </summary>
        public override bool CanSeek { get { return true; } }

        /// <summary>
        /// TRUE
        /// </summary>
        public override bool CanWrite { get { return true; } }

        /// <summary>
        /// IGNORED
        /// </summary>
		public override void Flush() {}

        /// <summary>
        /// FORCED TO 0
        /// </summary>
		public override long Length { get { return 0 ; } }

        /// <summary>
        /// GET: ALWAYS 0, SET: IGNORED
        /// </summary>
		public override long Position
		{
			get { return 0 ; }
            set {}
		}

        /// <summary>
        /// READ: RETURN ALWAYS 0
        /// </summary>
		public override int Read(byte[] buffer, int offset, int count) { return 0 ; }

        /// <summary>
        /// SEEK RETURN ALWAYS 0
        /// </summary>
		public override long Seek(long offset, SeekOrigin origin) { return 0 ; }
	
        /// <summary>
        /// SETLENGTH: IGNORED
        /// </summary>
		public override void SetLength(long value) {}
		
        /// <summary>
        /// WRITE: IGNORED
        /// </summary>
		public override void Write(byte[] buffer, int offset, int count) {}

	}
}
