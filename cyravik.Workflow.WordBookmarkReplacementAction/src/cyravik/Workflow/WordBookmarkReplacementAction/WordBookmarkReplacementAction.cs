/*
 * Fills the bookmarks of the current Word document version and stores the result as a new version
 * of the same object. RunAction picks the version and takes bookmark values from the workflow
 * values. When the server has the EqmsConfiguration restriction, it also takes them from server
 * settings, object metadata and task history. It then downloads the file into a local working
 * folder, hands it to DocumentWorkerCaller, uploads the output and swaps the workflow object for
 * the new version. Errors in the download, worker and upload steps are logged and returned as
 * Failure, and the local copies are then deleted.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using brarenia.DocumentWorker.Config;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace cyravik.Workflow.WordBookmarkReplacementAction
{
	[WorkflowActionInfo(WorkflowActionClass = "cyravik.Workflow.WordBookmarkReplacementAction",
WorkflowActionName = "WordBookmarkReplacementAction",
		WorkflowActionDescription = "Replace bookmarks in Microsoft Word documents and create a new version")]
	public class WordBookmarkReplacementAction : IWorkflowAction
	{
		private string _tempWorkingDir = null;

		public WordBookmarkReplacementAction()
		{
			// The working folder lies under the user's local application data and is created here,
			// so later temp file paths can assume it exists.
			_tempWorkingDir = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cyravik"), "WordBookmarkReplacementAction");
			if (!Directory.Exists(_tempWorkingDir))
			{
				Directory.CreateDirectory(_tempWorkingDir);
			}
		}

		[WorkflowActionConfiguration(Category = "WordTextReplacement Settings", FieldName = "ConvertToPDF", FieldType = "B", FieldDescription = "Set to true to convert the source document to a PDF", Required = false)]
		public bool ConvertToPDF { get; set; } 

		public IWorkflowActionHost WorkflowActionHost { get; set; }
		/// <summary>
		/// Short aliases for the host and its server log; both need WorkflowActionHost to be set
		/// before RunAction.
		/// </summary>
		internal IWorkflowActionHost _h { get { return WorkflowActionHost; } }
		internal IWorkflowActionLogger _log { get { return WorkflowActionHost.ServerLog; } }

		internal string TempWorkingDir { get { return _tempWorkingDir; } }

		public WorkflowActionResult RunAction()
		{
			// Only the first workflow object is processed.
			if (_h.WorkflowObjects == null || _h.WorkflowObjects.Count == 0)
			{
				_h.Log.Error(Properties.Resources.ErrorNoWordDocument);
				return WorkflowActionResult.Failure;
			}

			GetVersionList versionList = new GetVersionList()
			{
				FilterByObjectId = _h.WorkflowObjects[0].ObjectId
			};
			GetVersionListResponse versionListResponse = _h.RunApiMethod<GetVersionListResponse>(versionList);
			if (versionListResponse.ResultList == null || versionListResponse.ResultList.Count == 0)
			{
				_h.Log.Error(Properties.Resources.ErrorNoWordDocument);
				return WorkflowActionResult.Failure;
			}

			Contract.Dto.dtoVersions doc = null;
			// A positive VersionId selects that exact version, which can leave doc null if it is
			// not in the list; otherwise the highest version id is taken.
			if (_h.WorkflowObjects[0].VersionId > 0)
			{
				doc = versionListResponse.ResultList.Where(x => x.Versionid == _h.WorkflowObjects[0].VersionId).FirstOrDefault();
			}
			else
			{
				var latestVerId = versionListResponse.ResultList.Max(x => x.Versionid);
				doc = versionListResponse.ResultList.Where(x => x.Versionid == latestVerId).First();
			}
			// Number the new version will have, e.g. three existing versions give DOCVERSION 4.
			int docVersion = versionListResponse.ResultList.Count + 1;

			// Accepts only doc or docx extensions, compared case-insensitively, so DOCX also
			// passes.
			if (doc == null ||
				!doc.Fileextension.Equals("doc", StringComparison.CurrentCultureIgnoreCase) &&
				!doc.Fileextension.Equals("docx", StringComparison.CurrentCultureIgnoreCase))
			{
				_h.Log.Error(Properties.Resources.ErrorNoWordDocument);
				return WorkflowActionResult.Failure;
			}

			// Case-insensitive keys, so uppercased setting names and the fixed DOC* keys below
			// replace each other regardless of case.
			Dictionary<string, dvObjectProperty> docProperties = new Dictionary<string, dvObjectProperty>(StringComparer.CurrentCultureIgnoreCase);
			if (_h.ServerRestrictions.ContainsKey("EqmsConfiguration"))
			{
				LocalAdmin_GetServerSettings getServerSettings = new LocalAdmin_GetServerSettings()
				{
					FilterBySettingKey = "eQMSConfig"
				};
				LocalAdmin_GetServerSettingsResponse getServerSettingsResponse = _h.RunApiMethod<LocalAdmin_GetServerSettingsResponse>(getServerSettings);
				// Settings are used only when exactly one eQMSConfig entry comes back; its
				// Settingtext holds a JSON list of dvObjectProperty.
				if (getServerSettingsResponse.SettingsList != null && getServerSettingsResponse.SettingsList.Count == 1)
				{
					foreach (dvObjectProperty eqsmProp in getServerSettingsResponse.SettingsList[0].Settingtext.FromJson<IList<dvObjectProperty>>().ToList())
					{
						docProperties[eqsmProp.FieldName.ToUpper()] = eqsmProp;
					}
				}

				// The fixed DOC* entries are set after the settings, so they replace any setting
				// of the same name.
				string fieldName = "DOCERSTELLTAM";
				docProperties[fieldName] = new dvObjectProperty()
				{
					FieldName = fieldName,
					FieldType = "D",
					FieldValueDateTime = _h.WorkflowObjects[0].ObjectProperties.Where(x => x.FieldName.Equals("OBJ_DATECREATED")).FirstOrDefault().FieldValueDateTime
				};
				fieldName = "DOCERSTELLTVON";
				docProperties[fieldName] = new dvObjectProperty()
				{
					FieldName = fieldName,
					FieldType = "S",
					FieldValueString = _h.WorkflowObjects[0].ObjectProperties.Where(x => x.FieldName.Equals("OBJ_USERCREATED")).FirstOrDefault().FieldValueString
				};

				// Last() throws when no matching check or approval task is in the history. The
				// empty catch then skips that entry: the initializer fails before the indexer is
				// assigned, so no key is added.
				try
				{
					fieldName = "DOCGEPRUEFTAM";
					docProperties[fieldName] = new dvObjectProperty()
					{
						FieldName = fieldName,
						FieldType = "D",
						FieldValueDateTime = (from x in _h.TaskHistory where x.Tasktemplate.Equals("WF_SYS_EQMS_CHECKTASK", StringComparison.CurrentCultureIgnoreCase) select x).Last().Datelastactivity
					};
				}
				catch { }
				try
				{
					fieldName = "DOCGEPRUEFTVON";
					docProperties[fieldName] = new dvObjectProperty()
					{
						FieldName = fieldName,
						FieldType = "S",
						FieldValueString = (from x in _h.TaskHistory where x.Tasktemplate.Equals("WF_SYS_EQMS_CHECKTASK", StringComparison.CurrentCultureIgnoreCase) select x).Last().Lastactivityusername
					};
				}
				catch { }
				try
				{
					fieldName = "DOCFREIGEGEBENAM";
					docProperties[fieldName] = new dvObjectProperty()
					{
						FieldName = fieldName,
						FieldType = "D",
						FieldValueDateTime = (from x in _h.TaskHistory where x.Tasktemplate.Equals("WF_SYS_EQMS_APPROVALTASK", StringComparison.CurrentCultureIgnoreCase) select x).Last().Datelastactivity
					};
				}
				catch { }
				try
				{
					fieldName = "DOCFREIGEGEBENVON";
					docProperties[fieldName] = new dvObjectProperty()
					{
						FieldName = fieldName,
						FieldType = "S",
						FieldValueString = (from x in _h.TaskHistory where x.Tasktemplate.Equals("WF_SYS_EQMS_APPROVALTASK", StringComparison.CurrentCultureIgnoreCase) select x).Last().Lastactivityusername
					};
				}
				catch { }
				fieldName = "DOCVERSION";
				docProperties[fieldName] = new dvObjectProperty()
				{
					FieldName = fieldName,
					FieldType = "N",
					FieldValueNumeric = docVersion
				};
			}

			// The local copy is named after the version id, e.g. 57.docx, or 57(1).docx if that
			// file exists. The output adds _new to the name and gets pdf as its extension when
			// converting.
			string localFullFileName = clsHelper.GetUniqueFileName(_tempWorkingDir, doc.Versionid.ToString(), "." + doc.Fileextension);
			string newFileExtension = ConvertToPDF ? "pdf" : doc.Fileextension;
			string newWordDocFullFileName = clsHelper.GetUniqueFileName(_tempWorkingDir, doc.Versionid.ToString() + "_new", "." + newFileExtension);

			// Workflow values come first in the concatenation, so on a duplicate key their entry
			// wins over docProperties. This grouping compares keys by exact case, unlike
			// docProperties.
			Dictionary<string, dvObjectProperty> bookmarkValues = _h.WorkflowValues.Concat(docProperties).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
			try
			{
				GetDocument getDoc = new GetDocument()
				{
					CheckOut = false,
					DownloadAsAttachment = true,
					DownloadPreviewDocument = false,
					VersionId = doc.Versionid
				};
				using (HttpWebResponse response = _h.GetDocumentForWorkflow(getDoc))
				{
					using (Stream stream = response.GetResponseStream())
					{
						using (BinaryReader reader = new BinaryReader(stream))
						{
							// Checked before the target file is opened, so a failed download
							// writes no file.
							if (response.StatusCode != HttpStatusCode.OK)
								throw new WebException("Got response status code: " + response.StatusCode.ToString());

							using (FileStream targetStream = new FileStream(localFullFileName, FileMode.Create, FileAccess.Write, FileShare.None))
							{
								byte[] buffer = new byte[65536];
								int bytesRead;
								while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
								{
									targetStream.Write(buffer, 0, bytesRead);
									targetStream.Flush();
								}
								targetStream.Close();
								response.Close();
							}
						}
					}
				}

				// Run throws on a worker timeout or error code, and the catch below turns that
				// into Failure.
				DocumentWorkerCaller docWorker = new DocumentWorkerCaller(this, localFullFileName, newWordDocFullFileName, bookmarkValues);
				docWorker.Run();

				// The new version takes the output file name, so its extension is pdf when
				// ConvertToPDF is set.
				SetVersion setVersion = new SetVersion()
				{
					CheckIn = false,
					ObjectId = doc.Object,
					VersionComment = "Workflow",
					VersionOriginalFilename = Path.GetFileName(newWordDocFullFileName)
				};
				SetVersionResponse setVersionResponse = _h.RunApiMethod<SetVersionResponse>(setVersion);
				// The upload guid from SetVersion ties the imported file to the version just
				// created.
				_h.ImportLocalFileWithUploadGuid(newWordDocFullFileName, setVersionResponse.DocUploadGuid);

				versionList = new GetVersionList()
				{
					FilterByObjectId = doc.Object,
					LatestOnly = true
				};
				versionListResponse = _h.RunApiMethod<GetVersionListResponse>(versionList);

				// The processed object is replaced by the newest version of the same object; the
				// new entry is appended at the end of the list, not put back at index 0.
				_h.WorkflowObjects.RemoveAt(0);
				doc = versionListResponse.ResultList[0];
				WorkflowActionObject wao = new WorkflowActionObject(doc.Object, doc.Versionid, null);
				_h.WorkflowObjects.Add(wao);
			}
			catch (Exception ex)
			{
				// Only the message is logged, not the stack trace.
				_log.ErrorFormat("Error during word bookmark replacement action: {0}", ex.Message);
				return WorkflowActionResult.Failure;

			}
			finally
			{
				// Runs on success and failure alike; the JSON and image files are removed by
				// DocumentWorkerCaller itself.
				if (File.Exists(localFullFileName))
					File.Delete(localFullFileName);
				if (File.Exists(newWordDocFullFileName))
					File.Delete(newWordDocFullFileName);
			}

			return WorkflowActionResult.Success;
		}
	}
}
