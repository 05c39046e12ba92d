/*
 * Decodes LZW-compressed data for the PDF LZWDecode filter and hands encoding to LzwEncoder.
 * Decoding reads variable-width codes through a bit reader and rebuilds byte strings from a table
 * of prefix links. The constructor runs Initialize, which resets the shared LzwState table and
 * picks the bit reader. The one-argument Decode then calls LoadState to copy the table position
 * and code width into working fields before the main loop reads codes, extends the table and
 * writes bytes. The two-argument Decode does not load that state itself.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    class LzwCodec
    {
        /// <summary>
        /// Holds the string table, the output sequence buffer, the EarlyChange setting and the
        /// Finished flag; Initialize reuses an existing instance instead of allocating a new one.
        /// </summary>
        LzwState state;

        BitStreamReader bitReader;

        /// <summary>
        /// Code width after a reset: both Initialize and a clear code (256) return the working
        /// width to this value.
        /// </summary>
        int initialCodeSize = 9;

        /// <summary>
        /// Working copies filled by LoadState; the decode loop updates these, not the matching
        /// LzwState fields.
        /// </summary>
        int codeSize;
        int code;
        int previousCode;
        int nextCode;
        int sequenceLength;

        internal LzwCodec(PdfCosDictionary decodeParms) : this(decodeParms, false)
        {
        }

        internal LzwCodec(PdfCosDictionary decodeParms, bool alternateReader)
        {
            Initialize(decodeParms, alternateReader);
        }

        internal int InitialCodeSize 
        { 
            get 
            { 
                return initialCodeSize; 
            } 
            set
            {
                initialCodeSize = value;
                // The working code size only picks this up at the next LoadState call.
                this.state.CodeSize = initialCodeSize;
            }
        }

        /// <summary>
        /// Null parameters or a missing /EarlyChange give 1. Entries 0-255 become one-byte strings
        /// with no prefix link (-1) and the rest are zeroed. NextCode starts at 258 because 256 and
        /// 257 are the clear and end-of-data codes.
        /// </summary>
        internal void Initialize(PdfCosDictionary decodeParms, bool alternateReader)
        {
            if (this.state == null)
            {
                this.state = new LzwState();
            }

            this.state.Finished = false;

            this.state.EarlyChange = decodeParms == null ? 1 : decodeParms.GetKeyValueAsInt("/EarlyChange", 1);
            
            for ( int d = 0 ; d < 256 ; d ++)
            {
                this.state.Table[d].SaveToolbar = (byte)d;
                this.state.Table[d].JoinProcess = (byte)d;
                this.state.Table[d].DisposeSymbol = 1;
                this.state.Table[d].UpdateActivator = -1;
            }

            for ( int d = 256 ; d < this.state.Table.Length ; d ++)
            {
                this.state.Table[d].SaveToolbar = 0;
                this.state.Table[d].JoinProcess = 0;
                this.state.Table[d].DisposeSymbol = 0;
                this.state.Table[d].UpdateActivator = -1;
            }

            this.state.CodeSize = initialCodeSize;
            this.state.Code = -1;
            this.state.NextCode = 258;
            this.state.PreviousCode = -1;

            // A new reader is created on every call, so bit position is not carried over from
            // earlier input.
            if (alternateReader)
            {
                this.bitReader = new LsbBitStreamReader();
            }
            else
            {
                this.bitReader = new BitStreamReader();
            }
        }

        internal void AllocateCommand()
        {
            state.Finished = false;
        }

        /// <summary>
        /// Must run before the two-argument Decode, which uses codeSize, previousCode and nextCode
        /// without loading them.
        /// </summary>
        internal void LoadState()
        {
            codeSize = state.CodeSize;
            code = state.Code;
            previousCode = state.PreviousCode;
            nextCode = state.NextCode;
            sequenceLength = 0;
        }

        internal PdfBlockStream Decode(Stream input)
        {
            LoadState();

            PdfBlockStream encoded = new PdfBlockStream();
            Decode(input, encoded);
            // Rewinds so the caller reads the decoded bytes from the start.
            encoded.Position = 0;

            return encoded;
        }

        // the main decode method
        internal void Decode(Stream input, PdfStream output)
        {
            this.bitReader.ConnectRegistry(input);

            while (true)
            {
                if (this.state.Finished)
                {
                    break;
                }

                // A result of -1 from ReadBits ends decoding.
                code = this.bitReader.ReadBits(codeSize);

                if (code == -1)
                {
                    break;
                }

                // When the input is used up and the reader has no buffered bits, the current code
                // is still processed, and the Finished check stops the loop on the next pass.
                if (input.Length == input.Position)
                {
                    //EOF
                    if (this.bitReader.NoMoreData)
                    {
                        this.state.Finished = true;
                    }
                }

                // End-of-data code: stops at once and marks the state finished.
                if (code == 257)
                {
                    this.state.Finished = true;
                    return;
                }
                else if (code == 256)
                {
                    // Old table entries are left in place and are overwritten as slots are reused.
                    codeSize = initialCodeSize;
                    nextCode = 258;
                    previousCode = -1;
                    continue;
                }

                // The first code after a start or clear only becomes the previous code and adds no
                // entry; a code not yet defined stops decoding.
                if (previousCode == -1)
                {
                    if (code >= nextCode || code >= this.state.Table.Length)
                    {
                        break;
                    }

                    previousCode = code;
                }
                else
                {
                    // A full table or a code past the next free slot stops decoding, keeping the
                    // bytes already written.
                    if (nextCode >= this.state.Table.Length)
                    {
                        break;
                    }

                    if (code > nextCode)
                    {
                        break;
                    }

                    //create new
                    this.state.Table[nextCode].UpdateActivator = previousCode;

                    // The new entry is the previous string plus one byte. It links back to
                    // previousCode, keeps that string's first byte and is one byte longer.
                    this.state.Table[nextCode].JoinProcess = this.state.Table[previousCode].JoinProcess;
                    this.state.Table[nextCode].DisposeSymbol = (ushort)(this.state.Table[previousCode].DisposeSymbol + 1);

                    // When code equals nextCode, the code names the entry being built. Its last
                    // byte is then its own first byte, which was just copied from the previous
                    // string.
                    if (code < nextCode)
                    {
                        this.state.Table[nextCode].SaveToolbar = this.state.Table[code].JoinProcess;
                    }
                    else if (code == nextCode)
                    {
                        this.state.Table[nextCode].SaveToolbar = this.state.Table[nextCode].JoinProcess;
                    }

                    // Width grows once nextCode exceeds 2^codeSize - EarlyChange - 1. At 9 bits
                    // this happens at nextCode 511 with EarlyChange 1, or at 512 with EarlyChange
                    // 0. Width is capped at 12 bits.
                    nextCode++;

                    //has the next code exceeded the current code size?
                    //the early change value shifts the point at which the code size grows
                    if (nextCode > ((1 << codeSize) - this.state.EarlyChange - 1))
                    {
                        codeSize++;

                        //make sure the code size is no bigger than the maximum (12 bits)
                        if (codeSize > 12)
                        {
                            codeSize = 12;
                        }
                    }

                    previousCode = code;
                }

                if (code > 255)
                {
                    // For a table entry, DisposeSymbol gives the string length; a length outside
                    // the Sequence buffer stops decoding.
                    sequenceLength = this.state.Table[code].DisposeSymbol;
                    if (sequenceLength <= 0 || sequenceLength > this.state.Sequence.Length)
                    {
                        break;
                    }
                    this.state.SequencePosition = 0;
                    this.state.SequenceLength = sequenceLength;
                    int position = this.state.SequenceLength;
                    // Fills the buffer back to front by following prefix links. For example, a
                    // length-2 entry linked to 65 writes its own byte at index 1, then byte 65 at
                    // index 0, then reaches link -1 and stops.
                    do
                    {
                        this.state.Sequence[--position] = this.state.Table[code].SaveToolbar;
                        code = this.state.Table[code].UpdateActivator;
                    } while (code >= 0 && position > 0);
                }
                else
                {
                    this.state.Sequence[0] = (byte)code;
                    this.state.SequencePosition = 0;
                    this.state.SequenceLength = 1;
                }

                while (this.state.SequencePosition < this.state.SequenceLength)
                {
                    output.WriteByte(this.state.Sequence[this.state.SequencePosition++]);
                }
            }
        }

        internal void Encode(PdfStream input, Stream output)
        {
            int read = 0;
            // Input is read in chunks of up to 1 MiB, each passed to the encoder in order.
            byte[] encodedData = new byte[1048576];

            LzwEncoder writer = new LzwEncoder(new LzwCodeWriter(output), "");

            bool enqueued = writer.Start();
            bool loaded = writer.IsReady();

            while ((read = input.Read(encodedData, 0, encodedData.Length)) > 0)
            {
                writer.Encode(encodedData, 0, read);
            }

            // Runs once, after the last chunk has been passed in.
            writer.Finish();
        }
    }
}
