// Stand-in for the Mentalis.org multimedia library's MediaFile and StatusInfo (no registry serves
// them). The real class sends MCI command strings to the Windows multimedia system, a device that is
// not here: this stand-in plays nothing aloud but keeps the player's state - status, pause, and a
// position in milliseconds that runs on a clock while "playing" and stops at the length. The length
// is read from a WAV file's header; other formats report 0.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Org.Mentalis.Multimedia
{
    public enum StatusInfo
    {
        Unknown,
        NotReady,
        Paused,
        Playing,
        Stopped,
        Open,
        Recording,
        Seeking
    }

    public abstract class MediaFile : IDisposable
    {
        private static int _aliasCounter;
        private readonly Stopwatch _clock = new Stopwatch();
        private int _startPosition;
        private StatusInfo _status = StatusInfo.Stopped;
        private bool _disposed;

        protected MediaFile(string file)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            this.File = file;
            this.Alias = "MediaFile" + Interlocked.Increment(ref _aliasCounter);
            this.TimeFormat = "milliseconds";
            this.Length = ReadWaveLength(file);
        }

        /// <summary>The file this instance plays.</summary>
        public string File { get; private set; }

        /// <summary>The MCI alias of this instance.</summary>
        public string Alias { get; private set; }

        /// <summary>The MCI time format of positions and lengths.</summary>
        protected string TimeFormat { get; set; }

        /// <summary>The MCI command that opens the file (built by the subclass).</summary>
        protected abstract string GetOpenString();

        /// <summary>Length in milliseconds.</summary>
        public int Length { get; private set; }

        public StatusInfo Status
        {
            get
            {
                if (_disposed) return StatusInfo.Unknown;
                if (_status == StatusInfo.Playing && this.Position >= this.Length)
                {
                    _clock.Reset();
                    _startPosition = this.Length;
                    _status = StatusInfo.Stopped;
                }
                return _status;
            }
        }

        /// <summary>Current position in milliseconds.</summary>
        public int Position
        {
            get
            {
                long position = _startPosition + _clock.ElapsedMilliseconds;
                return (int)Math.Min(position, this.Length);
            }
            set
            {
                _startPosition = Math.Max(0, Math.Min(value, this.Length));
                _clock.Reset();
                if (_status == StatusInfo.Playing) _clock.Start();
            }
        }

        public bool Paused
        {
            get { return _status == StatusInfo.Paused; }
            set
            {
                if (value && _status == StatusInfo.Playing)
                {
                    _clock.Stop();
                    _status = StatusInfo.Paused;
                }
                else if (!value && _status == StatusInfo.Paused)
                {
                    _clock.Start();
                    _status = StatusInfo.Playing;
                }
            }
        }

        public void Play()
        {
            if (_disposed) throw new ObjectDisposedException(GetType().Name);
            if (this.Position >= this.Length) this.Position = 0;
            _status = StatusInfo.Playing;
            _clock.Start();
        }

        public void Stop()
        {
            _clock.Stop();
            _status = StatusInfo.Stopped;
        }

        public void Dispose()
        {
            Stop();
            _disposed = true;
        }

        /// <summary>Length of a RIFF/WAVE file in milliseconds from its fmt and data chunks; 0 otherwise.</summary>
        private static int ReadWaveLength(string file)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(System.IO.File.OpenRead(file)))
                {
                    if (new string(r.ReadChars(4)) != "RIFF") return 0;
                    r.ReadInt32();
                    if (new string(r.ReadChars(4)) != "WAVE") return 0;
                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string id = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        if (id == "fmt ")
                        {
                            r.ReadInt16(); r.ReadInt16(); r.ReadInt32();
                            byteRate = r.ReadInt32();
                            r.BaseStream.Seek(size - 12, SeekOrigin.Current);
                        }
                        else if (id == "data")
                        {
                            return byteRate > 0 ? (int)(size * 1000L / byteRate) : 0;
                        }
                        else
                        {
                            r.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}
