/*
 * Handles one file handed over by the AutoProfiler host and turns it into import content for the
 * document system. The file type comes from the destination file's extension. An XML import
 * request writes entries for the patients it names. A DVIMPORT descriptor points to the real
 * document in the source folder. DOC, DOCX and PDF files are mapped by template and, for patient
 * documents, linked to a patient. Any failure moves the current document into a backup folder
 * before the exception is rethrown, so the host does not pick it up again.
 */
using cyravik.AutoProfiler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Linq;
using dratelor.zenralia.Common.Settings;

namespace dratelor.zenralia.AutoProfilerDispatcher
{
	public class zenraliaDispatcher : IDispatcher
	{
		public DispatcherResult GetDispatcherResult(string sourceFilename, string destinationFilename, Dictionary<string, string> dictFields)
		{
			FileInfo fiDestFile = new FileInfo(destinationFilename);
			// A destination that is already gone is ignored rather than treated as an error.
			if (!fiDestFile.Exists) return new DispatcherResult(DispatcherAction.Ignore);

			string strFileType = fiDestFile.Extension.Trim(new char[] { '.' }).ToUpper();

            // The destination's grandparent folder selects the system configuration. For example,
            // C:\Transfer\SysA\in\a.pdf uses C:\Transfer\SysA. The constructor throws outside the
            // try, so a missing configuration skips the backup move below.
            DataHelper dataHelper = new DataHelper(fiDestFile.Directory.Parent.FullName);
			string strImportContent = null;
			try
			{
				if (strFileType.Equals("XML"))
				{
					#region XML
					int patientId = 0;
					bool includeFolder = true;
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.Load(destinationFilename);
					// A document whose root is not "import" leaves patientId at 0, which ends in
					// the invalid-id exception below.
					if (xmlDoc.DocumentElement.Name == "import")
					{
						XmlNode nodePatNode = xmlDoc.DocumentElement.SelectSingleNode("/import/data/object");
						// erste Patientennummer holen
						patientId = Convert.ToInt32(nodePatNode.Attributes["Patientennummer"].Value);
						// includeFolderStructure is optional; a missing or non-boolean attribute
						// keeps the default of true.
						try
						{
							includeFolder = Convert.ToBoolean(nodePatNode.Attributes["includeFolderStructure"].Value);
						}
						catch { }
					}

					if (patientId != 0)
					{
						List<CKPatient> pats = dataHelper.GetPatient(patientId);
						if (pats.Count == 0) throw new ApplicationException("Patient-ID ungültig!");
						StringBuilder strBld = new StringBuilder();
						
						List<CKImportMapping> patientMappings = dataHelper.GetImportMappingsForDocType("PATIENT");
						foreach (CKPatient pat in pats)
						{
							ImportWriter.WriteImportForPatient(strBld, pat, patientMappings, includeFolder);
							strBld.Append(Environment.NewLine);
						}
						// The request file is deleted only after every patient entry is built. If
						// it is already gone when an exception follows, the catch block has
						// nothing to move.
						strImportContent = strBld.ToString();

						//bei Erfolg lokale ImpotdDatei wieder löschen
						File.Delete(destinationFilename);

					}
					else
						throw new ApplicationException("Patienten-ID ungültig!");
					#endregion //XML
				}
				else if (strFileType.Equals("DVIMPORT"))
				{
					//Eingabedokument umbenennen
					string origFilename = string.Empty;
					// The descriptor is deleted, and the rest of this branch works on the document
					// named by DOC.FILENAME, taken from the source file's folder. From here on, a
					// failure backs up that document rather than the descriptor.
					if (dictFields.ContainsKey("DOC.FILENAME"))
					{
						string originalFilename = dictFields["DOC.FILENAME"];
						origFilename = Path.GetFileName(originalFilename);
						string tempDest = Path.GetDirectoryName(sourceFilename);
						try
						{
							File.Delete(destinationFilename);
						}
						catch (Exception) { }

						destinationFilename = Path.Combine(tempDest, origFilename);
						if (!File.Exists(destinationFilename))
						{
							throw new ApplicationException("Angegebenes Dokument existiert nicht!");
						}
					}
					else
					{
						throw new ApplicationException("Kein Dokument angegben!");
					}

					// A missing or non-numeric TEMPLATE leaves 0, and CATEGORY is tried next. If
					// both fail, id 0 is looked up, which falls into the no-mapping path unless a
					// mapping uses 0.
					int templateId = 0;
					try
					{
						templateId = Convert.ToInt32(dictFields["TEMPLATE"]);
					}
					catch { }
					if (templateId == 0)
					{
						try
						{
							templateId = Convert.ToInt32(dictFields["CATEGORY"]);
						}
						catch { }
					}
					
					CKImportMapping docMapping = dataHelper.GetMappingByTemplateId(templateId);
					if (docMapping != null)
					{
						bool isPatientenDoc = docMapping.DocType.ToUpper() == "PATIENT";
						if (isPatientenDoc)
						{
							int patientId = 0;
							try
							{
								patientId = Convert.ToInt32(dictFields["PATIENT"]);
							}
							catch { }
							if (patientId == 0)
							{
								try
								{
									patientId = Convert.ToInt32(dictFields["PATIENTID"]);
								}
								catch { }
							}
							// PATIENT takes precedence over PATIENTID; a value of zero from either
							// counts as no patient.
							if (patientId == 0)
								throw new ApplicationException("Patientbezug, aber kein Patient übergeben!");
							CKPatient pat = null;
							List<CKPatient> ckPats = dataHelper.GetPatient(patientId);
							if (ckPats.Count != 1)
							{
								throw new ApplicationException("Patienten-ID ungültig!");
							}
							pat = ckPats.First();
							strImportContent = ImportWriter.WriteImportForPatientenDoc(pat, docMapping, dictFields, destinationFilename);
						}
						else
						{
							strImportContent = ImportWriter.WriteImportForStandardDoc(docMapping, dictFields, destinationFilename, false);
						}
					}
					else
					{
						//es wurde keine Mapping für Vorlage gefunden
						//1. schauen ob Patientendokument
						int patientId = 0;
						try
						{
							patientId = Convert.ToInt32(dictFields["PATIENT"]);
						}
						catch { }
						if (patientId == 0)
						{
							try
							{
								patientId = Convert.ToInt32(dictFields["PATIENTID"]);
							}
							catch { }
						}
						if (patientId > 0)
						{
							//als allgemeines Patientendokument
							CKPatient pat = null;
							List<CKPatient> ckPats = dataHelper.GetPatient(patientId);
							if (ckPats.Count != 1) throw new ApplicationException("Patienten-ID ungültig!");
							pat = ckPats.First();
							// When no mapping exists but a patient is given, a throwaway inactive
							// PATIENT mapping lets the document still be filed under that patient.
							CKImportMapping tempMapping = new CKImportMapping();
							tempMapping.Activated = false;
							tempMapping.DocType = "PATIENT";
							strImportContent = ImportWriter.WriteImportForPatientenDoc(pat, tempMapping, dictFields, destinationFilename);
						}
						else
						{
							// Without a mapping and without a patient, the document is written as
							// an error document instead of failing.
							strImportContent = ImportWriter.WriteImportForErrorDoc(destinationFilename);
						}
					}
				}
				else if (strFileType.Equals("DOC") || strFileType.Equals("DOCX") || strFileType.Equals("PDF"))
				{
					int templateId = 0;
					// PDF files carry the template id in TEMPLATE, while DOC and DOCX files carry
					// it in CATEGORY.
					if (strFileType.Equals("PDF"))
					{
						try
						{
							templateId = Convert.ToInt32(dictFields["TEMPLATE"]);
						}
						catch { }
					}
					else
					{
						try
						{
							templateId = Convert.ToInt32(dictFields["CATEGORY"]);
						}
						catch { }
					}
					//bei DOC-Dateien kommt als TEMPLATE-Index='CATEGORY' aus VBA
					CKImportMapping docMapping = dataHelper.GetMappingByTemplateId(templateId);
					if (docMapping != null)
					{
						bool isPatientenDoc = docMapping.DocType.ToUpper() == "PATIENT";
						if (isPatientenDoc)
						{
							int patientId = 0;
							bool patBezug = true;
							// PATIENTBEZUG defaults to true. A value other than "true" or "false"
							// (case ignored) throws a FormatException, and the document is moved
							// to backup.
							if (dictFields.ContainsKey("PATIENTBEZUG"))
								patBezug = Convert.ToBoolean(dictFields["PATIENTBEZUG"]);

							try
							{
								patientId = Convert.ToInt32(dictFields["PATIENTID"]);
							}
							catch { }
							if (patBezug && patientId == 0) throw new ApplicationException("Patientbezug gesetzt, aber kein Patient übergeben!");
							
							CKPatient pat = null;
							// Without a patient link, a placeholder patient with id 0 stands for
							// general patient documents, and no database lookup is made.
							if (!patBezug)
							{
								pat = new CKPatient();
								pat.id = 0;
								pat.p_name = "Allgemeine Patientendokumente";
							}
							else
							{
								List<CKPatient> ckPats = dataHelper.GetPatient(patientId);
								if (ckPats.Count != 1) throw new ApplicationException("Patienten-ID ungültig!");
								pat = ckPats.First();
							}
							strImportContent = ImportWriter.WriteImportForPatientenDoc(pat, docMapping, dictFields, destinationFilename);
						}
						else
						{
							strImportContent = ImportWriter.WriteImportForStandardDoc(docMapping, dictFields, destinationFilename, false);
						}
					}
					else
					{
						//es wurde keine Mapping für Vorlage gefunden
						//1. schauen ob Patientendokument
						int patientId = 0;
						try
						{
							patientId = Convert.ToInt32(dictFields["PATIENTID"]);
						}
						catch { }
						// Only PATIENTID is consulted here, unlike the DVIMPORT branch, which also
						// reads PATIENT.
						if (patientId > 0)
						{
							//als allgemeines Patientendokument
							CKPatient pat = null;
							List<CKPatient> ckPats = dataHelper.GetPatient(patientId);
							if (ckPats.Count != 1) throw new ApplicationException("Patienten-ID ungültig!");
							pat = ckPats.First();
							CKImportMapping tempMapping = new CKImportMapping();
							tempMapping.Activated = false;
							tempMapping.DocType = "PATIENT";
							strImportContent = ImportWriter.WriteImportForPatientenDoc(pat, tempMapping, dictFields, destinationFilename);
						}
						else
						{
							strImportContent = ImportWriter.WriteImportForErrorDoc(destinationFilename);
						}
					}
				}
			}
			catch (Exception ex)
			{
				//es kam eine Exception... Datei verschieben, damit die nicht immer wieder und wieder abgearbeitet wird
				if (File.Exists(destinationFilename))
				{
					// The backup folder is a sibling of the source file's folder; CreateDirectory
					// does nothing if it already exists.
					string backupDir = Path.Combine(new DirectoryInfo(Path.GetDirectoryName(sourceFilename)).Parent.FullName, "backup");
					Directory.CreateDirectory(backupDir);
					string backupFilename = GetUniqueFileName(backupDir, Path.GetFileNameWithoutExtension(destinationFilename), Path.GetExtension(destinationFilename));
					File.Move(destinationFilename, backupFilename);
				}
				throw ex;
			}

			// An extension outside the handled types leaves the content null, so the host is told
			// to delete the file rather than merge it.
			DispatcherAction retVal = string.IsNullOrEmpty(strImportContent) ? DispatcherAction.Delete : DispatcherAction.Merge;
			DispatcherResult result = new DispatcherResult(strImportContent, retVal);
			return result;
		}

		/// <summary>
		/// Counts up until a name is free. If report.pdf and report(1).pdf both exist, it returns
		/// report(2).pdf.
		/// </summary>
		private static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
		{
			int fileNameSuffix = 0;
			var fileInfo = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
			var directoryInfo = new DirectoryInfo(folder);

			while (fileInfo.Exists)
			{
				fileNameSuffix++;
				fileInfo = new FileInfo(Path.Combine(folder, baseFileName + $"({fileNameSuffix}){fileExtension}"));
			}
			return fileInfo.FullName;
		}

		/// <summary>
		/// No parameters are used; all configuration comes from the settings read by DataHelper.
		/// </summary>
		public void SetDispatcherParameter(string dispatcherParameter)
		{
		}
	}
}
