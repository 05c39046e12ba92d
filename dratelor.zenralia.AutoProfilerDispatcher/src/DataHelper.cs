/*
 * Loads the interface settings once per process from an XML file next to the assembly, and reloads
 * them when the settings helper reports a change. Each instance is bound to one system
 * configuration, chosen by matching its transfer path against a folder. Mapping lookups are
 * answered from that configuration's default and custom mappings. Patient data is read from a SQL
 * Server view using the global database settings. Any lookup needs a successfully constructed
 * instance, because every lookup reads the bound configuration.
 */
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Serialization;

namespace dratelor.zenralia.AutoProfilerDispatcher
{
	public class DataHelper
	{
		private static SettingsHelper _settingsHelper = null;
		private static CKSettings _settings = null;
		private static string _settingsFile = null;

		/// <summary>
		/// Runs once, before the first use of DataHelper. An exception thrown here reaches callers
		/// as a TypeInitializationException, and the type then stays unusable for the rest of the
		/// process.
		/// </summary>
		static DataHelper()
		{
			string strWorkingDir = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName;
			string strSettingsFile = Path.Combine(strWorkingDir, "dratelor.zenralia.settings.xml");

			_settingsHelper = new SettingsHelper(strSettingsFile);
			// The handler is subscribed before the first read, so file changes after construction
			// also refresh the shared settings.
			_settingsHelper.ConfigurationChanged += _settingsHelper_ConfigurationChanged;
			try
			{
				_settings = _settingsHelper.ReadSettings();
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Konfiguration für zenralia-Schnittstelle konnte nicht neu geldaen werden!", ex);
			}
		}

		/// <summary>
		/// If the reload throws, the assignment is skipped and _settings keeps its previous value;
		/// the wrapped exception is raised from inside the event handler.
		/// </summary>
		private static void _settingsHelper_ConfigurationChanged(object sender, EventArgs e)
		{
			try
			{
				_settings = _settingsHelper.ReadSettings();
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Konfiguration für zenralia-Schnittstelle konnte nach einer Änderung nicht neu geladen werden!", ex);
			}
		}

		/// <summary>
		/// Never null once the constructor returns, because the constructor throws when no
		/// configuration matches.
		/// </summary>
		private CKSystemSettings _currentSettings = null;
		public DataHelper(string transferBaseFolder)
		{
			if (_settings != null && _settings.SystemSettings != null)
			{
				// Only the configured path has its trailing separator trimmed, and both sides are
				// lowercased. For example, a configured "C:\Transfer\SysA\" matches the folder
				// "c:\transfer\sysa". If several entries match, the first one wins.
				_currentSettings = _settings.SystemSettings.Where(x => x.TransferPath.ToLower().TrimEnd(Path.DirectorySeparatorChar) == transferBaseFolder.ToLower()).FirstOrDefault();
			}

			if (_currentSettings == null)
			{
				// The message gets one extra line per configured system id and transfer path, or a
				// note that nothing was loaded, so the folders that would have matched are
				// visible.
				string msg = string.Format("Konfiguration für zenralia-Schnittstelle nicht gefunden!", transferBaseFolder);
				if (_settings != null && _settings.SystemSettings != null)
				{
					foreach (CKSystemSettings systemSettings in _settings.SystemSettings)
					{
						msg += Environment.NewLine + systemSettings.DratelorSystemId + " / " + systemSettings.TransferPath;
					}
				}
				else
				{
					msg += Environment.NewLine + "Keine Konfigurationen geladen!";
				}
				throw new ApplicationException(msg);
			}
		}

		/// <summary>
		/// Default mappings are added before custom ones, so a template id present in both resolves
		/// to the default mapping. An inactive match does not return null. It falls back to an
		/// active mapping one or two folder levels higher; only an unknown template id yields null.
		/// </summary>
		public CKImportMapping GetMappingByTemplateId(int templateId)
		{
			List<CKImportMapping> mappingCollection = new List<CKImportMapping>();
			mappingCollection.AddRange(_currentSettings.DefaultMappings);
			mappingCollection.AddRange(_currentSettings.CustomMappings);
			CKImportMapping retVal = FindMappingInCollection(templateId, mappingCollection);
			if (retVal != null && retVal.Activated) return retVal;
			if (retVal == null) return null;

			//ist überordnder Ordner aktiv
			CKImportMapping testMapping = FindActiveLowerTemplateForFolder(mappingCollection, retVal.FolderLevel1, retVal.FolderLevel2, retVal.FolderLevel3);
			return testMapping;
		}
		
		private CKImportMapping FindMappingInCollection(int templateId, List<CKImportMapping> mappingCollection)
		{
			// Returns the first mapping with the id in list order, or null when none has it.
			var query = from m in mappingCollection where m.TemplateId == templateId select m;
			if (query != null && query.Count() > 0)
			{
				CKImportMapping retVal = query.First();
				return retVal;
			}
			return null;
		}

		/// <summary>
		/// Looks for an active mapping that sits one folder level higher, then two. For levels
		/// A/B/C, it first tries an active A/B mapping with an empty third level. It then tries an
		/// active A mapping with an empty second level. Folder names are compared
		/// case-insensitively.
		/// </summary>
		private CKImportMapping FindActiveLowerTemplateForFolder(List<CKImportMapping> mappingCollection, string folderLevel1, string folderLevel2, string folderLevel3)
		{
			if (!string.IsNullOrEmpty(folderLevel1) && !string.IsNullOrEmpty(folderLevel2) && !string.IsNullOrEmpty(folderLevel3))
			{
				var query = from m in mappingCollection
							where m.Activated == true
									&& m.FolderLevel1.Equals(folderLevel1, StringComparison.InvariantCultureIgnoreCase)
									&& m.FolderLevel2.Equals(folderLevel2, StringComparison.InvariantCultureIgnoreCase)
									&& string.IsNullOrEmpty(m.FolderLevel3)
							select m;
				if (query != null && query.Count() > 0)
				{
					CKImportMapping retVal = query.First();
					return retVal;
				}
			}
			// This check also runs when the three-level search found nothing, so A/B/C can still
			// fall back to A. An inactive mapping with only one folder level gets null.
			if (!string.IsNullOrEmpty(folderLevel1) && !string.IsNullOrEmpty(folderLevel2))
			{
				var query = from m in mappingCollection
							where m.Activated == true
									&& m.FolderLevel1.Equals(folderLevel1, StringComparison.InvariantCultureIgnoreCase)
									&& string.IsNullOrEmpty(m.FolderLevel2)
							select m;
				if (query != null && query.Count() > 0)
				{
					CKImportMapping retVal = query.First();
					return retVal;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns every active mapping of the type, with defaults first and then customs; it is
		/// empty when none match.
		/// </summary>
		public List<CKImportMapping> GetImportMappingsForDocType(string docType)
		{
			List<CKImportMapping> retVal = FindMappingsForDocType(docType, _currentSettings.DefaultMappings);
			retVal.AddRange(FindMappingsForDocType(docType, _currentSettings.CustomMappings));
			return retVal;
		}

		private List<CKImportMapping> FindMappingsForDocType(string docType, IList<CKImportMapping> mappingCollection)
		{
			// The type comparison ignores case, so "patient" and "PATIENT" select the same
			// mappings.
			var query = from m in mappingCollection
						where m.Activated == true
							&& m.DocType.ToUpper() == docType.ToUpper()
						select m;
			List<CKImportMapping> retVal = new List<CKImportMapping>();
			if (query != null && query.Count() > 0)
			{
				foreach (CKImportMapping m in query)
					retVal.Add(m);
			}
			return retVal;
		}

		/// <summary>
		/// A patientId of zero or less adds no id filter, so every row not marked deleted is
		/// returned. When nothing matches, the method throws instead of returning an empty list.
		/// The not-found exception becomes the inner exception of the generic database error thrown
		/// in the catch block below.
		/// </summary>
		public List<CKPatient> GetPatient(int patientId)
		{
			
			List<CKPatient> retVal = new List<CKPatient>();
			// Instance, database, user and password come from the global settings, not from the
			// per-system settings.
			string constr = string.Format("Server={0};Database={1};User Id={2};Password={3};Application Name=dratelor;", _settings.CKDbInstance, _settings.CKDbName, _settings.CKDbUser, _settings.CKDbPassword);
			SqlConnection con = new SqlConnection(constr);
			con.Open();
			try
			{
				string patIdFilter = "";
				if (patientId > 0)
				{
					patIdFilter = " AND id=@id";
				}
				System.Data.DataSet data = new System.Data.DataSet();
				SqlCommand cmd = new SqlCommand("SELECT * FROM ck.pu_patientview WHERE (delkz is null or delkz=0)" + patIdFilter, con);
				if (patientId > 0)
				{
					cmd.Parameters.AddWithValue("@id", patientId);
				}
				SqlDataAdapter adap = new SqlDataAdapter(cmd);
				adap.Fill(data);
				if (data.Tables.Count == 1 && data.Tables[0].Rows.Count > 0)
				{
					foreach (System.Data.DataRow row in data.Tables[0].Rows)
					{
						CKPatient pat = new CKPatient();
						pat.id = Convert.ToInt32(row["id"]);
						pat.p_land = row["p_land"] as string;
						pat.p_name = row["p_name"] as string;
						pat.p_ort = row["p_ort"] as string;
						pat.p_plz = row["p_plz"] as string;
						pat.p_strasse = row["p_strasse"] as string;
						pat.p_vorname = row["p_vorname"] as string;
						pat.zweitnr = row["zweitnr"] as string;

						string gebdat = row["p_geboren"] as string;
						if (!string.IsNullOrEmpty(gebdat))
						{
							// The stored birth date is read as yyyyMMdd text: "19840315" gives 15
							// March 1984. A value that is not a string leaves p_gebdat null.
							pat.p_gebdat = new DateTime(Convert.ToInt32(gebdat.Substring(0, 4)), Convert.ToInt32(gebdat.Substring(4, 2)), Convert.ToInt32(gebdat.Substring(6, 2)));
						}

						retVal.Add(pat);
					}
				}
				else
					throw new ApplicationException(string.Format("CK-Patient mit ID {0} nicht gefunden!", patientId));
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Fehler beim Zugriff auf die Patienten-Datenbank", ex);
			}
			finally
			{
				// The connection is closed and disposed on both the success and the failure path,
				// after it was opened outside the try.
				con.Close();
				con.Dispose();
			}
			return retVal;
		}
	}
}
