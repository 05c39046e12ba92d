/*
 * Builds the process settings from command-line arguments and two app settings. The defaults are
 * Service mode, an empty product configuration and the parent of the assembly's folder as base
 * folder. Each argument may then override these. The folder and skip-validation values are applied
 * last, so a command-line value wins over the config file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using cyravik.AdminContract.Dto;

namespace cyravik.Admin
{
    public class clsSettings
    {
        public enum StartMode
        {
            Service = 0,
            InteractiveService = 1,
            InitialSetup = 2,
            SingleProductCheck = 3
        }

        public StartMode CurrentStartMode{ get; set; }

        public dtoProductConfiguration CurrentBaseSettings{ get; set; }

        public DirectoryInfo BaseFolder{ get; set; }

        public bool SetupSkipValidation{ get; set; }

        public bool UsingDebugFolder{ get; set; }

        public clsSettings(string[] args)
        {
            CurrentBaseSettings = new dtoProductConfiguration();
            CurrentStartMode= StartMode.Service;

            FileInfo fileInfo= new FileInfo(Assembly.GetExecutingAssembly().Location);
            // This is the parent of the folder that holds the executing assembly; for example, a
            // binary in app/bin gives app.
            BaseFolder =  fileInfo.Directory.Parent;

            string debugBaseFolder= ConfigurationManager.AppSettings["DebugBaseFolder"];
            string setupSkipValidation= ConfigurationManager.AppSettings["SetupSkipValidation"];

            foreach (string arg in args)
            {
                // Named arguments have a one-character prefix, a name, then ':' or '='. Example:
                // /httpport:8080 finds ':' at index 9, giving the name httpport and the value
                // 8080. A separator at index 0 or 1 sends the argument to the flag branch below.
                int testIdx= arg.IndexOfAny(new char[] {':', '='});
                if (testIdx> 1 && arg.Length> testIdx)
                {
                    string argName= arg.Substring(1, testIdx- 1);
                    string argVal= arg.Substring(testIdx+ 1);

                    switch (argName.ToUpper())
                    {
                        case "I":
                        case "INTERACTIVE":
                            // Convert.ToBoolean accepts only true or false, ignoring case. Any
                            // other value throws and aborts construction.
                            bool isInteractive= System.Convert.ToBoolean(argVal);
                            CurrentStartMode= isInteractive ? StartMode.InteractiveService : StartMode.Service;
                            break;
                        case "HTTPPORT":
                            // Any port argument switches to InitialSetup with alias admin, and a
                            // non-numeric value makes Convert.ToInt32 throw. Arguments are applied
                            // in order, so a later interactive argument overwrites the mode.
                            CurrentBaseSettings.HttpPort= System.Convert.ToInt32(argVal);
                            CurrentBaseSettings.HttpsAliasName= "admin";
                            CurrentStartMode = StartMode.InitialSetup;
                            break;
                        case "HTTPINFOPORT":
                            CurrentBaseSettings.HttpInfoPort= System.Convert.ToInt32(argVal);
                            CurrentBaseSettings.HttpsAliasName= "admin";
                            CurrentStartMode = StartMode.InitialSetup;
                            break;
                        case "HTTPSPORT":
                            CurrentBaseSettings.HttpsPort= System.Convert.ToInt32(argVal);
                            CurrentBaseSettings.HttpsAliasName= "admin";
                            CurrentStartMode = StartMode.InitialSetup;
                            break;
                        case "SETUPSKIPVALIDATION":
                            setupSkipValidation= argVal;
                            break;
                        case "DEBUGBASEFOLDER":
                        case "DEBUGFOLDER":
                        case "BASEFOLDER":
                            debugBaseFolder= argVal;
                            break;
                        default:
                            //ignore
                            break;
                    }
                }
                else
                {
                    // Only /i and /interactive are recognised as bare flags, ignoring case;
                    // anything else is ignored.
                    switch (arg.ToUpper())
                    {
                        case "/I":
                        case "/INTERACTIVE":
                            CurrentStartMode = StartMode.InteractiveService;
                            break;
                        default:
                            //ignore
                            break;
                    }
                }
            }

            // An empty value leaves the folder derived from the assembly location in place.
            if (!string.IsNullOrEmpty(debugBaseFolder))
            {
                UsingDebugFolder= true;
                BaseFolder= new DirectoryInfo(debugBaseFolder);
            }

            if (!string.IsNullOrEmpty(setupSkipValidation))
            {
                SetupSkipValidation = System.Convert.ToBoolean(setupSkipValidation);
            }
        }
    }
}
