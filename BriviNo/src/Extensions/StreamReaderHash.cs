/*
 * A StreamReader that inspects the file while it is constructed. If the first line starts with
 * "Hash=", SHA-1 is computed over all bytes after that line. The result, as uppercase hex without
 * dashes, is compared with the text after "Hash=". HashPresent and HashOK record the outcome, and
 * the stream is left just after the hash line. Otherwise the stream is placed past the encoding
 * preamble when the file starts with it, or at zero. Reading afterwards starts at the content in
 * each case.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace BriviNo.Extensions
{
    public class StreamReaderHash : StreamReader
    {
        public readonly bool HashPresent;
        public readonly bool HashOK;

        public StreamReaderHash ( string path ) : base ( path )
        {
            bool Match ( byte[] haystack, byte[] needle, int start )
            {
                // Returns false instead of indexing past the end of the buffer.
                if ( ( needle.Length + start ) > haystack.Length )
                {
                    return false;
                }

                for ( int i = 0; i < needle.Length; i++ )
                {
                    if ( needle[ i ] != haystack[ i + start ] )
                    {
                        return false;
                    }
                }
                return true;
            }

            HashPresent = false;
            HashOK = false;
            try
            {
                string __HashLine = base.ReadLine ();
                if ( !string.IsNullOrEmpty ( __HashLine ) && __HashLine.StartsWith ( "Hash=" ) )
                {
                    var sha1 = new SHA1Managed ();

                    HashPresent = true;
                    // ReadLine has consumed buffered bytes, so the raw stream is rewound to find
                    // where the line ends in bytes.
                    BaseStream.Position = 0;

                    byte[] __CR = base.CurrentEncoding.GetBytes ( "\r" );
                    byte[] __LF = base.CurrentEncoding.GetBytes ( "\n" );

                    int byteLength = CurrentEncoding.GetByteCount ( __HashLine );
                    // Reads the line's encoded length plus seven bytes; the line-end search starts
                    // at byteLength.
                    int Length = ( byteLength + 3 + 4 );

                    byte[] Buffer = new byte[ Length ];
                    BaseStream.Read ( Buffer, 0, Length );

                    int Start = 0;
                    // Stops at the first line end found. A CR moves i just past itself so that a
                    // following LF extends Start: "Hash=AB\r\n" without a preamble has byteLength
                    // 7, CR at 7 and LF at 8, giving Start 9. A lone LF works as well.
                    for ( int i = byteLength; i < Length && Start == 0; i++ )
                    {
                        if ( Match ( Buffer, __CR, i ) )
                        {
                            Start = i + __CR.Length;
                            i = Start;
                        }

                        if ( Match ( Buffer, __LF, i ) )
                        {
                            Start = i + __LF.Length;
                        }
                    }

                    if ( 0 < Start )
                    {
                        BaseStream.Position = Start;
                        // The hash covers every byte from Start to the end of the stream.
                        sha1.ComputeHash ( BaseStream );

                        // Compared ordinally against uppercase hex, so the stored hash matches
                        // only when written in uppercase.
                        var HashString = __HashLine.Remove ( 0, 5 ).Trim ();
                        var HashStringComputed = BitConverter.ToString ( sha1.Hash ).Replace ( "-", "" );
                        HashOK = HashStringComputed.Equals ( HashString );

                        // Hashing read to the end, so the position is set back to the first
                        // content byte.
                        BaseStream.Position = Start;
                        return;
                    }
                }

                // Reached with no hash line, or with no line end found in the buffer.
                byte[] Preamble = base.CurrentEncoding.GetPreamble ();
                if ( 0 < Preamble.Length )
                {
                    byte[] _Preamble = new byte[ Preamble.Length ];
                    BaseStream.Position = 0;
                    BaseStream.Read ( _Preamble, 0, _Preamble.Length );
                    if ( _Preamble.SequenceEqualEx ( Preamble ) )
                    {
                        BaseStream.Position = Preamble.Length;
                        return;
                    }
                }
                BaseStream.Position = 0;
            }
            catch ( Exception )
            {
                BaseStream.Position = 0;
                HashPresent = false;
                HashOK = false;
                throw;
            }
            finally
            {
                // Runs on every path, because the reader's internal buffer no longer matches the
                // stream after Position changes.
                DiscardBufferedData ();
            }
        }
    }
}
