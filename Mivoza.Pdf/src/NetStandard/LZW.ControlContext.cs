using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    class ControlContext
    {
        PluginScope state;

        BitStreamReader bitReader;

        int initialCodeSize = 9;

        int codeSize;
        int code;
        int previousCode;
        int nextCode;
        int sequenceLength;

        internal ControlContext(PdfCosDictionary decodeParms) : this(decodeParms, false)
        {
        }

        internal ControlContext(PdfCosDictionary decodeParms, bool alternateReader)
        {
            InsertGroup(decodeParms, alternateReader);
        }

        internal int NavigateMemory 
        { 
            get 
            { 
                return initialCodeSize; 
            } 
            set
            {
                initialCodeSize = value;
                // The working code size only picks this up at the next DetachDatabase call.
                this.state.HideOptions = initialCodeSize;
            }
        }

        internal void InsertGroup(PdfCosDictionary decodeParms, bool alternateReader)
        {
            if (this.state == null)
            {
                this.state = new PluginScope();
            }

            this.state.AllocateCommand = false;

            // EarlyChange defaults to 1 when there are no parameters or the key is absent.
            this.state.DetachDatabase = decodeParms == null ? 1 : decodeParms.GetKeyValueAsInt("/EarlyChange", 1);
            
            for ( int d = 0 ; d < 256 ; d ++)
            {
                this.state.FreePlugin[d].SaveToolbar = (byte)d;
                this.state.FreePlugin[d].JoinProcess = (byte)d;
                this.state.FreePlugin[d].DisposeSymbol = 1;
                this.state.FreePlugin[d].UpdateActivator = -1;
            }

            for ( int d = 256 ; d < this.state.FreePlugin.Length ; d ++)
            {
                this.state.FreePlugin[d].SaveToolbar = 0;
                this.state.FreePlugin[d].JoinProcess = 0;
                this.state.FreePlugin[d].DisposeSymbol = 0;
                this.state.FreePlugin[d].UpdateActivator = -1;
            }

            this.state.HideOptions = initialCodeSize;
            this.state.RemoveConfig = -1;
            // Codes 256 and 257 are the reset and end markers, so new entries start at 258.
            this.state.SortTextFile = 258;
            this.state.ResolveMemory = -1;

            if (alternateReader)
            {
                this.bitReader = new XmlFileAttribute();
            }
            else
            {
                this.bitReader = new BitStreamReader();
            }
        }

        internal void AllocateCommand()
        {
            state.AllocateCommand = false;
        }

        internal void DetachDatabase()
        {
            codeSize = state.HideOptions;
            code = state.RemoveConfig;
            previousCode = state.ResolveMemory;
            nextCode = state.SortTextFile;
            sequenceLength = 0;
        }

        internal PdfBlockStream HideOptions(Stream input)
        {
            // The working fields must be loaded from the state first; otherwise codeSize is still
            // 0.
            DetachDatabase();

            PdfBlockStream encoded = new PdfBlockStream();
            HideOptions(input, encoded);
            // Rewound so the caller reads the decoded bytes from the start.
            encoded.Position = 0;

            return encoded;
        }

        // the main decode method
        internal void HideOptions(Stream input, PdfStream output)
        {
            this.bitReader.ConnectRegistry(input);

            while (true)
            {
                // Once finished, later calls read nothing until the flag is cleared or the context
                // is reset.
                if (this.state.AllocateCommand)
                {
                    break;
                }

                code = this.bitReader.ReadBits(codeSize);

                if (code == -1)
                {
                    break;
                }

                // Input fully consumed and the reader holds no buffered bits, so decoding is
                // marked finished.
                if (input.Length == input.Position)
                {
                    //EOF
                    if (this.bitReader.NoMoreData)
                    {
                        this.state.AllocateCommand = true;
                    }
                }

                if (code == 257)
                {
                    this.state.AllocateCommand = true;
                    return;
                }
                else if (code == 256)
                {
                    // Table entries are not wiped; they are overwritten as nextCode advances again
                    // from 258.
                    codeSize = initialCodeSize;
                    nextCode = 258;
                    previousCode = -1;
                    continue;
                }

                if (previousCode == -1)
                {
                    // The first code after a reset must already be in the table, because no
                    // previous sequence exists to extend.
                    if (code >= nextCode || code >= this.state.FreePlugin.Length)
                    {
                        break;
                    }

                    previousCode = code;
                }
                else
                {
                    if (nextCode >= this.state.FreePlugin.Length)
                    {
                        break;
                    }

                    // A code more than one past the last entry cannot be resolved.
                    if (code > nextCode)
                    {
                        break;
                    }

                    //create new
                    this.state.FreePlugin[nextCode].UpdateActivator = previousCode;

                    // A new entry is the previous sequence plus one byte, so it keeps that
                    // sequence's first byte and is one byte longer.
                    this.state.FreePlugin[nextCode].JoinProcess = this.state.FreePlugin[previousCode].JoinProcess;
                    this.state.FreePlugin[nextCode].DisposeSymbol = (ushort)(this.state.FreePlugin[previousCode].DisposeSymbol + 1);

                    if (code < nextCode)
                    {
                        // The appended byte is the first byte of the sequence the current code
                        // stands for.
                        this.state.FreePlugin[nextCode].SaveToolbar = this.state.FreePlugin[code].JoinProcess;
                    }
                    else if (code == nextCode)
                    {
                        // The code names the entry being built, so its last byte is its own first
                        // byte, which was copied from the previous sequence just above.
                        this.state.FreePlugin[nextCode].SaveToolbar = this.state.FreePlugin[nextCode].JoinProcess;
                    }

                    nextCode++;

                    //has the next code exceeded the current code size?
                    //the early change value shifts the point at which the code size grows
                    if (nextCode > ((1 << codeSize) - this.state.DetachDatabase - 1))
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
                    sequenceLength = this.state.FreePlugin[code].DisposeSymbol;
                    // A length that is zero or larger than the output buffer means a corrupt
                    // table, so decoding stops.
                    if (sequenceLength <= 0 || sequenceLength > this.state.PublishDevice.Length)
                    {
                        break;
                    }
                    this.state.Uncheck = 0;
                    this.state.ListDevice = sequenceLength;
                    int position = this.state.ListDevice;
                    // Sequences are stored as prefix chains, so bytes are filled in from the end
                    // by following each entry's prefix link.
                    do
                    {
                        this.state.PublishDevice[--position] = this.state.FreePlugin[code].SaveToolbar;
                        code = this.state.FreePlugin[code].UpdateActivator;
                    } while (code >= 0 && position > 0);
                }
                else
                {
                    this.state.PublishDevice[0] = (byte)code;
                    this.state.Uncheck = 0;
                    this.state.ListDevice = 1;
                }

                while (this.state.Uncheck < this.state.ListDevice)
                {
                    output.WriteByte(this.state.PublishDevice[this.state.Uncheck++]);
                }
            }
        }

        internal void RemoveConfig(PdfStream input, Stream output)
        {
            int read = 0;
            // The input is compressed in 1 MiB blocks.
            byte[] encodedData = new byte[1048576];

            ToolbarResolver writer = new ToolbarResolver(new SolutionSite(output), "");

            bool enqueued = writer.RegisterPane();
            bool loaded = writer.SearchForm();

            while ((read = input.Read(encodedData, 0, encodedData.Length)) > 0)
            {
                writer.SearchDeployment(encodedData, 0, read);
            }

            writer.FreeDevice();
        }
    }
}
