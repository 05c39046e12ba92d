/*
 * Turns a property dictionary into a bookmark job, writes it as a JSON file in the parent action's
 * temporary folder and starts the worker executable with that file's path. The parent supplies the
 * folder and the ConvertToPDF choice. The caller owns the JSON file and any image files it writes,
 * and removes them when Run ends, whether the worker succeeded or not. Returning normally is the
 * only success signal.
 */
using cyravik.Contract.Common;
using brarenia.DocumentWorker.Config;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace cyravik.Workflow.WordBookmarkReplacementAction
{
	/// <summary>
	/// Builds the JSON job file for the external brarenia.DocumentWorker tool, runs the tool, and
	/// turns a nonzero exit code into an exception.
	/// </summary>
	internal class DocumentWorkerCaller
	{
		private WordBookmarkReplacementAction _parent = null;
		private string _docFile = null;
		private string _newFile = null;
		private Dictionary<string, dvObjectProperty> _docProperties = null;
		private string _docWorkerExe = null;

		internal DocumentWorkerCaller(WordBookmarkReplacementAction parent, string docFile, string newFile, Dictionary<string, dvObjectProperty> docProperties)
		{
			_parent = parent;
			_docFile = docFile;
			_newFile = newFile;
			_docProperties = docProperties;
			FileInfo assemblyInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
			// Resolves the tool next to the plugin folder: for an assembly in X\Plugins the path
			// becomes X\Tools\brarenia.DocumentWorker\brarenia.DocumentWorker.exe.
			_docWorkerExe = Path.Combine(assemblyInfo.Directory.Parent.FullName, "Tools", "brarenia.DocumentWorker", "brarenia.DocumentWorker.exe");
		}

		internal void Run()
		{
			// Collects every file this run writes, so the finally block can remove them even when
			// the worker fails.
			List<string> temporaryFiles = new List<string>();
			try
			{
				brareniaOutPutFileType brareniaOutPutFileType = _parent.ConvertToPDF ? brareniaOutPutFileType.PDF : brareniaOutPutFileType.Default;
				// Bookmarks are replaced in header, body and footer; plain text replacement is
				// off, so TextValues stays null.
				brareniaDocumentWorkerValues brareniaDocumentWorkerValues = new brareniaDocumentWorkerValues()
				{
					InputFile = _docFile,
					OutputFileName = _newFile,
					FileType = brareniaOutPutFileType,
					ReplaceBookmarkBody = true,
					ReplaceBookmarkFooter = true,
					ReplaceBookmarkHeader = true,
					ReplaceTextBody = false,
					ReplaceTextFooter = false,
					ReplaceTextHeader = false,
					Bookmarks = new List<brareniaBookmarkValue>()
				};

				foreach (KeyValuePair<string, dvObjectProperty> docProperty in _docProperties)
				{
					brareniaBookmarkValue brareniaBookmarkValue = new brareniaBookmarkValue()
					{
						FieldName = docProperty.Key,
						FieldType = docProperty.Value.FieldType,
					};
					// Copies only the value member that matches the type code and pins the
					// explicit type. A code outside these six keeps FieldType as given and leaves
					// the type to the getter's fallback.
					switch (docProperty.Value.FieldType)
					{
						case "B":
							brareniaBookmarkValue.FieldValueBool = docProperty.Value.FieldValueBool;
							brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.boolean;
							break;
						case "C":
							brareniaBookmarkValue.FieldValueCurrency = docProperty.Value.FieldValueCurrency;
							brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.currency;
							break;
						case "D":
							brareniaBookmarkValue.FieldValueDateTime = docProperty.Value.FieldValueDateTime;
							brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.dateTime;
							break;
						case "I":
							// An image property carries base64 data. An empty value still adds the
							// bookmark with no picture, and its type then falls back to strings
							// because code "I" has no mapping in the getter.
							if (!string.IsNullOrEmpty(docProperty.Value.FieldValueString))
							{
								string imageFileName = docProperty.Value.FieldValueString;
								// Drops a prefix such as "data:image/png;base64," by keeping the
								// text after the first comma; a comma at position zero is not
								// treated as a prefix.
								if (imageFileName.IndexOf(",") > 0)
									imageFileName = imageFileName.Split(',')[1];
								byte[] imageBytes = Convert.FromBase64String(imageFileName);
								// The decoded bytes always go into a .png file, and that path is
								// what the worker receives in ValueImage.
								string localFileName = clsHelper.GetUniqueFileName(_parent.TempWorkingDir, ".png");
								File.WriteAllBytes(localFileName, imageBytes);
								temporaryFiles.Add(localFileName);
								brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.picture;
								brareniaBookmarkValue.ValueImage = localFileName;
							}
							break;
						case "N":
							brareniaBookmarkValue.FieldValueNumeric = docProperty.Value.FieldValueNumeric;
							brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.number;
							break;
						case "S":
							brareniaBookmarkValue.FieldValueString = docProperty.Value.FieldValueString;
							brareniaBookmarkValue.BrareniaFieldType = brareniaFieldType.strings;
							break;
					}
					brareniaDocumentWorkerValues.Bookmarks.Add(brareniaBookmarkValue);
				}

				string inputFile = clsHelper.GetUniqueFileName(_parent.TempWorkingDir, ".json");
				File.WriteAllText(inputFile, brareniaDocumentWorkerValues.ToJson());
				temporaryFiles.Add(inputFile);

				Process p = new Process();
				p.StartInfo.FileName = _docWorkerExe;
				// Quoted so a temp path with spaces stays one argument.
				p.StartInfo.Arguments = "\"" + inputFile + "\"";
				p.StartInfo.CreateNoWindow = true;
				p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				p.StartInfo.UseShellExecute = false;
				p.Start();
				// Waits at most 300000 ms, five minutes; a worker still running after that is
				// killed and reported as a timeout.
				p.WaitForExit(300000);
				if (!p.HasExited)
				{
					p.Kill();
					throw new ApplicationException("brarenia.DocumentWorker timeout.");
				}
				if (p.ExitCode != 0)
				{
					// A defined code is named in the message, e.g. -10 gives
					// ErrorOnRepalceBookmarks; other nonzero codes are reported as bare numbers.
					if (Enum.IsDefined(typeof(brareniaReturnValues), p.ExitCode))
					{
						brareniaReturnValues ev = (brareniaReturnValues)p.ExitCode;
						throw new ApplicationException(string.Format("brarenia.DocumentWorker exited with error code: {0}", ev));
					}
					throw new ApplicationException(string.Format("brarenia.DocumentWorker exited with unknown error code: {0}", p.ExitCode));
				}
			}
			finally
			{
				// The output file is not in this list; RunAction deletes it after the upload.
				foreach (string tempFile in temporaryFiles)
				{
					if (File.Exists(tempFile))
						File.Delete(tempFile);
				}
			}
		}
	}
}
