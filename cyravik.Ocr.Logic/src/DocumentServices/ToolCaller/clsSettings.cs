/*
 * Parses command-line arguments into read-only settings for a document-services run: the task, the
 * source and preview-output paths, the OCR language, and two switches. Arguments with a prefix, a
 * name, a colon and a value set named settings. Arguments without such a colon are matched as
 * whole switches. Unrecognised entries are ignored, and a later duplicate overwrites an earlier
 * one.
 */
namespace cyravik.DocumentServices.ToolCaller
{
    internal class clsSettings
    {
        public enum DocServicesTask
        {
            NoTask = 0,
            Ocr = 1
        }

        /// <summary>
        /// The first character of each argument is dropped as a prefix before the name. So
        /// "/task:ocr" has its colon at index 5 and yields the name "task" and the value "ocr";
        /// names and task values compare case-insensitively.
        /// </summary>
        public clsSettings(string[] args)
        {
            foreach (var arg in args)
            {
                int firstColonPos = arg.IndexOf(":");
                // A colon at index 0 or 1 leaves no name after the prefix, so such arguments fall
                // through to the switch matching below.
                if (firstColonPos > 1 && arg.Length > firstColonPos)
                {
                    var parameterName = arg.Substring(1, firstColonPos - 1);
                    var parameterValue = arg.Substring(firstColonPos + 1);

                    switch (parameterName.ToUpper())
                    {
                        case "T":
                        case "TASK":

                            // Any task value other than OCR leaves CurrentTask at its default,
                            // NoTask.
                            switch (parameterValue.ToUpper())
                            {
                                case "OCR":

                                    CurrentTask = DocServicesTask.Ocr;
                                    break;
                            }

                            break;

                        case "SOURCEFILE":

                            this.SourceFile = parameterValue;
                            break;

                        case "OUTPUTPREVIEWFILE":

                            this.OutputPreviewFile = parameterValue;
                            break;

                        case "LANGUAGE":

                            this.Language = parameterValue;
                            break;
                    }
                }
                else
                {
                    // Switches are compared including their leading slash, so "-debug" is not
                    // recognised.
                    switch (arg.ToUpper())
                    {
                        case "/DEBUG":

                            this.DebugMode = true;
                            break;

                        case "/SKIPPAGEROTATION":

                            this.SkipPageRotation = true;
                            break;
                    }
                }
            }
        }

        public DocServicesTask CurrentTask { get; private set; }

        public string SourceFile { get; private set; }

        public string OutputPreviewFile { get; private set; }

        public bool DebugMode { get; private set; }

        public string Language { get; private set; }

        public bool SkipPageRotation { get; private set; }
    }
}
