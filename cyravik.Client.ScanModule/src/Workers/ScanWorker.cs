/*
 * Drives a TWAIN scanner through the Vintasoft library, using Caliburn.Micro coroutine results and
 * a page-acquiring loop. ShowDeviceSelectionDialog and StartScanning return ScanWorker instances
 * whose Execute either shows the source picker or opens the device manager and the default device;
 * the device, manager, counters and flags are static, so there is one scanning session per
 * process. After StartScanning completes without error, the caller calls AcquireNextPage
 * repeatedly while CanAcquireNextPage is true; each call takes one page, skips blank ones, saves
 * the rest as PNG with a JPEG thumbnail and adds them to the main view model's thumbnail list. A
 * cancel or any other ending state closes the device and the manager.
 */
using Caliburn.Micro;
using Action = System.Action;
using cyravik.Client.ScanModule.Helpers;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.ViewModels;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Vintasoft.Twain;
using Vintasoft.Twain.ImageEncoders;

namespace cyravik.Client.ScanModule.Workers
{
    public class ScanWorker : IResult
    {
        #region Private members
        //-------------------------------------------------------------------------
        // Class method
        //-------------------------------------------------------------------------
        // device manager
        private static DeviceManager _deviceManager = null;
        // vintasoft device
        private static Vintasoft.Twain.Device _device = null;
        // indicates whether scanning is in progress
        private static bool _canAcquireNextPage = false;
        // indicates whether scanning was cancelled by user
        private static bool _scanWasCanceled = false;
        // empty page counter
        private static int _emptyPageCounter = 0;
        // scanned page counter
        private static int _scannedPageCounter = 0;
        // main view model
        private static MainWindowViewModel _mainViewModel = null;
        //-------------------------------------------------------------------------
        // Class member
        //-------------------------------------------------------------------------
        // scan worker command
        private ScanWorkerCommand _cmd = ScanWorkerCommand.None;
        #endregion

        #region Event Handling
        //-------------------------------------------------------------------------
        // IResult implementation
        //-------------------------------------------------------------------------
        public event EventHandler<ResultCompletionEventArgs> Completed;
        #endregion

        #region Static Initializer
        //-------------------------------------------------------------------------
        // Static Class initializer
        //-------------------------------------------------------------------------
        static ScanWorker()
        {
            string registrationName = "Jordan Sample";
            string registrationEmail = "jordan.sample@mail.example";
            string registrationKey260 = "YOUR-TWAIN-REGISTRATION-KEY";

            // Unlock extended provider
            TwainGlobalSettings vsTwainSettings = new TwainGlobalSettings();
            // Registration runs once per process, in the static constructor, before any device
            // manager is created.
            vsTwainSettings.Register(registrationName, registrationEmail, registrationKey260);


            string twainLogging = SettingsHelper.CurrentSettings.TWAINLogFile;
            // An empty log path leaves TWAIN debugging off; otherwise the log file's folder is
            // created first.
            if (!string.IsNullOrEmpty(twainLogging))
            {
                FileInfo nfo = new FileInfo(twainLogging);
                DirectoryInfo dir = nfo.Directory;
                if (!dir.Exists)
                    dir.Create();

                TwainEnvironment.EnableDebugging(twainLogging);
            }
        }
        #endregion

        #region Static Properties
        //-------------------------------------------------------------------------
        // Static Properties
        //-------------------------------------------------------------------------
        public static bool CanAcquireNextPage
        {
            // True from a successful StartScanning until acquisition reports a cancel or any other
            // state that is not an acquired image.
            get { return _canAcquireNextPage; }
        }

        public static int ScannedPageCounter
        {
            get { return _scannedPageCounter; }
        }

        public static int EmptyPageCounter
        {
            get { return _emptyPageCounter; }
        }

        public static bool ScanWasCanceled
        {
            // Set only when the device reports Cancelled, and reset by each StartScanning.
            get { return _scanWasCanceled; }
        }
        #endregion
        
        #region Construction/Destruction
        //-------------------------------------------------------------------------
        // Construction / Destruction
        //-------------------------------------------------------------------------
        private ScanWorker(ScanWorkerCommand cmd)
        {
            _cmd = cmd;
        }
        #endregion

        #region Twain Static Methods
        //-------------------------------------------------------------------------
        // Twain Connect, Disconnect and Scan Static Methods
        //-------------------------------------------------------------------------
        /// <summary>
        /// Opens the twain device manager.
        /// </summary>
        /// <param name="ownerWindowHandle">The owner window handle.</param>
        private static void OpenTwainDeviceManager(IntPtr ownerWindowHandle)
        {
            // The manager is created even if TWAIN turns out to be unavailable; in that case it is
            // left unopened.
            _deviceManager = new DeviceManager(ownerWindowHandle);

            bool twainIsAvailable = false;
            // TWAIN 2 compatible mode is tried first; if that is unavailable, the check is
            // repeated in 1.x mode, and the manager is opened only if one of the two succeeds.
            _deviceManager.IsTwain2Compatible = true;
            if (_deviceManager.IsTwainAvailable)
            {
                twainIsAvailable = true;
            }
            else
            {
                _deviceManager.IsTwain2Compatible = false;
                if (_deviceManager.IsTwainAvailable)
                {
                    twainIsAvailable = true;
                }
            }

            if (twainIsAvailable)
            {
                _deviceManager.Open();
            }
        }

        /// <summary>
        /// Closes the twain device manager.
        /// </summary>
        private static void CloseTwainDeviceManager()
        {
            // The null check lets this run on any path, including after an earlier close, because
            // the field is cleared afterwards.
            if (_deviceManager != null)
            {
                _deviceManager.Close();
                _deviceManager.Dispose();
                _deviceManager = null;
            }
        }

        /// <summary>
        /// Opens the twain device.
        /// </summary>
        public static void OpenTwainDevice()
        {  
            // Uses the default source, the one ShowDeviceSelectionDialog lets the user choose; the
            // manager must already be open.
            _device = _deviceManager.DefaultDevice;
            _device.ShowUI = true;
            _device.ShowIndicators = true;
            _device.TransferMode = TransferMode.Memory;
            _device.Open();
            
            // Each capability is set in its own try with an empty catch, so a device that rejects
            // one still opens and the other is still attempted.
            try
            {
                // Additionally, you can adjust UnitOfMeasure value in order to ensure the correct scaling of a scanned image.
                _device.UnitOfMeasure = Vintasoft.Twain.UnitOfMeasure.Inches;
            }
            catch
            {

            }
            try
            {
                // In TWAIN, a transfer count of -1 means the device may deliver any number of
                // images in one session.
                _device.XferCount = -1;
            }
            catch
            {
            }            
        }

        /// <summary>
        /// Closes the twain device.
        /// </summary>
        public static void CloseTwainDevice()
        {
            // Only a device in the Closed or Opened state is closed here; any other state leaves
            // it as it is.
            if (_device.State == DeviceState.Closed || _device.State == DeviceState.Opened)
            {
                _device.Close();
            }
        }
        #endregion

        #region IResult implementation
        //-------------------------------------------------------------------------
        // IResult implementation
        //-------------------------------------------------------------------------
        public void Execute(CoroutineExecutionContext context)
        {
            // context.View must be a Window, because a null from the as cast makes
            // WindowInteropHelper throw before any TWAIN call.
            IntPtr hwnd = new WindowInteropHelper(context.View as Window).Handle;

            // Kept in a static field so that AcquireNextPage, which gets no context, can add pages
            // to this view model's ThumbnailList.
            _mainViewModel = context.Target as MainWindowViewModel;

            switch (_cmd)
            {
                case ScanWorkerCommand.ShowDeviceSelectionDialog:
                    {
                        try
                        {
                            OpenTwainDeviceManager(hwnd);

                            if (_deviceManager != null)
                            {
                                _deviceManager.ShowDefaultDeviceSelectionDialog();                                
                            }
                        }
                        finally
                        {
                            // Runs even when opening or the dialog throws, so the manager is
                            // released and the coroutine resumes; the exception still propagates.
                            CloseTwainDeviceManager();
                            Completed(this, new ResultCompletionEventArgs());
                        }
                        break;
                    }
                case ScanWorkerCommand.StartScanning:
                    {
                        // The counters and the cancel flag are reset at the start of every
                        // session, before the device opens.
                        _scannedPageCounter = 0;
                        _emptyPageCounter = 0;
                        _scanWasCanceled = false;

                        try
                        {
                            OpenTwainDeviceManager(hwnd);
                            OpenTwainDevice();
                            _canAcquireNextPage = true;
                            // Completing without Error lets the coroutine go on to the acquisition
                            // loop.
                            Completed(this, new ResultCompletionEventArgs());
                        }
                        catch(Exception ex)
                        {
                            // On failure, whatever was opened is closed and the error is passed
                            // back with WasCancelled set, so the coroutine stops.
                            if (_device != null)
                                CloseTwainDevice();
                            CloseTwainDeviceManager();
                            Completed(this, new ResultCompletionEventArgs() { Error = ex, WasCancelled = true });
                        }
                        break;
                    }
            }
        }
        #endregion
        
        #region Public Static Methods
        /// <summary>
        /// Shows the device selection dialog.
        /// </summary>
        public static IResult ShowDeviceSelectionDialog()
        {
            return new ScanWorker(ScanWorkerCommand.ShowDeviceSelectionDialog);
        }

        public static IResult StartScanning()
        {
            
            return new ScanWorker(ScanWorkerCommand.StartScanning);
        }

        public static void AcquireNextPage(BackgroundWorker bw)
        {
            // AcquireModal blocks until the device delivers one image or ends the session, and the
            // returned state picks the branch.
            AcquireModalState acquireCompletionState = _device.AcquireModal();

            switch (acquireCompletionState)
            {
                case Vintasoft.Twain.AcquireModalState.ImageAcquired:
                    {
                        float emptyPixels = new float();
                        // Pages that IsBlank flags are only counted: no file, record or progress
                        // report is made for them.
                        if (_device.AcquiredImage.IsBlank(.01f, out emptyPixels))
                        {
                            _emptyPageCounter++;
                        }
                        else
                        {
                            string tempFile = clsHelper.GetUniqueFileName(clsHelper.GetScanTempPath(), ".png");
                            // Replaces the four-character ".png" with "_t.jpg", so ".../abc.png"
                            // becomes ".../abc_t.jpg".
                            string thumbFile = tempFile.Substring(0, tempFile.Length - 4) + "_t.jpg";
                            // PageNumber stays -1 until the page joins the list on the UI thread.
                            SinglePage scannedPage = new SinglePage()
                            {
                                PageNumber = -1,
                                PageType = PageTypes.Png,
                                SourceFile = tempFile,
                                LargeImageFile = tempFile,
                                ThumbnailFile = thumbFile,
                            };

                            // The cleanup runs before saving, so both the PNG and the thumbnail
                            // made from it show the corrected page.
                            _device.AcquiredImage.Despeckle(8, 25, 30, 400);
                            _device.AcquiredImage.Deskew(Vintasoft.Twain.BorderColor.Black, 5, 5);

                            // save acquired image to temporary file
                            using (FileStream fs = new FileStream(scannedPage.SourceFile, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                _device.AcquiredImage.SaveToStream(fs, new TwainPngEncoderSettings());
                                fs.Close();
                            }
                            // The acquired image is released once it is written; every later step
                            // works from the PNG file.
                            _device.AcquiredImage.Dispose();

                            // The thumbnail fits within 200 by 200 at JPEG quality 90.
                            ResizeJob job = new ResizeJob()
                            {
                                Format = OutputFormat.Jpg,
                                Height = 200,
                                Width = 200,
                                JpegQuality = 90,
                                Mode = FitMode.Max,
                                ScalingRules = ScaleMode.Canvas,
                            };

                            job.Build(scannedPage.SourceFile, scannedPage.ThumbnailFile,
                                JobOptions.CreateParentDirectory);

                            // Invoke waits for the UI thread, so PageNumber is the page's 1-based
                            // position right after the add, and the page is listed before progress
                            // is reported.
                            Application.Current.Dispatcher.Invoke(
                                DispatcherPriority.Normal, new Action(
                                        () => {
                                            _mainViewModel.ThumbnailList.Add(scannedPage);
                                            scannedPage.PageNumber = _mainViewModel.ThumbnailList.Count;
                                        } ));


                            _scannedPageCounter++;

                            if (bw != null)
                            {
                                // Progress carries the running count of non-blank pages; no total
                                // is known while scanning.
                                bw.ReportProgress(0, new BatchPageEventArgs() { PageCounter = _scannedPageCounter });
                            }
                        }

                        break;
                    }
                case Vintasoft.Twain.AcquireModalState.Cancelled:
                    {
                        // A user cancel ends the loop and releases both the device and the
                        // manager.
                        _scanWasCanceled = true;
                        _canAcquireNextPage = false;
                        CloseTwainDevice();
                        CloseTwainDeviceManager();
                        break;
                    }
                default:
                    // Any state other than an acquired image or a cancel ends the loop the same
                    // way, without setting ScanWasCanceled.
                    _canAcquireNextPage = false;
                    CloseTwainDevice();
                    CloseTwainDeviceManager();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Chooses what Execute does; each factory method sets one value, and None matches neither
        /// case.
        /// </summary>
        private enum ScanWorkerCommand
        {
            None = 0,
            ShowDeviceSelectionDialog = 1,
            StartScanning = 2,
        }


    }
}
