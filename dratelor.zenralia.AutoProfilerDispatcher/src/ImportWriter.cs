/*
 * Builds import XML strings made of nested "object" elements: a patient or document-type root, up
 * to three folder levels, and a document leaf. Each public or internal method opens a StringWriter
 * over a StringBuilder with an indented XmlTextWriter and closes every element it opens, innermost
 * first. The private Append helpers write the document leaf into whatever element is open when
 * they are called. Most document attributes are written as @@...@@ placeholders, and
 * WriteImportForPatient writes folders but never a document.
 */
using dratelor.zenralia.Common.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace dratelor.zenralia.AutoProfilerDispatcher
{
	/// <summary>
	/// Holds no state: every member is static, so separate calls share nothing but their arguments.
	/// </summary>
	public class ImportWriter
	{
		/// <summary>
		/// Appends to the caller's builder rather than returning a string, so anything already in
		/// sbResult stays in front of the new XML. With includeFolderStructure true, each mapping
		/// adds its own sibling folder chain under the patient, duplicate mappings add duplicate
		/// chains, and a null list throws NullReferenceException in the foreach.
		/// </summary>
		public static void WriteImportForPatient(StringBuilder sbResult, CKPatient patient, List<CKImportMapping> mappings, bool includeFolderStructure)
		{
			using (StringWriter sw = new StringWriter(sbResult))
			using (XmlTextWriter xw = new XmlTextWriter(sw))
			{
				xw.Formatting = Formatting.Indented;
				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", "Patient-CK");
				xw.WriteAttributeString("obj.ParentID", "-1");

				string objName = null;
				// The {0:d} format uses the current culture's short date; with a German culture
				// and a set date this gives " 05.03.1970 / ", and with no date it gives nothing.
				string geburtsdatumStr = patient.p_gebdat.HasValue ? string.Format(" {0:d} / ", patient.p_gebdat.Value) : "";
				string zweitnummer = string.IsNullOrEmpty(patient.zweitnr) ? patient.id.ToString() : patient.zweitnr;
				string plzStr = string.IsNullOrEmpty(patient.p_plz) ? "" : string.Format("{0} {1} /", patient.p_plz, patient.p_ort);
				// Traced with p_name "Name", p_vorname "Vorname", p_plz "12345", p_ort "Ort", that
				// date, empty zweitnr and id 42, this gives "Name, Vorname [12345 Ort / 05.03.1970
				// /  42]", with two spaces before the number. Without a PLZ, the Ort is dropped
				// from the brackets as well.
				objName = string.Format("{0}, {1} [{2}{3} {4}]", patient.p_name, patient.p_vorname, plzStr, geburtsdatumStr, zweitnummer);
				xw.WriteAttributeString("obj.Name", objName);

				xw.WriteAttributeString("Name", patient.p_name);
				xw.WriteAttributeString("Vorname", patient.p_vorname);
				xw.WriteAttributeString("Strasse", patient.p_strasse);
				xw.WriteAttributeString("PLZ", patient.p_plz);
				xw.WriteAttributeString("Ort", patient.p_ort);
				// Written as stored, even when empty, while obj.Name above falls back to the id.
				xw.WriteAttributeString("Zweitnummer", patient.zweitnr);
				xw.WriteAttributeString("Patientennummer", patient.id.ToString());
				// The Geburtsdatum attribute is left out entirely when no date is set.
				if (patient.p_gebdat.HasValue)
				{
					xw.WriteAttributeString("Geburtsdatum", patient.p_gebdat.Value.ToShortDateString());
				}

				if (includeFolderStructure)
				{
					foreach (CKImportMapping mapping in mappings)
					{
						// With no FolderType, the type is derived from DocType, so "Report"
						// becomes "Report-Akte".
						string folderType = mapping.FolderType;
						if (string.IsNullOrEmpty(folderType))
							folderType = mapping.DocType + "-Akte";
						// Each level is checked only inside the one above it. An empty
						// FolderLevel1 skips the whole mapping, and an empty FolderLevel2 drops
						// FolderLevel3 even when it is set.
						if (!string.IsNullOrEmpty(mapping.FolderLevel1))
						{	// Nest folders
							xw.WriteStartElement("object");
							xw.WriteAttributeString("type", folderType);
							xw.WriteAttributeString("obj.Name", mapping.FolderLevel1);

							if (!string.IsNullOrEmpty(mapping.FolderLevel2))
							{
								xw.WriteStartElement("object");
								xw.WriteAttributeString("type", folderType);
								xw.WriteAttributeString("obj.Name", mapping.FolderLevel2);

								if (!string.IsNullOrEmpty(mapping.FolderLevel3))
								{
									xw.WriteStartElement("object");
									xw.WriteAttributeString("type", folderType);
									xw.WriteAttributeString("obj.Name", mapping.FolderLevel3);
									xw.WriteEndElement();
								}
								xw.WriteEndElement();
							}
							xw.WriteEndElement();
						}
					}
				}
				// Closes the patient root; every folder was already closed inside its own branch,
				// so the output stays balanced.
				xw.WriteEndElement();

			}
		}

		/// <summary>
		/// Schreibt eine Import-XML für ein patientenbezogenes Dokument
		/// </summary>
		/// <param name="patient">Patient mit Anamnesedaten aus ctlX CK</param>
		/// <param name="mapping">Import-Wegzuordnung und Dokumenttypen</param>
		/// <param name="dictFields">Felddictionary mit den metadaten des Dokuments aus dem ctlX XML</param>
		/// <param name="docFilename">Dokument-Dateiname</param>
		/// <returns>ZENRALIA-XML-Import-String</returns>
		public static string WriteImportForPatientenDoc(CKPatient patient, CKImportMapping mapping, Dictionary<string, string> dictFields, string docFilename)
		{
			// Unlike WriteImportForPatient, this builds and returns a fresh string.
			StringBuilder sbResult = new StringBuilder();
			using (StringWriter sw = new StringWriter(sbResult))
			using (XmlTextWriter xw = new XmlTextWriter(sw))
			{
				xw.Formatting = Formatting.Indented;
				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", "Patient-CK");
				xw.WriteAttributeString("obj.ParentID", "-1");

				string objName = null;
				string geburtsdatumStr = patient.p_gebdat.HasValue ? string.Format(" {0:d} / ", patient.p_gebdat.Value) : "";
				string zweitnummer = string.IsNullOrEmpty(patient.zweitnr) ? patient.id.ToString() : patient.zweitnr;
				string plzStr = string.IsNullOrEmpty(patient.p_plz) ? "" : string.Format("{0} {1} /", patient.p_plz, patient.p_ort);
				objName = string.Format("{0}, {1} [{2}{3} {4}]", patient.p_name, patient.p_vorname, plzStr, geburtsdatumStr, zweitnummer);
				xw.WriteAttributeString("obj.Name", objName);

				xw.WriteAttributeString("Name", patient.p_name);
				xw.WriteAttributeString("Vorname", patient.p_vorname);
				xw.WriteAttributeString("Strasse", patient.p_strasse);
				xw.WriteAttributeString("PLZ", patient.p_plz);
				xw.WriteAttributeString("Ort", patient.p_ort);
				xw.WriteAttributeString("Patientennummer", patient.id.ToString());
				xw.WriteAttributeString("Zweitnummer", patient.zweitnr);
				if (patient.p_gebdat.HasValue)
				{
					xw.WriteAttributeString("Geburtsdatum", patient.p_gebdat.Value.ToShortDateString());
				}

				// Dokumenten-Typ ist vorgegeben
				if (mapping.Activated)
				{
					// For an activated mapping, the document lands in the deepest level reached
					// through consecutive non-empty FolderLevel values. Otherwise it sits directly
					// under the patient. Here the default folder type is the fixed "Patient-Akte",
					// not one derived from DocType.
					if (!string.IsNullOrEmpty(mapping.FolderLevel1))
					{	// Nest folders
						string folderType = mapping.FolderType;
						if (string.IsNullOrEmpty(folderType))
							folderType = "Patient-Akte";
						xw.WriteStartElement("object");
						xw.WriteAttributeString("type", folderType);
						xw.WriteAttributeString("obj.Name", mapping.FolderLevel1);

						if (!string.IsNullOrEmpty(mapping.FolderLevel2))
						{
							xw.WriteStartElement("object");
							xw.WriteAttributeString("type", folderType);
							xw.WriteAttributeString("obj.Name", mapping.FolderLevel2);

							if (!string.IsNullOrEmpty(mapping.FolderLevel3))
							{
								xw.WriteStartElement("object");
								xw.WriteAttributeString("type", folderType);
								xw.WriteAttributeString("obj.Name", mapping.FolderLevel3);
								// The leaf is written before this level's end element so that it
								// nests inside the innermost folder.
								AppendPatientDocument(xw, patient, dictFields, mapping, docFilename);
								xw.WriteEndElement();
							}
							else
								AppendPatientDocument(xw, patient, dictFields, mapping, docFilename);
							xw.WriteEndElement();
						}
						else
							AppendPatientDocument(xw, patient, dictFields, mapping, docFilename);

						xw.WriteEndElement();
					}
					else
						AppendPatientDocument(xw, patient, dictFields, mapping, docFilename);
				}
				else
				{
					// An inactive mapping still supplies DocType, DocumentType and the folder
					// names used in the title fallback of AppendPatientDocument.
					AppendPatientDocument(xw, patient, dictFields, mapping, docFilename);
				}


				xw.WriteEndElement();
			}

			// Read after the using block ends, so the disposed XmlTextWriter has flushed all of
			// its output into the builder.
			return sbResult.ToString();
		}

		/// <summary>
		/// Anhängen des Dokuments in den ZENRALIA-Import XML mit Attributen aus dem CKCALLUPDATE XML
		/// </summary>
		private static void AppendPatientDocument(XmlTextWriter xw, CKPatient patient, Dictionary<string, string> dictFields, CKImportMapping mapping, string docFilename)
		{
			// "scan.docx" gives "DOCX" and a name without an extension gives "". A null
			// docFilename makes GetExtension return null, and Trim then throws.
			string ext = Path.GetExtension(docFilename).Trim(new char[] { '.' }).ToUpper();

			string ckGuid = string.Empty;
			try
			{
				ckGuid = dictFields["GUID"].ToString();
			}
			catch { };

			string keyWords = string.Empty;
			string title = null;
			string description = string.Empty;

			// Any extension beginning with DOC (DOC, DOCX, DOCM) reads the TITLE and KEYWORDS
			// keys; every other extension, including none, reads TITEL and SCHLAGWORT. A missing
			// key is swallowed, leaving title null and keyWords empty.
			if (ext.StartsWith("DOC")) // CK28
			{
				try
				{
					title = dictFields["TITLE"].ToString();
				}
				catch { };
				try
				{
					keyWords = dictFields["KEYWORDS"].ToString();
				}
				catch { };

			}
			else // CK32
			{
				try
				{
					title = dictFields["TITEL"].ToString();
				}
				catch { };
				try
				{
					keyWords = dictFields["SCHLAGWORT"].ToString();
				}
				catch { };
			}

			// Title priority: the type-specific key, then OBJ.NAME, then a name built from the
			// mapping.
			if (string.IsNullOrEmpty(title) && dictFields.ContainsKey("OBJ.NAME"))
			{
				title = dictFields["OBJ.NAME"];
			}

			if (string.IsNullOrEmpty(title))
			{
				// Levels are appended independently here, unlike the nesting above. DocType
				// "Report" with Level1 "Befunde", an empty Level2 and Level3 "X" gives "Report /
				// Befunde / X".
				title = mapping.DocType;
				if (!string.IsNullOrEmpty(mapping.FolderLevel1)) title += " / " + mapping.FolderLevel1;
				if (!string.IsNullOrEmpty(mapping.FolderLevel2)) title += " / " + mapping.FolderLevel2;
				if (!string.IsNullOrEmpty(mapping.FolderLevel3)) title += " / " + mapping.FolderLevel3;
			}

			// description starts empty and nothing above sets it, so this branch always runs.
			if (string.IsNullOrEmpty(description) )
			{
				// Patient id 0 yields just the name. Any other id yields "Name, Vorname (PLZ
				// Ort)", which becomes "Name, Vorname ( Ort)" when the PLZ is empty.
				if (patient.id == 0)
				{
					description = patient.p_name;
				}
				else
				{
					description = string.Format("{0}, {1} ({2} {3})", patient.p_name, patient.p_vorname, patient.p_plz, patient.p_ort);
				}
			}


			xw.WriteStartElement("object");
			string docType = mapping.DocumentType;
			if (string.IsNullOrEmpty(docType))
				docType = "Patient-Dokument";
			xw.WriteAttributeString("type", docType);
			xw.WriteAttributeString("obj.Name", title);
			xw.WriteAttributeString("obj.Description", description);
			if (!string.IsNullOrEmpty(keyWords))
				xw.WriteAttributeString("Schlagworte", keyWords);
			// GUID and obj.Barcode are placeholders, but doc.Filename receives the real
			// docFilename, unlike the standard and error documents.
			xw.WriteAttributeString("GUID", "@@GUID@@");
			xw.WriteAttributeString("obj.Barcode", "@@Barcode@@" );
			xw.WriteAttributeString("doc.Filename", docFilename);
			xw.WriteAttributeString("ver.Comment", "Automatischer Import patientenbezogenes Dokument von CK");
			xw.WriteEndElement();
		}


		/// <summary>
		/// Writes no patient. The root is a folder named after DocType, which must be non-empty:
		/// DocType[0] throws IndexOutOfRangeException on "" and NullReferenceException on null.
		/// </summary>
		internal static string WriteImportForStandardDoc(CKImportMapping mapping, Dictionary<string, string> dictFields, string docFilename, bool deleteControlFile = false )
		{
			StringBuilder sbResult = new StringBuilder();
			using (StringWriter sw = new StringWriter(sbResult))
			using (XmlTextWriter xw = new XmlTextWriter(sw))
			{
				xw.Formatting = Formatting.Indented;

				string folderType = mapping.FolderType;
				if (string.IsNullOrEmpty(folderType))
					folderType = mapping.DocType + "-Akte";

				// Erstes Not Level ist immer der Doctyp. z.B. Report-Akte, Besprechungen-Akte
				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", folderType);

				// Keeps the first character as is and lowercases the rest, so "REPORT" becomes
				// "Report" while "besprechungen" stays all lowercase.
				string objName = mapping.DocType[0].ToString() + mapping.DocType.ToLower().Substring(1) ; // Z.b. "Report"
				xw.WriteAttributeString("obj.Name", objName);

				if (!string.IsNullOrEmpty(mapping.FolderLevel1))
				{
					xw.WriteStartElement("object");
					xw.WriteAttributeString("type", folderType);
					xw.WriteAttributeString("obj.Name", mapping.FolderLevel1);

					if (!string.IsNullOrEmpty(mapping.FolderLevel2))
					{
						xw.WriteStartElement("object");
						xw.WriteAttributeString("type", folderType);
						xw.WriteAttributeString("obj.Name", mapping.FolderLevel2);

						if (!string.IsNullOrEmpty(mapping.FolderLevel3))
						{
							xw.WriteStartElement("object");
							xw.WriteAttributeString("type", folderType);
							xw.WriteAttributeString("obj.Name", mapping.FolderLevel3);
							// As in the patient method, the leaf is written inside the deepest
							// non-empty level before that level is closed.
							AppendStandardDocument(xw, dictFields, mapping, docFilename, deleteControlFile);
							xw.WriteEndElement();
						}
						else
							AppendStandardDocument(xw, dictFields, mapping, docFilename, deleteControlFile);
						xw.WriteEndElement();
					}
					else
						AppendStandardDocument(xw, dictFields, mapping, docFilename, deleteControlFile);
					xw.WriteEndElement();
				}
				else
					AppendStandardDocument(xw, dictFields, mapping, docFilename, deleteControlFile);
				xw.WriteEndElement();
			}

			return sbResult.ToString();
		}

		/// <summary>
		/// Anhängen des Dokuments in den ZENRALIA-Import XML mit Attributen aus dem CKCALLUPDATE XML
		/// </summary>
		private static void AppendStandardDocument(XmlTextWriter xw, Dictionary<string, string> dictFields, CKImportMapping mapping, string docFilename, bool deleteControlFile = false)
		{
			string ext = Path.GetExtension(docFilename).Trim(new char[] { '.' }).ToUpper();

			string documentType = mapping.DocumentType;
			// With no DocumentType, the type is derived from DocType, so "Report" becomes
			// "Report-Dokument".
			if (string.IsNullOrEmpty(documentType))
				documentType = mapping.DocType + "-Dokument";

			string ckGuid = string.Empty;
			try
			{
				ckGuid = dictFields["GUID"].ToString();
			}
			catch { };

			string keyWords = string.Empty;
			string title = null;
			string description = string.Empty;

			// Selects keys by extension exactly as AppendPatientDocument does, swallowing missing
			// keys in the same way.
			if (ext.StartsWith("DOC")) // CK28
			{
				try
				{
					title = dictFields["TITLE"].ToString();
				}
				catch { };
				try
				{
					keyWords = dictFields["KEYWORDS"].ToString();
				}
				catch { };

			}
			else // CK32
			{
				try
				{
					title = dictFields["TITEL"].ToString();
				}
				catch { };
				try
				{
					keyWords = dictFields["SCHLAGWORT"].ToString();
				}
				catch { };
			}

			// There is no OBJ.NAME fallback here; an empty title becomes DocType plus a fixed
			// suffix.
			if (string.IsNullOrEmpty(title))
			{
				title = mapping.DocType + "-Dokument aus KFO-WIN/STOMA-WIN";
			}



			xw.WriteStartElement("object");
			xw.WriteAttributeString("type", documentType);
			xw.WriteAttributeString("obj.Name", title);
			// Always written as an empty attribute, because description is never assigned.
			xw.WriteAttributeString("obj.Description", description);

			if (!string.IsNullOrEmpty(keyWords))
				xw.WriteAttributeString("Schlagworte", keyWords);

			xw.WriteAttributeString("GUID", "@@GUID@@" );

			// Named "Barcode", not "obj.Barcode" as in the patient document, and doc.Filename is
			// also a placeholder, so docFilename only determines which title and keyword keys are
			// read.
			xw.WriteAttributeString("Barcode", "@@Barcode@@" );
			xw.WriteAttributeString("doc.Filename", "@@Filename@@");
			// XmlConvert renders the flag as lowercase "true" or "false".
			xw.WriteAttributeString("doc.FileDelete", XmlConvert.ToString(deleteControlFile));
			xw.WriteAttributeString("ver.Comment", "Automatischer Import Standarddokument von CK");

			xw.WriteEndElement();
		}


		/// <summary>
		/// Schreibt einen Fehler-Import für ein Dokument beim dem die Zuordnung zum Patient in ZENRALIA fehgenschlagen ist
		/// </summary>
		internal static string WriteImportForErrorDoc(string docFilename)
		{
			// Emits a fixed three-level tree: a catch-all patient with Patientennummer 0, an
			// "Ordner" folder, and a document whose GUID, Barcode and Filename are placeholders.
			// The three end elements close them in reverse order.
			StringBuilder sbResult = new StringBuilder();
			using (StringWriter sw = new StringWriter(sbResult))
			using (XmlTextWriter xw = new XmlTextWriter(sw))
			{
				xw.Formatting = Formatting.Indented;

				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", "Patient-CK");
				xw.WriteAttributeString("obj.ParentID", "-1");
				string objName = "Allgemeine Patientendokumente";
				xw.WriteAttributeString("obj.Name", objName);
				xw.WriteAttributeString("Patientennummer", "0");
				xw.WriteAttributeString("Name", "Manuelle Zuordnung");
				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", "Ordner");
				xw.WriteAttributeString("obj.Name", "Unsortiert / Fehler / Zur Bearbeitung");
				xw.WriteStartElement("object");
				xw.WriteAttributeString("type", "Patient-Dokument");
				xw.WriteAttributeString("obj.Name", "Unbekanntes Dokument / Fehlerdokument zur manuellen Zuordnung");
				xw.WriteAttributeString("GUID", "@@GUID@@");
				xw.WriteAttributeString("Barcode", "@@Barcode@@");
				xw.WriteAttributeString("doc.Filename", "@@Filename@@");
				xw.WriteAttributeString("ver.Comment", "Fehlerimport von CK-Schnittstelle");
				xw.WriteEndElement();  // Dokument
				xw.WriteEndElement();  // Ordner
				xw.WriteEndElement();  // Patient-CK
			}

			return sbResult.ToString();
		}
	}
}
