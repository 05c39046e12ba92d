// Stand-in for Vintasoft.Twain (TWAIN scanner library) as the scan module's ScanWorker (038) calls it. A device
// library: there is no scanner and no TWAIN data source manager on this machine, so the device manager finds no
// TWAIN, cannot be opened and has no devices; the registration with a placeholder key is refused.
using System;
using System.IO;
using Vintasoft.Twain.ImageEncoders;

namespace Vintasoft.Twain
{
    public class TwainException : Exception
    {
        public TwainException(string message) : base(message)
        {
        }
    }

    public class TwainGlobalSettings
    {
        public static bool IsRegistered { get; private set; }

        /// <summary>No key is known to this stand-in, so the registration is refused and the library stays unregistered.</summary>
        public void Register(string userName, string userEmail, string registrationCode)
        {
            IsRegistered = false;
            System.Diagnostics.Trace.TraceWarning("Vintasoft.Twain: registration for {0} refused.", userName);
        }
    }

    public static class TwainEnvironment
    {
        public static string DebugLogFile { get; private set; }

        /// <summary>Starts the TWAIN log in the given file.</summary>
        public static void EnableDebugging(string logFilename)
        {
            DebugLogFile = logFilename;
            File.AppendAllText(logFilename, string.Format("{0:u} TWAIN debugging enabled; no TWAIN data source manager present{1}", DateTime.Now, Environment.NewLine));
        }
    }

    public enum DeviceState
    {
        Closed,
        Opened
    }

    public enum AcquireModalState
    {
        None,
        ImageAcquired,
        Cancelled
    }

    public enum TransferMode
    {
        Memory
    }

    public enum UnitOfMeasure
    {
        Inches
    }

    public enum BorderColor
    {
        Black
    }

    public class DeviceManager : IDisposable
    {
        private readonly IntPtr _ownerWindowHandle;

        public DeviceManager(IntPtr ownerWindowHandle)
        {
            _ownerWindowHandle = ownerWindowHandle;
        }

        public bool IsTwain2Compatible { get; set; }

        /// <summary>No TWAIN data source manager (TWAINDSM / twain_32) is installed here.</summary>
        public bool IsTwainAvailable => false;

        private bool IsOpened { get; set; }

        public void Open()
        {
            throw new TwainException("TWAIN device manager is not available.");
        }

        public Device DefaultDevice
        {
            get
            {
                EnsureOpened();
                return null;
            }
        }

        public void ShowDefaultDeviceSelectionDialog()
        {
            EnsureOpened();
        }

        public void Close()
        {
            IsOpened = false;
        }

        public void Dispose()
        {
            Close();
        }

        private void EnsureOpened()
        {
            if (!IsOpened)
                throw new TwainException("Device manager is not open.");
        }
    }

    /// <summary>A TWAIN device; none can be reached through the device manager here.</summary>
    public class Device
    {
        public bool ShowUI { get; set; }
        public bool ShowIndicators { get; set; }
        public TransferMode TransferMode { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public int XferCount { get; set; }
        public DeviceState State { get; private set; }
        public AcquiredImage AcquiredImage { get; private set; }

        public void Open()
        {
            throw new TwainException("Device cannot be opened: no TWAIN data source.");
        }

        public void Close()
        {
            State = DeviceState.Closed;
        }

        public AcquireModalState AcquireModal()
        {
            return AcquireModalState.None;
        }
    }

    public class AcquiredImage : IDisposable
    {
        public bool IsBlank(float maxNoiseLevelInPercents, out float noiseLevelInPercents)
        {
            throw new TwainException("No image acquired.");
        }

        public void Despeckle(int maxSpeckleSize, int level1, int level2, int radius)
        {
            throw new TwainException("No image acquired.");
        }

        public void Deskew(BorderColor borderColor, int scanIntervalX, int scanIntervalY)
        {
            throw new TwainException("No image acquired.");
        }

        public void SaveToStream(Stream stream, TwainImageEncoderSettings encoderSettings)
        {
            throw new TwainException("No image acquired.");
        }

        public void Dispose()
        {
        }
    }
}

namespace Vintasoft.Twain.ImageEncoders
{
    public abstract class TwainImageEncoderSettings
    {
    }

    public class TwainPngEncoderSettings : TwainImageEncoderSettings
    {
    }
}
