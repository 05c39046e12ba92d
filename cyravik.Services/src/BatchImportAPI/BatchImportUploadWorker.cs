using System;
using System.IO;
using System.Collections.Generic;

using NHibernate;
using NHibernate.Criterion;

using log4net;

using cyravik.Services.Common;
using cyravik.Services.Documents;
using cyravik.Services.BackgroundTasks;

using cyravik.Services.Helper;

namespace cyravik.Services.BatchImportAPI
{
	using Data.Dal;
	using Contract.Operations.Import;

	/// <summary>
	/// Drives the upload of an import set. Status values set here: 0 new, 1 upload started, 2
	/// upload finished, 4 failed.
	/// </summary>
	internal class BatchImportUploadWorker
	{
		private Batchimportusers _activeImportUser = null;
		private ISession _session = null;
		protected ILog _log = LogManager.GetLogger("cyravik.Server.ImportAPI");


		/// <summary>
		/// The caller owns the NHibernate session and its transaction; this class only calls Get,
		/// Save and Update.
		/// </summary>
		internal BatchImportUploadWorker(ISession session, Batchimportusers activeImportUser)
		{
			_session = session;
			_activeImportUser = activeImportUser;
		}

		/// <summary>
		/// Creates new (or loads existing) batch import object in database.
		/// Creates new (or modifies existing) import session object in database. This object tracks the session progress.
		/// Creates intermediate file upload object in local system cache.
		/// After successful upload, factory methods can be used to perform the different import scenarios.
		/// </summary>
		/// <param name="request">Upload information.</param>
		/// <returns>Object of type Batchimports with status of Upload-In-Progress</returns>
		internal Batchimports UploadImportSet(ImportAPI_UploadImportSet request, out string docUploadGuid)
		{
			Guid importGuid = Guid.Empty;
			// Both a null and a badly formatted GUID end in the same ApplicationException.
			try
			{
				importGuid = Guid.Parse(request.BatchImportGuid);
			}
			catch
			{
				throw new System.ApplicationException("Invalid batch import GUID! Request cannot be processed.");
			}

			// 1. Create new import object or find existing import object by GUID
			Batchimports imports = null;

			// UniqueResult throws if more than one record has this GUID.
			ICriteria c = _session.CreateCriteria<Batchimports>()
			.Add(Restrictions.Eq("Batchimportguid", importGuid));
			imports = c.UniqueResult<Batchimports>();

			// An existing set is reused only for the same system reference and a status not above
			// 2.
			if (imports != null)
			{
				//Check
				if (imports.Systemreference.Systemreferenceid != request.SystemReference)
				{
					throw new System.ApplicationException(
						string.Format("Cannot update batch import ID {0} (GUID: {1}). Importset is for system ID {2}, user authenticated with system ID {3}."
						, imports.Batchimportid
						, imports.Batchimportguid
						, imports.Systemreference.Systemreferenceid
						, request.SystemReference));
				}

				if (imports.Status > 2)
				{
					throw new System.ApplicationException(
						string.Format("Cannot update batch import ID {0} (GUID: {1}). Only import sets with status 0 or 1 can be updated."
						, imports.Batchimportid
						, imports.Batchimportguid));
				}
			}
			else
			{
				// A new set starts with status 0; its Batchimportid stays 0 until Save, which
				// selects the folder setup below.
				imports = new Batchimports
				{
					Batchimportguid = importGuid,
					Datecreated = DateTime.Now,
					Status = 0,
					Systemreference = _session.Get<Registeredsystems>(request.SystemReference)
				};
			}

			// Name, tag and owner are overwritten on every upload, also for an existing set.
			imports.Name = request.ImportName;
			imports.Tagname = request.ImportTagName;
			imports.Owner = _activeImportUser;
			imports.Ownername = _activeImportUser.Username;

			// Only a new set gets a folder; an existing set keeps its Server and Path.
			if (imports.Batchimportid == 0)
			{
				Registeredsystems rs = _session.Get<Registeredsystems>(request.SystemReference);

				string importDir = rs.Importstoreaddress;
				if (string.IsNullOrEmpty(importDir))
				{
					throw new System.ApplicationException("Import file store is not defined! Please define import file store and re-start using batch import functions.");
				}

				//If the import dir is the same as the file archive dir, a subfolder is used to work around privileges issues 
				//and to avoid inadvertedly modifying files being imported.
				if (rs.Importstoreaddress.Equals(rs.Filestoreaddress, StringComparison.CurrentCultureIgnoreCase))
				{
					// E.g. an import store "D:\Archive" equal to the file store gives
					// "D:\Archive\dvImport".
					importDir = Path.Combine(rs.Importstoreaddress, "dvImport");
				}

				//Ensure registered system's import directory exists
				try
				{
					// Any I/O or permission failure is reported as an ApplicationException naming
					// the directory.
					if (!Directory.Exists(importDir))
						Directory.CreateDirectory(importDir);
				}
				catch
				{
					throw new System.ApplicationException(
						string.Format("Could not find/create import file store {0}"
						, importDir));
				}

				// Initialize the relative path	
				imports.Server = importDir;
				// Placeholders, because Path depends on Batchimportid, which is known only after
				// Save.
				imports.Path = "n/a";
				imports.Filename = "n/a";
				// Save assigns the id used in Path, e.g. id 42 gives "<subFolder>\42".
				_session.Save(imports);

				//Create documents sub-folder using the algorithm used for archiving documents
				string subFolder = null;
				DirectoryInfo di = clsHelper.CheckAndCreateDocumentSubFolder(importDir, out subFolder);

				//The full relative path of the import set data folder.
				imports.Path = Path.Combine(subFolder, imports.Batchimportid.ToString());

				//Ensure complete path including archive subfolder exists
				string fullDirName = Path.Combine(importDir, imports.Path);
				try
				{
					if (!Directory.Exists(fullDirName))
						Directory.CreateDirectory(fullDirName);
				}
				catch
				{
					throw new System.ApplicationException(
						string.Format("Could not find/create import file directory {0}"
						, fullDirName));
				}

				//Since we now have the import set ID, the file path and name can be updated in the database
				_session.Update(imports);
			}
			else
			{
				// Persists the overwritten name and owner of an existing set.
				_session.Update(imports);
			}


			//2. Create new import session object in database. 
			Batchimportsessions session = new Batchimportsessions()
			{
				Batchimport = imports,
				Datestarted = DateTime.Now,
				Percentfinished = 0,
				Operationmode = "UPLOAD",
				Startedbyuser = _activeImportUser,
				Startedbyusername = _activeImportUser.Username
			};
			// Every call creates a new session record, also for an existing set, starting at 0
			// percent.
			_session.Save(session);

			BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, session, BatchImportWorker.ImportOperationMode.BatchImport);
			batchImportEventLogger.Info(session.Operationmode, "Preparing upload", 0, session.Batchimport.Filename);

			//3. Set up and perform actual upload
			docUploadGuid = Guid.NewGuid().ToString();

			// UploadStarted, FinishImportsetUpload and FinishImportsetUploadWithError reload the
			// session by the id held in this object.
			ImportSetUploadCacheObject upload = new ImportSetUploadCacheObject()
			{
				BatchImportSession = session,
				StartImportAfterUpload = request.StartImportAfterUpload
			};

			string strFilesToDeleteCacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(
				docUploadGuid);
			// Removed first so Set stores this object even if the key is already present.
			if (CacheHelper.Exists(strFilesToDeleteCacheKey, "CACHEREGION_FILEUPLOAD"))
				CacheHelper.Remove(strFilesToDeleteCacheKey, "CACHEREGION_FILEUPLOAD");

			CacheHelper.Set(
				strFilesToDeleteCacheKey,
				upload,
				ConstValues.FileUploadCacheItemPolicy,
				"CACHEREGION_FILEUPLOAD");

			_log.DebugFormat("DocumentUpload: Created importset upload object for GUID {0}", docUploadGuid);

			return imports;
		}


		/// <summary>
		/// Moves the uploaded temp file to &lt;Server&gt;\&lt;Path&gt;\&lt;guid&gt;.zip, sets
		/// status 2 and 100 percent. On failure it sets status 4, deletes the temp file and
		/// rethrows.
		/// </summary>
		internal Batchimports FinishImportsetUpload(string tempFile, ImportSetUploadCacheObject importsetCacheObject)
		{
			// Reloaded by id so changes apply to an entity of this session rather than to the
			// cached instance.
			Batchimportsessions session = _session.Get<Batchimportsessions>(importsetCacheObject.BatchImportSession.Batchimportsessionid);
			Batchimports imports = session.Batchimport;
			FileInfo fiSource = new FileInfo(tempFile);

			_log.InfoFormat("dvImport: Preparing importset after upload: {0} (Tag: {1}, GUID: {2})"
				, imports.Name, imports.Tagname, imports.Batchimportguid);

			//Attempt to move file into place
			try
			{
				string fullServerPath = Path.Combine(imports.Server, imports.Path);
				string targetFname = Path.Combine(fullServerPath, string.Format("{0}.zip", imports.Batchimportguid));

				//If the file import set data already exists, just rename the data file; it will be overwritten.
				//Could also just copy back the data file (instead of setting status to "finished") in this use case.
				if (File.Exists(targetFname))
				{
					// The old file's new name uses the temp file's base name and extension plus
					// "_renamed-" and a yyyyMMddHHmmss timestamp.
					string newfilename = Path.GetFileNameWithoutExtension(fiSource.Name) + "_renamed-" + DateTime.Now.ToString("yyyyMMddHHmmss") + fiSource.Extension;
					string newfullname = Path.Combine(fullServerPath, newfilename);
					// Moved aside because FileInfo.MoveTo throws if the target exists.
					File.Move(targetFname, newfullname);
					_log.WarnFormat("Old Importset file found: {0}. Renamed to {1}", targetFname, newfullname);
				}

				//Now let's move the file back
				fiSource.MoveTo(targetFname);

				imports = _session.Get<Batchimports>(imports.Batchimportid);
				// After MoveTo, fiSource points at the target, so Name is "<guid>.zip".
				imports.Filename = fiSource.Name;
				imports.Status = 2;
				_session.Update(imports);

				session.Percentfinished = 100;
				session.Datefinished = DateTime.Now;
				_session.Update(session);

				BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, session, BatchImportWorker.ImportOperationMode.BatchImport);
				batchImportEventLogger.Info(session.Operationmode, "Finishing upload", 0, fiSource.Name);

				return imports;
			}
			catch (Exception ex)
			{
				_log.Error("Error during FinishImportsetUpload", ex);
				// Status 4 marks the set as failed; the session is closed at 100 percent as well.
				imports = _session.Get<Batchimports>(imports.Batchimportid);
				imports.Status = 4;
				_session.Update(imports);

				session.Percentfinished = 100;
				session.Datefinished = DateTime.Now;
				_session.Update(session);

				BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, session, BatchImportWorker.ImportOperationMode.BatchImport);
				batchImportEventLogger.Error(session.Operationmode, "Error finishing upload", 0, fiSource.Name, ex.Message);

				// The temp file still exists only if the move did not happen.
				if (File.Exists(tempFile)) File.Delete(tempFile);

				// Rethrown after the failure is recorded, so the caller sees the error.
				throw;
			}
		}

		/// <summary>
		/// Failure reported for the upload: status 4, error count 1, 0 percent.
		/// </summary>
		internal void FinishImportsetUploadWithError(ImportSetUploadCacheObject importsetCacheObject)
		{
			Batchimportsessions session = _session.Get<Batchimportsessions>(importsetCacheObject.BatchImportSession.Batchimportsessionid);
			Batchimports imports = session.Batchimport;

			session.Percentfinished = 0;
			session.Datefinished = DateTime.Now;
			session.Errorcount = 1;
			_session.Update(session);

			imports.Status = 4;
			_session.Update(imports);

			BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, session, BatchImportWorker.ImportOperationMode.BatchImport);
			batchImportEventLogger.Error(session.Operationmode, "Upload terminated with error", 0, null, null);
		}

		/// <summary>
		/// Status 1 and 50 percent mark the upload as under way; Datefinished is set here as well.
		/// </summary>
		internal void UploadStarted(ImportSetUploadCacheObject importsetCacheObject)
		{
			Batchimportsessions session = _session.Get<Batchimportsessions>(importsetCacheObject.BatchImportSession.Batchimportsessionid);
			Batchimports imports = session.Batchimport;

			imports.Status = 1;
			_session.Update(imports);

			session.Percentfinished = 50;
			session.Datefinished = DateTime.Now;
			_session.Update(session);

			BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, session, BatchImportWorker.ImportOperationMode.BatchImport);
			batchImportEventLogger.Info(session.Operationmode, "Upload started by client", 0, null);
		}

		/// <summary>
		/// Forward the start import command for the imports to the BatchImportQueueBackgroundTask.
		/// </summary>
		/// <param name="batchImportIds"></param>
		internal void StartImport(List<int> batchImportIds)
		{
			// A null list queues nothing.
			if (batchImportIds != null)
			{
				foreach (var batchImportID in batchImportIds)
				{
					Batchimports import = _session.Get<Batchimports>(batchImportID);
					// An import of another system is reported as not found, the same as a missing
					// id.
					if (import == null || import.Systemreference.Systemreferenceid != _activeImportUser.Systemreference)
					{
						// Ids earlier in the list stay queued when a later one throws.
						throw new System.ApplicationException(
							string.Format("StartImport: Batch import ID {0} not found!"
							, batchImportID));
					}

					BatchImportQueueBackgroundTask.BatchImportQueueElement qe = new BatchImportQueueBackgroundTask.BatchImportQueueElement()
					{
						BatchImport = import,
						StartedByUser = _activeImportUser
					};
					BatchImportQueueBackgroundTask.BatchImportQueue.Add(qe);
				}
			}
		}
	}
}
