/*
 * Checks the line reader and the stream wrappers on in-memory streams. AStreamReader is read line
 * by line to its end, then turned around and read again from the other end. The encoders are
 * written through and their output is compared byte for byte. The CRLF encoder's output is also
 * decoded by a second instance over the same bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetworkLayer.Utilitaires;
using Xunit;

namespace BackEnd.Tests
{
    public class NetworkStreamTests
    {
        private static List<string> ReadAll(AStreamReader reader)
        {
            var lines = new List<string>();
            while (!reader.EndOfStream) lines.Add(reader.ReadLine());
            return lines;
        }

        // 512 bytes, twice the reader's block, with and without a final break; empty lines after LF and CR.
        [Theory]
        [InlineData(83, "\n")]
        [InlineData(84, "")]
        public void AStreamReaderReadsForwardsAndBackwards(int padding, string fin)
        {
            var lines = new[] { "première", new string('é', 200), new string('x', padding), "ligne\u20ac", "", "", "", "fin" };
            // Bytes add up as follows: première 9, CRLF 2, the é run 400, LF 1, padding 83 or 84,
            // CR 1, ligne€ 8, four breaks 4, fin 3, and the final LF 1 or none, giving 512 either
            // way. Both cases yield the same eight lines, so a closing break adds no empty line.
            // The é run covers bytes 11 to 410, so byte 256 is the second byte of an é. LF, LF,
            // CR, CR gives three empty lines, so only CR followed by LF counts as a single break.
            string text = lines[0] + "\r\n" + lines[1] + "\n" + lines[2] + "\r" + lines[3] + "\n\n\r\r" + lines[7] + fin;
            Assert.Equal(512, Encoding.UTF8.GetByteCount(text));
            var reader = new AStreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            Assert.Equal(lines, ReadAll(reader));
            // After Revert and Restart the same lines come out last first, each with its
            // characters in their usual order.
            reader.Revert();
            reader.Restart();
            Assert.Equal(Enumerable.Reverse(lines), ReadAll(reader));
        }

        [Fact]
        public void CrlfProtectedEncoderWritesNoLineBreakAndReadsBackTheBytes()
        {
            // Makes 20,000 bytes that mix CRLF, lone LF and lone CR.
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("ab\r\ncd\ne\rf", 2000)));
            var wire = new MemoryStream();
            new CRLFProtectedStreamEncoder(wire, "~").Write(data, 0, data.Length);
            Assert.DoesNotContain((byte)'\n', wire.ToArray());
            Assert.DoesNotContain((byte)'\r', wire.ToArray());
            wire.Position = 0;
            var decoded = new MemoryStream();
            // A second encoder given the same argument reads the written bytes and decodes them
            // back to the original data.
            new CRLFProtectedStreamEncoder(wire, "~").CopyTo(decoded);
            Assert.Equal(data, decoded.ToArray());
        }

        [Fact]
        public void ChunkedEncoderWritesHttpChunksAndTheFinalChunk()
        {
            var output = new MemoryStream();
            using (var chunked = new ChunkedTransfertStreamEncoder(output, 16))
            {
                chunked.Write(Encoding.ASCII.GetBytes("0123456789ABCDEFGHIJ"), 0, 20);
                // With a chunk size of 16, the 20-byte write emits one full chunk, hex 10, and
                // Flush sends the 4 bytes left over. xyz stays buffered until disposal writes it,
                // followed by the closing zero chunk.
                chunked.Flush();
                chunked.Write(Encoding.ASCII.GetBytes("xyz"), 0, 3);
            }
            Assert.Equal("10\r\n0123456789ABCDEF\r\n4\r\nGHIJ\r\n3\r\nxyz\r\n0\r\n\r\n", Encoding.ASCII.GetString(output.ToArray()));
            // Disposing the encoder leaves the underlying stream open.
            Assert.True(output.CanWrite);
        }

        [Fact]
        public void DummyAndNonClosingStreams()
        {
            var dummy = new DummyStream();
            dummy.Write(new byte[10], 0, 10);
            Assert.Equal(0, dummy.Length);
            Assert.Equal(0, dummy.Read(new byte[4], 0, 4));

            var inner = new MemoryStream();
            using (var writer = new StreamWriter(new NonClosingStream(inner)))
                writer.Write("reste ouvert");
            Assert.True(inner.CanWrite);
            // The trim lets the check hold whether or not the writer put a byte-order mark first.
            Assert.Equal("reste ouvert", Encoding.UTF8.GetString(inner.ToArray()).TrimStart('\uFEFF'));
        }
    }
}
