/*
 * Command-line entry point that checks its arguments, runs an OCR process on one source file
 * through the actor system manager, and moves the resulting preview file to the requested output
 * path. Each failed check prints a message and returns its own exit code before any processing
 * starts. Logging is set up only when a .log4net file sits next to the executable. The finally
 * block terminates the actor system after every return or exception inside the try.
 */
using System;

namespace cyravik.DocumentServices.ToolCaller
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {

            // With no arguments at all, the program stops before any settings are parsed.
            if (args == null || args.Length == 0)
            {
                Console.WriteLine("This program cannot be called directly.");
                return (int)ExitCode.MissingArgument;
            }

            clsSettings S = new clsSettings(args);

            // Debug mode attaches a debugger and waits for RETURN, so a developer can step in
            // before any work begins.
            if (S.DebugMode)
            {
                System.Diagnostics.Debugger.Launch();
                Console.WriteLine("Press RETURN to continue...");
                Console.ReadLine();
            }

            // The config path is the assembly's own path plus ".log4net", so ToolCaller.exe
            // becomes ToolCaller.exe.log4net.
            string LogConfigFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".log4net";

            System.IO.FileInfo LogConfigFileInfo = new System.IO.FileInfo(LogConfigFile);

            // Make sure the program doesn't crash if the log4net config file isn't found (or isn't specified)
            if (LogConfigFileInfo.Exists)
                log4net.Config.XmlConfigurator.ConfigureAndWatch(LogConfigFileInfo);

            // Validate the command line arguments

            if (S.CurrentTask == clsSettings.DocServicesTask.NoTask)
            {
                Console.WriteLine("Task not specified!");
                return (int)ExitCode.MissingArgument;
            }

            if (string.IsNullOrEmpty(S.SourceFile))
            {
                Console.WriteLine("Source file not specified!");
                return (int)ExitCode.MissingSourceFile;
            }

            if (!System.IO.File.Exists(S.SourceFile))
            {
                Console.WriteLine("Source file not found!");
                return (int)ExitCode.SourceFileNotFound;
            }

            System.IO.FileInfo thisFileInfo = new System.IO.FileInfo(S.SourceFile);
            // The extension is lowercased and stripped of its dot, so "Scan.TIFF" gives "tiff".
            string thisFileExtension = thisFileInfo.Extension.ToLower().Trim('.');

            // Only pdf, tif, tiff, jpg and jpeg pass this check; any other extension returns
            // InvalidSourceFile.
            if (thisFileExtension != "pdf" && thisFileExtension != "tif"
                && thisFileExtension != "tiff" && thisFileExtension != "jpg" && thisFileExtension!="jpeg")
            {
                Console.WriteLine("This program only operates on TIF or PDF files");

                return (int)ExitCode.InvalidSourceFile;
            }

            if (string.IsNullOrEmpty(S.OutputPreviewFile))
            {
                Console.WriteLine("Output preview file not specified!");
                return (int)ExitCode.MissingOutputFile;
            }

            try
            {
                var ocrActorSystemManager = new Ocr.Logic.OcrActorSystemManager();
                var startMessage = new Ocr.Logic.StartProcessMessage() { OriginalFilename = S.SourceFile, Language = S.Language, SkipPageRotation = S.SkipPageRotation };
                var finalMessage = ocrActorSystemManager.RunProcess(startMessage);

                if (finalMessage != null)
                {
                    // An existing output file is deleted first because File.Move throws when the
                    // destination already exists.
                    if (System.IO.File.Exists(S.OutputPreviewFile))
                        System.IO.File.Delete(S.OutputPreviewFile);

                    // A non-null final message does not guarantee a preview, so the file must
                    // exist on disk before it is moved.
                    if (System.IO.File.Exists(finalMessage.DocData.PreviewFilename))
                    {
                        System.IO.File.Move(finalMessage.DocData.PreviewFilename, S.OutputPreviewFile);
                        return (int)ExitCode.Success;
                    }
                    else
                    {
                        return (int)ExitCode.NoPreviewFileMade;
                    }
                }
                else
                {
                    return (int)ExitCode.GeneralError;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("General error occured: {0}", ex.Message);
                return (int)ExitCode.GeneralError;
            }
            finally
            {
                // The actor system ends before the program does: left to the end of the process,
                // its shutdown starts a timer thread that Mono refuses there and aborts.
                Ocr.Logic.OcrActorSystemManager._actorSystem?.Terminate().Wait();
            }
        }
    }
}
