/*
 * Reads an import XML stream node by node and turns Object, Link, Note and DeleteLinks elements
 * into repository work: finding or creating objects with their fields, document versions,
 * workflows and scripts, adding notes, or adding and removing relations for a located object. A
 * level manager keeps the object id stored for each depth, so nested elements attach to their
 * enclosing object. A skip level suppresses the descendants of a failed or condition-rejected
 * element. Events go through BatchImportEventLogger inside units of work, and error and warning
 * counts come back in a dvImportProcessResult. Helpers build the import user session, replace
 * percent variables, parse dates, count pages and move document files to backup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Branding;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using cyravik.Services.ObjectRelationFunctions;
using cyravik.Services.WorkflowConfiguration;
using cyravik.Services.WorkflowRuntime;
using NHibernate.Criterion;
using NHibernate;
using ServiceStack;
using System.Data.SqlClient;

namespace cyravik.Services.BatchImportAPI
{
	/// <summary>
	/// Processes cyravik import.xml files and creates documents, document versions, 
	/// folders, notes etc. according to the given grammar.
	/// </summary>
	internal class BatchImportWorker
	{
		#region Internal Enums

		/// <summary>
		/// Defines the methode, which is used to start the workflow on an object update
		/// e.g. shall the workflow be started on update or not.
		/// used in the BatchImportWorker.ProcessData method
		/// </summary>
		[Flags]
		internal enum ObjectUpdateMode
		{
			/// <summary>
			/// Flags combine by bitwise OR, so the default used by ProcessData is 1|2|4|8 = 15. A
			/// parsed value of 0 turns off property updates, parent moves, new versions and
			/// workflow starts for existing objects. New objects are still created with their
			/// fields and can still start a workflow, but without a document version, because the
			/// document file name is dropped when bit 4 is missing.
			/// </summary>
			NoUpdate = 0,
			UpdateProperties = 1,
			UpdateParent = 2,
			UpdateDocNewVersion = 4,
			StartWorkflowOnUpdate = 8,
		}

		/// <summary>
		/// Defines the how to remove links in a deletelinks node 
		/// e.g. delete links to or from the object
		/// used in the BatchImportWorker.ProcessData method
		/// </summary>
		internal enum DeleteLinkMode
		{
			/// <summary>
			/// ProcessData combines parsed values with a bitwise OR although this enum carries no
			/// Flags attribute, so "DeleteLinksFromObject|DeleteLinksToObject" yields 3 and HasFlag
			/// then runs both removal passes; a value of 0 runs neither.
			/// </summary>
			NoDelete = 0,
			DeleteLinksFromObject = 1,
			DeleteLinksToObject = 2,
		}

		/// <summary>
		/// Defines the mode, how the BatchImportWorker should deal with a skip command.
		/// </summary>
		private enum SkipElementReason
		{
			/// <summary>
			/// Error skips log the nested entries as errors and count them; Condition skips, set
			/// when an IF expression evaluates to false, are logged only as information.
			/// </summary>
			None = 0,
			Error = 1,
			Condition = 2,
		}

		/// <summary>
		/// Defines the logging mode
		/// </summary>
		internal enum BatchImportLogLevel 
		{
			DEBUG,
			INFO, 
			WARN,
			ERROR, 
		}
		/// <summary>
		/// In BatchImport mode the acting user session is rebuilt from the import session for every
		/// handled element and script log context is filled; in XmlTemplate mode the session given
		/// to the constructor is kept.
		/// </summary>
		internal enum ImportOperationMode
		{
			BatchImport,
			XmlTemplate
		}
		#endregion 

		#region Private Enums

		/// <summary>
		/// Contains the element names and their according 
		/// enum values.
		/// </summary>
		private enum ElementMode
		{
			/// <summary>
			/// Element names are matched case-insensitively with Enum.Parse, so "object" and
			/// "OBJECT" both select Object; a name outside this list makes Enum.Parse throw, and
			/// that exception is not caught inside ProcessData.
			/// </summary>
			None = 0,
			Object = 1,
			Link = 2,
			Note = 3,
			DeleteLinks = 4,
		}

		#endregion

		#region fields
		/// <summary>
		/// Log4net logging trace 
		/// </summary>
		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.ImportAPI");
		/// <summary>
		/// Null for the UI constructor; read for logging, for the script log context and, in
		/// GetDvImportUserSession and GetUserCreated, for the system reference and the import
		/// group.
		/// </summary>
		private Batchimportsessions _batchImportSession;
		/// <summary>
		/// Set only by the batch constructor; when present it supplies the %un% and %ui% values
		/// ahead of the user session.
		/// </summary>
		private Batchimportusers _activeImportUser = null;
		/// <summary>
		/// In BatchImport mode ProcessData overwrites this for every Object, Link, Note and
		/// DeleteLinks element with the result of GetDvImportUserSession, so it reflects the most
		/// recent obj.UserCreated value read.
		/// </summary>
		private Usersessions _activeUserSession = null;
		/// <summary>
		/// The import XML file; doc.FileName values are resolved against its folder, and its name
		/// feeds the %ip%, %in% and %ix% variables. It stays null for both constructors that take a
		/// user session.
		/// </summary>
		private FileInfo _dvImportFile;
		/// <summary>
		/// Destination folder for document files once their element has been handled, successfully
		/// or not, and for the files of skipped nested entries.
		/// </summary>
		private DirectoryInfo _backupDirectory;
		private ImportOperationMode _importOperationMode;
		private XmlTemplateProcessor.XmlTemplateProcessingInstruction _xmlTemplateInstruction = null;
		/// <summary>
		/// Shared by all instances and filled once by the static constructor; keys are compared
		/// with the upper-cased attribute name, and the mapped value replaces that name before the
		/// attribute switch runs.
		/// </summary>
		private static Dictionary<string, string> _fieldMappings;
		/// <summary>
		/// Used for object processing and most event logging; Link, Note and DeleteLinks handling
		/// and the user lookup open units of work of their own for their main work.
		/// </summary>
		private IUnitOfWork _uow = null;
		#endregion

		#region constructors

		/// <summary>
		/// Batch import constructor: the acting import user is taken from the user who started the
		/// import session, while the user session is built later, element by element, rather than
		/// here.
		/// </summary>
		public BatchImportWorker(IUnitOfWork uow, Batchimportsessions batchImportSession, FileInfo dvImportFile, DirectoryInfo backupDirectory)
		{
			_batchImportSession = batchImportSession;
			_activeImportUser = _batchImportSession.Startedbyuser;
			_dvImportFile = dvImportFile;
			_backupDirectory = backupDirectory;
			_importOperationMode = ImportOperationMode.BatchImport;
			_uow = uow;
		}

		/// <summary>
		/// Contructor for UI use
		/// </summary>
		public BatchImportWorker(Usersessions activeUserSession, XmlTemplateProcessor.XmlTemplateProcessingInstruction instruction)
		{
			// UI constructor for XmlTemplate mode: there is no import session, import file or
			// backup folder, and a unit of work of its own is opened.
			_activeUserSession = activeUserSession;
			_xmlTemplateInstruction = instruction;
			_importOperationMode = ImportOperationMode.XmlTemplate;
			_uow = new UnitOfWork(null);
		}

		/// <summary>
		/// Pairs a given user session and template instruction with an import session while still
		/// running in BatchImport mode, so ProcessData replaces the given session per element; no
		/// import file or backup folder is set.
		/// </summary>
		public BatchImportWorker(Usersessions activeUserSession, XmlTemplateProcessor.XmlTemplateProcessingInstruction instruction, Batchimportsessions batchImportSession)
		{
			_batchImportSession = batchImportSession;
			_activeUserSession = activeUserSession;
			_xmlTemplateInstruction = instruction;
			_importOperationMode = ImportOperationMode.BatchImport;
			_uow = new UnitOfWork(null);
		}
		#endregion

		#region initialization
		/// <summary>
		/// Runs once before the first use of the class; the ImportFieldMappingReplacement
		/// restriction of the application profile holds a JSON object of attribute-name
		/// replacements, and without that restriction no renaming happens.
		/// </summary>
		static BatchImportWorker()
		{
			_fieldMappings = null;
			var restrictions = ServerBrandManager.AppProfile.GetRestrictions();
			if (restrictions.ContainsKey("ImportFieldMappingReplacement"))
			{
				_fieldMappings = restrictions["ImportFieldMappingReplacement"].RestrictionValue.FromJson<Dictionary<string, string>>();
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// This methods reads the xml from the file and processes it element by element.
		/// If an element is not of type Object, Link or Note, the method tries to evaluate 
		/// the specific action and execute the assicuated functionality.
		/// </summary>
		/// <returns>Object which contains the names of failed element types.</returns>
		internal dvImportProcessResult ProcessData(XmlTextReader xtr)
		{
			// initialize the importprocess result
			dvImportProcessResult result = new dvImportProcessResult()
			{
				ErrorCount = 0,
				WarnCount = 0
			};

			// Becomes false when the reader reaches the end of input; together with the depth test
			// it ends the main loop.
			Boolean blnStatus = true;
			Boolean isLink = false;
			// Set only from Object elements that carry obj.Link="true"; later Link elements attach
			// this object to their located parent and fail while it is still 0.
			int lastObjectId = 0;    // the objectid of the last created object
			// Zero means no skipping. Otherwise it is one deeper than the element that failed or
			// was rejected: an element at depth 2 sets 3, so its children at depth 3,
			// grandchildren at 4 and so on are skipped, and the next element at depth 2 or
			// shallower ends the skip.
			int skipLevel = 0;
			SkipElementReason skipReason = SkipElementReason.None;
			// Reset for every element and set from the doc.FileName attribute; it is passed to the
			// pre- and post-import scripts.
			int pageCount = 0;       // the number of pages in the document file

			// An empty stream returns the zeroed result without touching the repository.
			if (!xtr.Read())
			{
				return result;
			}
			int iBaseLevel = xtr.Depth;
			// Seeded with the depth of the first node; later code stores each object's id at its
			// depth and asks for the parent id of deeper elements.
			clsLevelManager lm = new clsLevelManager(iBaseLevel);
			// Kept across elements: once an obj.UserCreated attribute is read, its user stays in
			// effect for later elements until another such attribute replaces it.
			Objects oUserCreated = null;

			// Only nodes deeper than depth 1 are processed; reaching a node at depth 1 or less, or
			// the end of input, ends the loop.
			while (blnStatus && xtr.Depth > 1)
			{
				// Captured before the attribute walk moves the reader onto the attributes, so it
				// counts the element's own attributes; an Object element with none is rejected
				// below.
				int iAttributes = xtr.AttributeCount;
				int importLevel = xtr.Depth;
				// Case-insensitive keys let later lookups such as "OBJ.NAME" or "TEXT" match
				// whatever case the attribute used.
				Dictionary<string, string> dictFieldsAndValues = new Dictionary<string,string>(StringComparer.InvariantCultureIgnoreCase);
				isLink = false;

				// attributes
				string strObjectType = "";
				string strLocType = "";
				string strLocValue = "";
				string strVersionComment = "";
				FileInfo fiDocFile = null;
				string strWorkflowName = "";
				string strWorkflowValues = "";
				string strVersionExtMetadata = "";
				bool blnVersionAppendToPrevious = false;
				bool blnSkipStartingWhenRunningWorkflowExists = false;
				clsQueryBuilder.BatchImportObjectQueryResult locTypeSearchResult = null;
				string preImportScript = "";
				string preImportScriptParams = "";
				string postImportScript = "";
				string postImportScriptParams = "";
				string ifCondition = "";
				// Default when obj.UpdateMode is absent: all four bits are set, so existing
				// objects get their properties, parent, a new document version and workflow
				// starts.
				ObjectUpdateMode updateMode = ObjectUpdateMode.UpdateProperties | ObjectUpdateMode.UpdateParent |
					ObjectUpdateMode.UpdateDocNewVersion | ObjectUpdateMode.StartWorkflowOnUpdate;
				DeleteLinkMode deleteLinkMode = DeleteLinkMode.DeleteLinksFromObject;

				// get the type of the current element 
				ElementMode em = (xtr.NodeType == System.Xml.XmlNodeType.Element) ? ((ElementMode)Enum.Parse(typeof(ElementMode), xtr.Name, true)) : ElementMode.None;

				// evaluate the attributes of the current element
				pageCount = 0;
				// Attributes are read in document order into typed locals or the field dictionary;
				// obj.ParentId, obj.ParentObject, obj.LinkToId and obj.LinkToObjectId all fill the
				// same key, so the last of them wins.
				while (xtr.MoveToNextAttribute())
				{
					String strFieldName = xtr.Name.ToUpper();
					#region field mappings
					// The replacement is used exactly as stored; it only reaches a named case
					// below when stored upper-case, otherwise it lands in the field dictionary
					// through the default branch. Every replacement is logged at debug level.
					if (_fieldMappings != null && _fieldMappings.ContainsKey(strFieldName))
					{
						string previousName = strFieldName;
						strFieldName = _fieldMappings[strFieldName];
						string strReplacementMessage = string.Format("Replaced field name {0} with {1}.", xtr.Name, strFieldName);
						UnitOfWorkHelpers.Run(_uow, (session) =>
						{
							BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, _batchImportSession, _importOperationMode);
							batchImportEventLogger.Debug("IMPORT", strReplacementMessage, 0, null);
						}, IsolationLevel.ReadUncommitted);
					}
					#endregion
					switch (strFieldName)
					{
						case "TYPE":
							strObjectType = xtr.Value.ToUpper();
							break;
						case "LOCTYPE":
							strLocType = xtr.Value.ToUpper();
							break;
						case "LOCVALUE":
							strLocValue = xtr.Value;
							break;
						case "LOCMODE":
							// for future use
							break;
						case "DOC.FILENAME":
							// The relative name is combined with the import file's folder and
							// checked with IsPathInsideDirectory; a name such as "..\other\a.pdf"
							// fails, and the FormatException leaves ProcessData because the
							// attribute walk is outside any catch.
							string strDocFile = Path.Combine(_dvImportFile.DirectoryName, xtr.Value);
							if (!IsPathInsideDirectory(strDocFile, _dvImportFile.DirectoryName))
							{
								result.ErrorCount++;
								throw new FormatException("doc.FileName must refer to a file within the import folder.");
							}
							fiDocFile = new FileInfo(strDocFile);
							// The page count is read now so that both scripts receive it; files
							// that are missing or not PDF or TIF yield 0.
							pageCount = GetPageCount(fiDocFile);      //writes the number of pages of a pdf or tiffimage
							break;
						case "VER.COMMENT":
							strVersionComment = xtr.Value;
							break;
						case "VER.EXTMETADATA":
							strVersionExtMetadata = xtr.Value;
							break;
						case "VER.APPENDTOPREVIOUS":
							blnVersionAppendToPrevious = Convert.ToBoolean(xtr.Value);
							break;
						case "WORKFLOWNAME":
							strWorkflowName = xtr.Value;
							break;
						case "WORKFLOWVALUES":
							strWorkflowValues = xtr.Value;
							break;
						case "SKIPSTARTINGWHENRUNNINGWORKFLOWEXISTS":
							blnSkipStartingWhenRunningWorkflowExists = Convert.ToBoolean(xtr.Value);
							break;
						// A non-numeric value counts an error and raises a FormatException out of
						// ProcessData; numeric values are stored under OBJ.PARENTID in normalized
						// form, so "007" becomes "7".
						case "OBJ.PARENTID":
						case "OBJ.PARENTOBJECT":
						case "OBJ.LINKTOID":
						case "OBJ.LINKTOOBJECTID":
							try
							{
								int id = Convert.ToInt32(xtr.Value);
								dictFieldsAndValues["OBJ.PARENTID"] = id.ToString();
							}
							catch
							{
								result.ErrorCount++;
								throw new FormatException("obj.ParentID is not numeric.");
							}
							break;
						// Normalized the same way under OBJ.OBJECTID; until the object is found,
						// the id is read back only for log messages.
						case "OBJ.ID":
						case "OBJ.OBJECTID":
							try
							{
								int id = Convert.ToInt32(xtr.Value);
								dictFieldsAndValues["OBJ.OBJECTID"] = id.ToString();
							}
							catch
							{
								result.ErrorCount++;
								throw new FormatException("obj.ID is not numeric.");
							}
							break;
						case "OBJ.LINK":
							// Convert.ToBoolean accepts only "true" or "false" in any case; other
							// text throws out of ProcessData.
							isLink = Convert.ToBoolean(xtr.Value);
							break;
						case "OBJ.UPDATEMODE":
							try
							{
								// The value is split on '|', ',' or ';', each token is parsed
								// case-insensitively and the results are ORed:
								// "UpdateProperties,StartWorkflowOnUpdate" gives 1|8 = 9. An
								// unknown token parses to 0 and adds nothing, so "NoUpdate" or
								// only unknown tokens give 0.
								updateMode = (ObjectUpdateMode)xtr.Value.Split(new char[] { '|', ',', ';' }).ToList().Select((e) =>
								{ //convert
									ObjectUpdateMode res;
									Enum.TryParse(e, true, out res);
									return res;
								}).Aggregate((u, c) =>
								{ // loop through the list of enums and concat
									return (ObjectUpdateMode)((int)u | (int)c);
								});
							}
							catch
							{
								// Any exception keeps the default mode and moves on to the next
								// attribute.
								continue;
							}
							break;
						case "DELETELINKMODE":
							try
							{
								// Parsed the same way as the update mode; "DeleteLinksToObject"
								// alone gives 2, which drops the default removal of links from the
								// object.
								deleteLinkMode = (DeleteLinkMode)xtr.Value.Split(new char[] { '|', ',', ';' }).ToList().Select((e) =>
								{ //convert
									DeleteLinkMode res;
									Enum.TryParse(e, true, out res);
									return res;
								}).Aggregate((u, c) =>
								{ // loop through the list of enums and concat
									return (DeleteLinkMode)((int)u | (int)c);
								});
							}
							catch
							{
								continue;
							}
							break;
						case "OBJ.USERCREATED":
							// Resolved at once against the import's system reference; a missing
							// user only logs a warning, and the null makes this and later elements
							// use the default SYSTEM session.
							oUserCreated = GetUserCreated(xtr.Value);
							if (oUserCreated == null)
							{
								string strWarningMessage = string.Format("User {0} not found. Import will be performed in default user context.", xtr.Value);
								UnitOfWorkHelpers.Run(_uow, (session) =>
								{
									BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, _batchImportSession, _importOperationMode);
									batchImportEventLogger.Warn("IMPORT", strWarningMessage, 0, null, null);
								}, IsolationLevel.ReadUncommitted);
							}
							break;
						case "PREIMPORTSCRIPT":
							preImportScript = xtr.Value;
							break;
						case "PREIMPORTSCRIPTPARAMS":
							preImportScriptParams = xtr.Value;
							break;
						case "POSTIMPORTSCRIPT":
							postImportScript = xtr.Value;
							break;
						case "POSTIMPORTSCRIPTPARAMS":
							postImportScriptParams = xtr.Value;
							break;
						case "IF":
							ifCondition = xtr.Value;
							break;
						default:
							// Any other attribute becomes a field value under its upper-cased,
							// possibly mapped, name; keys starting with "OBJ." are handled as
							// standard fields and the rest as extended fields of the object type.
							dictFieldsAndValues[strFieldName] = xtr.Value;
							break;
					}
				}
				// The skip test comes after the attributes are read, so a nested entry's document
				// file is known and can be moved to backup; format errors in its attributes still
				// throw.
				if (skipLevel > 0 && importLevel >= skipLevel)
				{
					string skipMsg = string.Format("{0}: nested entry {1} was skipped.", skipReason.ToString(), dictFieldsAndValues.ContainsKey("OBJ.NAME")? dictFieldsAndValues["OBJ.NAME"] : em.ToString());
					string nestedDocToSkip = null;
					if (fiDocFile != null && fiDocFile.Exists)
					{
						nestedDocToSkip = fiDocFile.Name;
						MoveDocFileToBackup(fiDocFile, _backupDirectory);
					}
					UnitOfWorkHelpers.Run(_uow, (session) =>
					{
						BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, _batchImportSession, _importOperationMode);
						// do not show condition skips as an error
						switch (skipReason)
						{
							case SkipElementReason.Error:
								batchImportEventLogger.Error("IMPORT", skipMsg, 0, nestedDocToSkip, null);
								result.ErrorCount++;
								break;
							default:
								batchImportEventLogger.Info("IMPORT", skipMsg, 0, nestedDocToSkip);
								break;
						}
					}, IsolationLevel.ReadUncommitted);
					// skip the rest
					do
					{
						// Advances to the next start element, passing over end tags and text, the
						// same way as at the end of the loop.
						blnStatus = xtr.Read();
					} while (blnStatus && !xtr.IsStartElement());
					continue;
				}
				// not skipping anymore 
				skipLevel = 0;
				// An element shallower than the skip level ends the skip.
				skipReason = SkipElementReason.None;

				switch (em)
				{
					case ElementMode.Object:
						#region Handle the ELEMENT MODE: Object
						if (iAttributes > 0)
						{
							int objectId = 0;
							int versionId = 0;
							int workflowIdToLaunch = 0;   // if the id is > 0 it represents a workflow process instruction
							string objName = String.Empty;
							Objects o = null;
							Objects oResult = null;
							bool isNewObject = false;
							bool isProfileDirty = false;
							bool isParentDirty = false;
							bool isProcessingXmlTemplateOnBaseObject = false;
							Objecttypes ot = null;
							DocumentUploadCacheObject standardUploadCacheObject = null;
							// The outer try guarantees the cleanup in finally; the inner catch
							// turns any exception from the object work, scripts or workflow into a
							// logged error plus a skip of the element's descendants.
							try
							{
								try
								{
									// Everything up to saving the object and its version runs in
									// one ReadCommitted unit of work; workflow start and
									// post-import processing follow outside it.
									UnitOfWorkHelpers.Run(_uow, (session) =>
									{
										BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, _batchImportSession, _importOperationMode);
										if (_importOperationMode == ImportOperationMode.BatchImport)
										{
											// Rebuilt per element so that an obj.UserCreated
											// change takes effect.
											_activeUserSession = GetDvImportUserSession(oUserCreated);
										}

										// replace percent variables and fill the result dictionary
										strVersionComment = ReplacePercentVariables("VER.COMMENT", strVersionComment, fiDocFile, strObjectType, batchImportEventLogger);
										// Percent variables are expanded in the version comment
										// and in every field value before any lookup uses them.
										Dictionary<string, string> dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
										foreach (KeyValuePair<string, string> kvp in dictFieldsAndValues)
										{
											dict[kvp.Key] = ReplacePercentVariables(kvp.Key, kvp.Value, fiDocFile, strObjectType, batchImportEventLogger);
										}
										dictFieldsAndValues = dict;
										try
										{
											// Conversion errors here are silently ignored; these
											// two values serve only for messages until the object
											// is known.
											if (dictFieldsAndValues.ContainsKey("OBJ.OBJECTID")) objectId = Convert.ToInt32(dictFieldsAndValues["OBJ.OBJECTID"]);
											if (dictFieldsAndValues.ContainsKey("OBJ.NAME")) objName = dictFieldsAndValues["OBJ.NAME"];
										}
										catch { }// suppress conversion errors here                           

										BatchImportObjectLocator objectLocator = new BatchImportObjectLocator(new BusinessContext(session, _activeUserSession), _batchImportSession, _importOperationMode);
										// Type "ALL" lets the locator choose the object type from
										// a unique field value, and it may return the matching
										// object through o at the same time.
										if (strObjectType != "ALL")
										{
											ot = objectLocator.CheckObjectType(strObjectType);
										}
										else
										{
											ot = objectLocator.GetObjectTypeForUniqueFieldValue(dictFieldsAndValues, ref o);
										}

										if (ot != null && ot.Objecttypeid > 0)
										{
											// default parent id from objecttype
											int parentId = (ot.Defaultparent != null) ? (int)ot.Defaultparent : 0;
											// Marks that the parent came from explicit input or
											// from the enclosing element, which is the only case
											// in which an existing object may be moved.
											bool isParentCheck = false;
											// On the root level the parent comes, in rising
											// priority, from the type's default parent, the
											// loctype/locvalue lookup and obj.ParentId: with a
											// default of 5, a lookup result of 10 and obj.ParentId
											// 20, the parent becomes 20. A failed lookup aborts
											// the element.
											if (lm.IsRootElement(importLevel))
											{   // parent id is not interesting in deeper levels!
												if (strLocType.Length > 0 && strLocValue.Length > 0)
												{
													// loctype and locvalue are specified 
													locTypeSearchResult = objectLocator.FindParent(strLocType, strLocValue);
													if (locTypeSearchResult != null)
													{
														parentId = locTypeSearchResult.ResultObject.Objectid;
														isParentCheck = true;
													}
													if (locTypeSearchResult == null)
													{
														string errMsg = string.Format("No valid object found for loctype={0} | locvalue={1}", strLocType, strLocValue);
														throw new ApplicationException(errMsg);
													}
												}
												if (dictFieldsAndValues.ContainsKey("OBJ.PARENTID"))
												{
													parentId = Convert.ToInt32(dictFieldsAndValues["OBJ.PARENTID"]);
													isParentCheck = true;
												}
											}
											else
											{
												// set the parentid from the parent level element
												parentId = lm.GetLevelParentID(importLevel);
												// Nested elements take the id stored for the
												// enclosing level; loctype, locvalue and
												// obj.ParentId are ignored there with a warning
												// each.
												isParentCheck = true;
												if (strLocType.Length > 0 || strLocValue.Length > 0)
												{
													string strWarningMessage = "LocType and LocValue will only be evaluated on the first node level.";
													batchImportEventLogger.Warn("IMPORT", strWarningMessage, 0, null, null);
													result.WarnCount++;
												}
												if (dictFieldsAndValues.ContainsKey("OBJ.PARENTID"))
												{
													string strWarningMessage = "obj.ParentId will only be evaluated on the first node level.";
													batchImportEventLogger.Warn("IMPORT", strWarningMessage, 0, null, null);
													result.WarnCount++;
												}
											}
											// try to find an object by field name and -value pairs
											if (o == null)
											{
												// The search is scoped to the type and parent just
												// worked out; for types marked "E" the object must
												// already exist, because an unmatched element is
												// aborted instead of creating one.
												clsQueryBuilder.BatchImportObjectQueryResult queryResult = objectLocator.FindObject(ot, parentId, dictFieldsAndValues);
												if (queryResult != null)
												{
													o = (Objects)queryResult.ResultObject;
												}
												// if the object is of type external and not found, the import of the document should be skipped ... throw a notfound excetion
												if (ot.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase))
												{
													if (o == null || o.Objectid <= 0)
													{
														throw new ApplicationException(string.Format("External record of type {0} not found!", ot.Name));
													}
												}
											}
											// The new object gets its type, system reference,
											// parent and creation time now; name and other fields
											// come from the field dictionary below.
											if (o == null)
											{
												o = new Objects()
												{
													Objecttype = ot.Objecttypeid,
													Systemreference = _activeUserSession.Systemreference,
													Parentobject = parentId,
													Datecreated = DateTime.Now,
												};
												isNewObject = true;
											}
											else
											{
												// An existing object is reloaded and its ExA
												// collection initialized, so the dirty checks
												// compare against current database values and the
												// ExA lookups below work on loaded data.
												session.Refresh(o);
												NHibernate.NHibernateUtil.Initialize(o.ExA);
												objectId = o.Objectid;
												// A parent move needs an explicit parent, a
												// different positive id and the UpdateParent bit; an
												// object under 7 with obj.ParentId 9 moves to 9 only
												// when all three hold.
												if (isParentCheck && parentId != o.Parentobject && parentId > 0 && (updateMode.HasFlag(ObjectUpdateMode.UpdateParent)))
												{
													// Important check: does it make sense to change the parent of an existing object
													o.Parentobject = parentId;
													isParentDirty = true;
												}
												// When a template run targets the object it was
												// started for, that object is handled as new, so
												// defaults and field values apply and the template
												// is not started again for it.
												if (_importOperationMode == ImportOperationMode.XmlTemplate && _xmlTemplateInstruction != null && _xmlTemplateInstruction.BaseObjectIsNew)
												{
													if (objectId == _xmlTemplateInstruction.ObjectId)
													{
														isNewObject = true;
														isProcessingXmlTemplateOnBaseObject = true;
													}
												}
											}
											// default values
											var defVals = session.CreateCriteria<Objecttypedefinition>("otd")
												.Add(Restrictions.Eq("otd.Objecttype", ot))
												.SetCacheable(true).SetCacheMode(CacheMode.Normal)
												.List<Objecttypedefinition>();
											// Defaults fill only fields the element left out, so a
											// supplied empty value still overrides a default.
											if (isNewObject)
											{
												var defaultValues = defVals.Where(x => !String.IsNullOrEmpty(x.Defaultvalue)).ToList();
												foreach (var field in defaultValues)
												{
													if (!dictFieldsAndValues.ContainsKey(field.Fieldname.ToUpper()))
													{
														dictFieldsAndValues[field.Fieldname.ToUpper()] = field.Defaultvalue;
													}
												}
												// For type "U" objects without an explicit value,
												// the first active authentication configuration of
												// the session's system reference is filled in.
												if (ot.Typeidentifier.Equals("U", StringComparison.CurrentCultureIgnoreCase)) 
												{
													if (!dictFieldsAndValues.ContainsKey("AUTHENTICATIONCONFIGURATIONID")) 
													{
														var bmm = new AuthenticationModule.BusinessAuthenticationModuleManagement(
																new BusinessContext(session, _activeUserSession));
														var authConfiguration = bmm.ActiveAuthenticationModuleConfigurations.FirstOrDefault(
																x => x.Systemreference == _activeUserSession.Systemreference);
														if (authConfiguration != null) 
														{
															dictFieldsAndValues["AUTHENTICATIONCONFIGURATIONID"] = authConfiguration.Configurationid.ToString();
														}
													}
												}
											}
											// The pre-import script runs before fields are applied
											// and receives the field dictionary and document path
											// by reference, so it can change values or point to
											// another file.
											if (!String.IsNullOrEmpty(preImportScript))
											{
												string docFilePath = fiDocFile != null ? fiDocFile.FullName : null;
												var logger = log4net.LogManager.GetLogger("DVBATCHIMPORTSCRIPTLOG");
												// specify some context parameters that shall be logged
												log4net.ThreadContext.Properties.Clear();
												if (this._importOperationMode == ImportOperationMode.BatchImport)
												{
													log4net.ThreadContext.Properties["BatchImportSessionId"] = _batchImportSession.Batchimportsessionid;
													log4net.ThreadContext.Properties["ScriptFile"] = preImportScript;
													log4net.ThreadContext.Properties["DocFile"] = docFilePath;
													log4net.ThreadContext.Properties["ObjectId"] = o.Objectid;
													log4net.ThreadContext.Properties["VersionId"] = 0;
												}
												dvImportProcessResult scriptResult = BatchImportScriptCaller.CallScript(_activeUserSession, preImportScript, preImportScriptParams,
													_activeUserSession.Systemreference, o.Objectid, 0, ot.Objecttypeid, ref docFilePath, pageCount, logger,
													ref dictFieldsAndValues, BatchImportScriptCaller.ScriptCallOrigin.PreImportScript);
												result.ErrorCount += scriptResult.ErrorCount;
												result.WarnCount += scriptResult.WarnCount;
												// Only a changed path replaces the document file;
												// when no file was given, a path the script returns
												// is ignored.
												if (fiDocFile != null && docFilePath != fiDocFile.FullName)
												{
													fiDocFile = new FileInfo(docFilePath);
												}
											}
											// workflow fields are not allowed to be set as object property
											if (dictFieldsAndValues.ContainsKey("WORKFLOWNAME"))
											{
												// Values for these keys that reach the dictionary,
												// for instance from the script, are taken out so
												// they are not applied as object fields and act as
												// workflow name, workflow values and post script
												// instead.
												strWorkflowName = dictFieldsAndValues["WORKFLOWNAME"].ToString();
												dictFieldsAndValues.Remove("WORKFLOWNAME");
											}
											if (dictFieldsAndValues.ContainsKey("WORKFLOWVALUES"))
											{
												strWorkflowValues = dictFieldsAndValues["WORKFLOWVALUES"].ToString();
												dictFieldsAndValues.Remove("WORKFLOWVALUES");
											}
											if (dictFieldsAndValues.ContainsKey("POSTIMPORTSCRIPT"))
											{
												postImportScript = dictFieldsAndValues["POSTIMPORTSCRIPT"].ToString();
												dictFieldsAndValues.Remove("POSTIMPORTSCRIPT");
											}
											// Existing objects get field values only with the
											// UpdateProperties bit; OBJ.OBJECTID and OBJ.PARENTID
											// are never applied as fields.
											if (isNewObject || (updateMode.HasFlag(ObjectUpdateMode.UpdateProperties)))
											{
												foreach (KeyValuePair<string, string> kvp in dictFieldsAndValues)
												{
													if (kvp.Key == "OBJ.OBJECTID")
													{ 
														// do nothing at this point
													}
													else if (kvp.Key == "OBJ.PARENTID")
													{
														// we cannot set it here, because we might lose the integrity of the parent-child-relation 
														continue;
													}
													else if (kvp.Key.StartsWith("OBJ."))
													{
														// standard field
														dvStandardField sf = 0;
														try
														{
															// StringEnum maps the field key to a
															// dvStandardField; an unknown key surfaces as
															// NullReferenceException and becomes an error that
															// aborts the element.
															sf = (dvStandardField)StringEnum.Parse(typeof(dvStandardField), kvp.Key, true);
														}
														catch (NullReferenceException)
														{
															throw new ApplicationException(string.Format("Could not find standard field {0}", kvp.Key));
														}
														string value = kvp.Value;
														// Values over 450 characters are cut only on SQL
														// Server connections, and among standard fields only
														// name and description store the cut value.
														if ((session.Connection is SqlConnection) && (value.Length > 450))
														{
															value = CutStringToMaxLengthForMSSQL(kvp.Key, value, batchImportEventLogger);
														}
														switch ((int)sf)
														{
															case (int)dvStandardField.Object_Name:
																// Dirty flags compare the incoming value with the
																// current one, so re-importing identical values
																// leaves the profile unchanged and no save is
																// needed.
																isProfileDirty = isProfileDirty || o.Name != kvp.Value;
																o.Name = value;
																break;
															case (int)dvStandardField.Object_Description:
																isProfileDirty = isProfileDirty || o.Description != kvp.Value;
																o.Description = value;
																if (String.IsNullOrEmpty(o.Description) && !String.IsNullOrEmpty(ot.Defaultdescription))
																{
																	o.Description = ot.Defaultdescription;
																}
																break;
															case (int)dvStandardField.Object_Barcode:
																isProfileDirty = isProfileDirty || o.Barcode != kvp.Value;
																o.Barcode = kvp.Value;
																break;
															case (int)dvStandardField.Object_Documenttype:
																isProfileDirty = isProfileDirty || o.Documenttype != kvp.Value;
																o.Documenttype = kvp.Value;
																break;
															case (int)dvStandardField.Object_Externalvouchernumber:
																isProfileDirty = isProfileDirty || o.Externalvouchernumber != kvp.Value;
																o.Externalvouchernumber = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailbcc:
																isProfileDirty = isProfileDirty || o.Mailbcc != kvp.Value;
																o.Mailbcc = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailcc:
																isProfileDirty = isProfileDirty || o.Mailcc != kvp.Value;
																o.Mailcc = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailfrom:
																isProfileDirty = isProfileDirty || o.Mailfrom != kvp.Value;
																o.Mailfrom = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailmessageid:
																isProfileDirty = isProfileDirty || o.Mailmessageid != kvp.Value;
																o.Mailmessageid = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailsubject:
																isProfileDirty = isProfileDirty || o.Mailsubject != kvp.Value;
																o.Mailsubject = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailto:
																isProfileDirty = isProfileDirty || o.Mailto != kvp.Value;
																o.Mailto = kvp.Value;
																break;
															case (int)dvStandardField.Object_Transactionkey:
																isProfileDirty = isProfileDirty || o.Transactionkey != kvp.Value;
																o.Transactionkey = kvp.Value;
																break;
															case (int)dvStandardField.Object_Transactiontype:
																isProfileDirty = isProfileDirty || o.Transactiontype != kvp.Value;
																o.Transactiontype = kvp.Value;
																break;
															case (int)dvStandardField.Object_Vouchernumber:
																isProfileDirty = isProfileDirty || o.Vouchernumber != kvp.Value;
																o.Vouchernumber = kvp.Value;
																break;
															case (int)dvStandardField.Object_Vouchertype:
																isProfileDirty = isProfileDirty || o.Vouchertype != kvp.Value;
																o.Vouchertype = kvp.Value;
																break;
															case (int)dvStandardField.Object_Mailsenddate:
																// An empty value clears these nullable dates and
																// counts as a change only when a date was set.
																if (string.IsNullOrEmpty(kvp.Value))
																{
																	isProfileDirty = isProfileDirty || o.Mailsenddate.HasValue;
																	o.Mailsenddate = null;
																}
																else
																{
																	DateTime dt = GetDateTimeFromString(kvp.Value);
																	isProfileDirty = isProfileDirty || o.Mailsenddate != dt;
																	o.Mailsenddate = dt;
																}
																break;
															case (int)dvStandardField.Object_Validfrom:
																if (string.IsNullOrEmpty(kvp.Value))
																{
																	isProfileDirty = isProfileDirty || o.Validfrom.HasValue;
																	o.Validfrom = null;
																}
																else
																{
																	DateTime dt = GetDateTimeFromString(kvp.Value);
																	isProfileDirty = isProfileDirty || o.Validfrom != dt;
																	o.Validfrom = dt;
																}
																break;
															case (int)dvStandardField.Object_Validuntil:
																if (string.IsNullOrEmpty(kvp.Value))
																{
																	isProfileDirty = isProfileDirty || o.Validuntil.HasValue;
																	o.Validuntil = null;
																}
																else
																{
																	DateTime dt = GetDateTimeFromString(kvp.Value);
																	isProfileDirty = isProfileDirty || o.Validuntil != dt;
																	o.Validuntil = dt;
																}
																break;
															case (int)dvStandardField.Object_Voucherdate:
																if (string.IsNullOrEmpty(kvp.Value))
																{
																	isProfileDirty = isProfileDirty || o.Voucherdate.HasValue;
																	o.Voucherdate = null;
																}
																else
																{
																	DateTime dt = GetDateTimeFromString(kvp.Value);
																	isProfileDirty = isProfileDirty || o.Voucherdate != dt;
																	o.Voucherdate = dt;
																}
																break;
															// The creation date has no empty case: an empty
															// value goes to GetDateTimeFromString and fails the
															// element.
															case (int)dvStandardField.Object_DateCreated:
																DateTime dcr = GetDateTimeFromString(kvp.Value);
																isProfileDirty = isProfileDirty || o.Datecreated != dcr;
																o.Datecreated = dcr;
																break;
															// An empty document date is ignored instead of
															// clearing the stored one.
															case (int)dvStandardField.Object_Documentdate:
																if (!string.IsNullOrEmpty(kvp.Value))
																{
																	DateTime dt = GetDateTimeFromString(kvp.Value);
																	isProfileDirty = isProfileDirty || o.Documentdate != dt;
																	o.Documentdate = dt;
																}
																break;
															default:
																// field is defined but field name not found ==> warning: not implemented yet?
																string usMsg = string.Format("Unknown field {0}.", kvp.Key);
																batchImportEventLogger.Warn("IMPORT", usMsg, objectId, null, null);
																result.WarnCount++;
																break;
														}
													}
													else
													{
														// extendend field
														Objecttypedefinition otd = defVals.Where(x => x.Fieldname.Equals(kvp.Key, StringComparison.CurrentCultureIgnoreCase))
															.FirstOrDefault();
														// Extended fields are matched by name against the
														// type's definitions ignoring case; unknown names
														// are counted as errors but do not abort the
														// element.
														if (otd != null)
														{
															// create dictionaries if they are null
															if (o.ExBA == null) o.ExBA = new Dictionary<Objecttypedefinition, Extendedboolattributes>();
															if (o.ExCA == null) o.ExCA = new Dictionary<Objecttypedefinition, Extendedcurrencyattributes>();
															if (o.ExDA == null) o.ExDA = new Dictionary<Objecttypedefinition, Extendeddatetimeattributes>();
															if (o.ExNA == null) o.ExNA = new Dictionary<Objecttypedefinition, Extendednumericattributes>();
															if (o.ExSA == null) o.ExSA = new Dictionary<Objecttypedefinition, Extendedstringattributes>();
															if (o.ExTA == null) o.ExTA = new Dictionary<Objecttypedefinition, Extendedtextattributes>();

															// An existing attribute is compared and either
															// replaced or, for an empty value, removed from its
															// dictionary; a missing one is only added when the
															// value is non-empty.
															if (o.ExA.ContainsKey(otd.Objecttypedefinitionid))
															{
																// the attributes are already present: so we have an update
																switch (otd.Fieldtype.Table.ToUpper())
																{
																	case "DWADMIN.EXTENDEDSTRINGATTRIBUTES":
																		// get the old value 
																		string oldESA = ((Extendedstringattributes)o.ExSA[otd]).Value as string;
																		string dvESA = kvp.Value;
																		// check the size to avoid exceptions for MSSQL due to length restriction
																		if ((session.Connection is SqlConnection) && (dvESA.Length > 450))
																		{
																			dvESA = CutStringToMaxLengthForMSSQL(kvp.Key, dvESA, batchImportEventLogger);
																		}

																		if (oldESA != dvESA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedstringattributes)o.ExSA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(dvESA)) o.ExSA.Remove(otd);
																			else ((Extendedstringattributes)o.ExSA[otd]).Value = dvESA;
																		}
																		break;
																	case "DWADMIN.EXTENDEDTEXTATTRIBUTES":
																		// get the old value
																		string oldETA = ((Extendedtextattributes)o.ExTA[otd]).Value as string;
																		string dvETA = kvp.Value;
																		if (oldETA != dvETA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedtextattributes)o.ExTA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(kvp.Value)) o.ExTA.Remove(otd);
																			else ((Extendedtextattributes)o.ExTA[otd]).Value = dvETA;
																		}
																		break;
																	case "DWADMIN.EXTENDEDNUMERICATTRIBUTES":
																		// Numeric values go through Convert.ToInt32, so
																		// "12.5" throws and aborts the element.
																		int? oldENA = ((Extendedattributes)o.ExNA[otd]).Value as int?;
																		int? dvENA = null;
																		if (!string.IsNullOrEmpty(kvp.Value)) dvENA = Convert.ToInt32(kvp.Value);
																		if (oldENA != dvENA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedattributes)o.ExNA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(kvp.Value)) o.ExNA.Remove(otd);
																			else ((Extendedattributes)o.ExNA[otd]).Value = dvENA;
																		}
																		break;
																	case "DWADMIN.EXTENDEDDATETIMEATTRIBUTES":
																		DateTime? oldEDA = ((Extendedattributes)o.ExDA[otd]).Value as DateTime?;
																		DateTime? dvEDA = null;
																		if (!string.IsNullOrEmpty(kvp.Value)) dvEDA = GetDateTimeFromString(kvp.Value);
																		if (oldEDA != dvEDA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedattributes)o.ExDA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(kvp.Value)) o.ExDA.Remove(otd);
																			else ((Extendedattributes)o.ExDA[otd]).Value = dvEDA;
																		}
																		break;
																	case "DWADMIN.EXTENDEDCURRENCYATTRIBUTES":
																		double? oldECA = ((Extendedattributes)o.ExCA[otd]).Value as double?;
																		double? dvECA = null;
																		// The default decimal separator is the comma ','. 
																		// The default group separator (or thousands separator) is the dot '.'.
																		if (!string.IsNullOrEmpty(kvp.Value)) dvECA = clsHelper.ToDoubleDv(kvp.Value, this._activeUserSession, otd.Fieldformat);
																		if (oldECA != dvECA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedattributes)o.ExCA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(kvp.Value)) o.ExCA.Remove(otd);
																			else ((Extendedattributes)o.ExCA[otd]).Value = dvECA;
																		}
																		break;
																	case "DWADMIN.EXTENDEDBOOLATTRIBUTES":
																		bool? oldEBA = ((Extendedattributes)o.ExBA[otd]).Value as bool?;
																		bool? dvEBA = null;
																		if (!string.IsNullOrEmpty(kvp.Value)) dvEBA = Convert.ToBoolean(kvp.Value);
																		if (oldEBA != dvEBA)
																		{ // field value changed
																			isProfileDirty = true;
																			((Extendedattributes)o.ExBA[otd]).Value = null; // if we come to remove the field, it is already set to null => then the OBIE cannot handle update on null
																			if (string.IsNullOrEmpty(kvp.Value)) o.ExBA.Remove(otd);
																			else ((Extendedattributes)o.ExBA[otd]).Value = dvEBA;
																		}
																		break;
																}
															}
															else
															{
																// attributes are not present ==> create them
																switch (otd.Fieldtype.Table.ToUpper())
																{
																	case "DWADMIN.EXTENDEDSTRINGATTRIBUTES":
																		// no update allowed for empty values
																		string dvESA = kvp.Value;
																		// Strings are cut to 450 characters on SQL Server
																		// before they are stored, as in the update path.
																		if (!string.IsNullOrEmpty(dvESA))
																		{
																			// check the size to avoid exceptions for MSSQL due to length restriction
																			if ((session.Connection is SqlConnection) && (dvESA.Length > 450))
																			{
																				dvESA = CutStringToMaxLengthForMSSQL(kvp.Key, dvESA, batchImportEventLogger);
																			}

																			isProfileDirty = true;
																			o.ExSA.Add(otd, new Extendedstringattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = dvESA,
																			});
																		}
																		break;
																	case "DWADMIN.EXTENDEDTEXTATTRIBUTES":
																		// no update allowed for empty values
																		if (!string.IsNullOrEmpty(kvp.Value))
																		{
																			isProfileDirty = true;
																			o.ExTA.Add(otd, new Extendedtextattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = kvp.Value,
																			});
																		}
																		break;
																	case "DWADMIN.EXTENDEDNUMERICATTRIBUTES":
																		// no update allowed for empty values
																		if (!string.IsNullOrEmpty(kvp.Value))
																		{
																			isProfileDirty = true;
																			o.ExNA.Add(otd, new Extendednumericattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = Convert.ToInt32(kvp.Value),
																			});
																		}
																		break;
																	case "DWADMIN.EXTENDEDDATETIMEATTRIBUTES":
																		// no update allowed for empty values
																		if (!string.IsNullOrEmpty(kvp.Value))
																		{
																			isProfileDirty = true;
																			o.ExDA.Add(otd, new Extendeddatetimeattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = GetDateTimeFromString(kvp.Value),
																			});
																		}
																		break;
																	case "DWADMIN.EXTENDEDCURRENCYATTRIBUTES":
																		// no update allowed for empty values
																		if (!string.IsNullOrEmpty(kvp.Value))
																		{
																			isProfileDirty = true;
																			o.ExCA.Add(otd, new Extendedcurrencyattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = clsHelper.ToDoubleDv(kvp.Value, this._activeUserSession, otd.Fieldformat),
																			});
																		}
																		break;
																	case "DWADMIN.EXTENDEDBOOLATTRIBUTES":
																		// no update allowed for empty values
																		if (!string.IsNullOrEmpty(kvp.Value))
																		{
																			isProfileDirty = true;
																			o.ExBA.Add(otd, new Extendedboolattributes()
																			{
																				Object = o,
																				Objecttypedefinition = otd,
																				Value = Convert.ToBoolean(kvp.Value),
																			});
																		}
																		break;
																}
															}
														}
														else
														{
															// extended field variable is defined but not (yet) set up in the database.
															string msgValueNotFound = string.Format("Error: unknown field {0}.", kvp.Key);
															// The element continues after this error; only the
															// error count rises.
															batchImportEventLogger.Error("IMPORT", msgValueNotFound, objectId, null, null);
															result.ErrorCount++;
														}
													}
												}
											}
											// check if makes sense to perform some more actions, e.g. create a version with document
											BusinessConnector business = new BusinessConnector(new BusinessContext(session, _activeUserSession, caller: this));
											// The IF expression is evaluated against the object
											// with the new values already applied but not yet
											// saved.
											if (!String.IsNullOrEmpty(ifCondition) && skipReason != SkipElementReason.Condition)
											{
												var calc = business.AutoCalcProcessor(o);
												bool evaluated = calc.EvaluateBooleanExpression(ifCondition);
												if (!evaluated)
												{
													// A false condition returns from the unit of work
													// with oResult still null, so the save calls below
													// are not reached, no workflow or script runs, and
													// the descendants are skipped as Condition entries;
													// finally still moves the document file to backup.
													skipLevel = importLevel + 1;
													skipReason = SkipElementReason.Condition;
													string skipMsg = string.Format("{0}: entry {1} was skipped.", skipReason.ToString(), o.Name);
													batchImportEventLogger.Info("IMPORT", skipMsg, objectId, null);
													return;
												}
											}
											// Existing objects are write-locked before saving; the
											// lock is removed after the unit of work or in the
											// catch.
											if (o.Objectid > 0)
											{
												// write-lock the object
												ObjectBackgroundTask.AddWriteLock(this, o.Objectid);
											}

											// the files will be set by the document upload, if it is not skipped
											String strGuid = null;
											// Clear evicts every entity the session tracks,
											// including o, so o is handed to the business calls
											// below as a detached object.
											session.Clear();

											string docFileName = fiDocFile != null ? fiDocFile.Name : null;
											// Without the UpdateDocNewVersion bit no file name is
											// passed on, so neither SetObject nor the version step
											// below attaches the document.
											if (!updateMode.HasFlag(ObjectUpdateMode.UpdateDocNewVersion)) docFileName = null;
											// External "E" types are not passed to SetObject here:
											// when profile or parent changed, o itself becomes the
											// result. The single | evaluates both flags and gives
											// the same truth value as ||.
											if (ot.Typeidentifier.Equals("E", StringComparison.CurrentCultureIgnoreCase) && (isProfileDirty | isParentDirty))
											{
												// external update is done with object extended tables content
												// only force an update if the profile was changed
												// no versioning handling
												oResult = o;
											}
											else if (isNewObject || ((updateMode.HasFlag(ObjectUpdateMode.UpdateProperties)) && isProfileDirty))
											{
												// create a new object or save a changed one
												oResult = business.ObjectFunctions.SetObject(o, docFileName,
														strVersionComment, null, strVersionExtMetadata, null, out strGuid);

												// if not freshly create and update of version did not still create a new cache entry, then write-lock the object
												if (isNewObject && (this._xmlTemplateInstruction == null || !this._xmlTemplateInstruction.BaseObjectIsNew))
												{
													// A new object is locked only after SetObject
													// returns its id; for a template's new base object
													// no lock is added here.
													ObjectBackgroundTask.AddWriteLock(this, oResult.Objectid);
												}

												// create log entry
												string actionType = (isNewObject) ? "Import" : "Update";
												string debugMsg = string.Format("{0} successful: Type: {1}, Object-ID: {2}, Name: {3}",
														actionType, business.ObjectTypes.GetObjectType(oResult.Objecttype).Name, oResult.Objectid, oResult.Name);
												batchImportEventLogger.Info("IMPORT", debugMsg, oResult.Objectid, null);
											}
											else if (updateMode.HasFlag(ObjectUpdateMode.UpdateParent) && isParentDirty)
											{
												// With only the parent changed, SetParent moves the
												// object without rewriting its fields.
												List<int> lstObjectIds = new List<int>();
												lstObjectIds.Add(o.Objectid);
												business.ObjectFunctions.SetParent(this, lstObjectIds, o.Parentobject);
												oResult = o;

												// create log entry
												string actionType = "SetParent";
												string debugMsg = string.Format("{0} successful: Type: {1}, Object-ID: {2}, Name: {3}",
														actionType, business.ObjectTypes.GetObjectType(oResult.Objecttype).Name, oResult.Objectid, oResult.Name);
												batchImportEventLogger.Info("IMPORT", debugMsg, oResult.Objectid, null);
											}
											else if (!isProfileDirty && !isParentDirty)
											{
												// Nothing changed: the object is still used as the
												// result, so workflow, scripts and the level entry
												// proceed.
												oResult = o;
												string debugMsg = string.Format("No update needed: Type: {0}, Object-ID: {1}, Name: {2}",
														business.ObjectTypes.GetObjectType(oResult.Objecttype).Name, oResult.Objectid, oResult.Name);
												batchImportEventLogger.Info("IMPORT", debugMsg, oResult.Objectid, null);
											}
											// set the object id 
											objectId = oResult.Objectid;
											objName = oResult.Name;
											// get the version id, if there has been a new version set
											BusinessConnector essential = new BusinessConnector(session, this._activeUserSession);
											// A guid from SetObject means a version was already
											// created there, and its id is the object's latest
											// version.
											if (!String.IsNullOrEmpty(strGuid) && oResult.Latestversion.HasValue) versionId = oResult.Latestversion.Value;
											// set a new version
											if (updateMode.HasFlag(ObjectUpdateMode.UpdateDocNewVersion) && !String.IsNullOrEmpty(docFileName))
											{
												// if we already have a guid - the version has already been set
												if (String.IsNullOrEmpty(strGuid))
												{
													// set version
													versionId = essential.Versions.SetVersion(new Contract.Operations.Documents.SetVersion()
													{
														ObjectId = oResult.Objectid,
														VersionOriginalFilename = docFileName,
														VersionComment = strVersionComment,
														VersionExternalMetadata = strVersionExtMetadata,
														AppendToPrevious = blnVersionAppendToPrevious
													}, isNewObject, out strGuid);
												}

												// get the guid and get upload cache object
												string cacheKey = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(strGuid);
												// The upload object is removed from the cache once
												// taken, so a guid can be consumed only once.
												if (CacheHelper.Exists(cacheKey, "CACHEREGION_FILEUPLOAD"))
												{
													// get the upload object from cache
													standardUploadCacheObject = CacheHelper.Get<DocumentUploadCacheObject>(cacheKey, "CACHEREGION_FILEUPLOAD");
													CacheHelper.Remove(cacheKey, "CACHEREGION_FILEUPLOAD");
												}

												// The MD5 hash of the file is stored with the upload
												// object before ImportFile receives the file;
												// FileShare.ReadWrite lets it be read while others
												// hold the file open.
												if (standardUploadCacheObject != null)
												{
													// get the file hash 
													using (FileStream fileStream = new FileStream(fiDocFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
													{
														standardUploadCacheObject.FileHash = CryptoHelper.GetMD5HashFromStream(fileStream);
														fileStream.Close();
													}

													// import the file
													essential.DocumentUpload.ImportFile(fiDocFile.FullName, standardUploadCacheObject);

													// create log entry
													string debugMsg = string.Format("New document version created for {0}", o.Name);
													batchImportEventLogger.Info("IMPORT", debugMsg, oResult.Objectid, docFileName);
												}
												else
												{
													// we are in trouble - the upload guid does not exist => write an error log entry
													string msg = string.Format("Could not create new document version. Type: {0}, Object-ID: {1}, Name: {2}",
															business.ObjectTypes.GetObjectType(oResult.Objecttype).Name, oResult.Objectid, oResult.Name);
													batchImportEventLogger.Error("IMPORT", msg, oResult.Objectid, docFileName, "Upload cache object not found");
													result.ErrorCount++;
												}
											}
										}
										else
										{
											// we have an unknown object type name
											string errorMessage = string.Format("Error: object type {0} is unknown", strObjectType) +
												string.Format(" - Type: {0}, Object-ID: {1}, Name: {2}",
												strObjectType, objectId, objName);
											batchImportEventLogger.Error("IMPORT", errorMessage, objectId, null, null);
											// An unknown type name is handled without throwing: it
											// is logged, counted and its descendants are skipped.
											skipReason = SkipElementReason.Error;
											skipLevel = importLevel + 1;
											result.ErrorCount++;
										}
									}, IsolationLevel.ReadCommitted);
									// Post-processing needs a result object; when oResult is null,
									// as after an unknown type or a false IF, it is passed over
									// entirely.
									if (oResult != null)
									{
										// remove the write lock
										ObjectBackgroundTask.RemoveWriteLock(oResult.Objectid);
										if (!String.IsNullOrEmpty(strWorkflowName))
										{
											// Workflows start for new objects and, for existing
											// ones, only with the StartWorkflowOnUpdate bit.
											if (isNewObject || updateMode.HasFlag(ObjectUpdateMode.StartWorkflowOnUpdate))
											{
												UnitOfWorkHelpers.Run(_uow, (session) =>
												{
													BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, _batchImportSession, _importOperationMode);
													BusinessWorkflowConfiguration workflowConfiguration = new BusinessWorkflowConfiguration(new BusinessContext(session, _activeUserSession));
													int workflowModelId = 0;
													bool isWorkflowEnabled = false;
													try
													{
														// A non-numeric name is resolved through the
														// workflow configuration, which also reports whether
														// the model is enabled; a numeric id names the model
														// itself, and StartWorkflow reports a missing one.
														if (!int.TryParse(strWorkflowName, out workflowModelId))
														{
															workflowModelId = workflowConfiguration.GetWorkflowModelByNameForDvImport(strWorkflowName, out isWorkflowEnabled);
														}
														else
														{
															Data.Dal.Workflowmodel workflowModel = session.Get<Data.Dal.Workflowmodel>(workflowModelId);
															isWorkflowEnabled = workflowModel == null || workflowModel.Enabled;
														}
														if (isWorkflowEnabled)
														{
															// WORKFLOWVALUES is parsed into key/value pairs
															// passed as workflow properties; the workflow
															// receives the object and the version id, which is 0
															// when no version was created.
															List<dvObjectProperty> workflowProperties = new List<dvObjectProperty>();
															if (!String.IsNullOrEmpty(strWorkflowValues))
															{
																List<KeyValuePair<string, string>> workflowValues = clsHelper.ParseKeyValuePairsFromString(strWorkflowValues);
																foreach (KeyValuePair<string, string> workflowValue in workflowValues)
																{
																	workflowProperties.Add(new dvObjectProperty()
																	{
																		FieldName = workflowValue.Key,
																		FieldValueString = workflowValue.Value
																	});
																}
															}
															BusinessWorkflow businessWorkflow = new BusinessWorkflow(new BusinessContext(session, _activeUserSession));
															var workflow = businessWorkflow.StartWorkflow(workflowModelId, new List<Contract.WorkflowModel.WorkflowObject>()
															{
																new Contract.WorkflowModel.WorkflowObject()
																{
																	ObjectId = oResult.Objectid,
																	VersionId = versionId
																}
															}, workflowProperties, blnSkipStartingWhenRunningWorkflowExists);
															if (workflow != null)
															{
																// The workflow id is only noted here; its start
																// instruction is queued after the post-import script
																// and level bookkeeping.
																workflowIdToLaunch = workflow.Workflowid;
																string workflowMsg = string.Format("Workflow started: {0}", strWorkflowName);
																batchImportEventLogger.Info("IMPORT", workflowMsg, oResult.Objectid, null);
															}
															else
															{
																string workflowMsg = string.Format("Workflow skipped: {0}", strWorkflowName);
																batchImportEventLogger.Info("IMPORT", workflowMsg, oResult.Objectid, null);
															}
														}
														else
														{
															string workflowMsg = string.Format("Could not start workflow: {0}", strWorkflowName);
															batchImportEventLogger.Warn("IMPORT", workflowMsg, oResult.Objectid, null, "Workflow is disabled");
															// A disabled model is logged as a warning but
															// counted as an error.
															result.ErrorCount++;
														}
													}
													catch (WorkflowConfigurationException)
													{
														string workflowMsg = string.Format("Could not start workflow: {0}", strWorkflowName);
														batchImportEventLogger.Error("IMPORT", workflowMsg, oResult.Objectid, null, "Workflow model not found");
														result.ErrorCount++;
													}
													catch (RequiredFieldMissingException rfex)
													{
														string workflowMsg = string.Format("Could not start workflow: {0}. Details: {1}", strWorkflowName, rfex.Message);
														batchImportEventLogger.Error("IMPORT", workflowMsg, oResult.Objectid, null, "Workflow: required fields missing");
														result.ErrorCount++;
													}
													catch (WorkflowRuntimeException wrex)
													{
														string workflowMsg = string.Format("Could not start workflow: {0}. Details: {1}", strWorkflowName, wrex.Message);
														batchImportEventLogger.Error("IMPORT", workflowMsg, oResult.Objectid, null, "Workflow: runtime error");
														result.ErrorCount++;
													}
													catch (Exception wex)
													{
														string workflowMsg = string.Format("Could not start workflow: {0}. Details: {1}", strWorkflowName, wex.Message);
														batchImportEventLogger.Error("IMPORT", workflowMsg, oResult.Objectid, null, "Workflow: runtime error");
														result.ErrorCount++;
													}
												}, IsolationLevel.ReadCommitted);
											}
											else
											{
												_log.InfoFormat("Skipping start of workflow {0}", strWorkflowName);
											}
										}
										// The post-import script receives the final object and
										// version ids; changes it makes to the dictionary or path
										// are not read afterwards.
										if (!String.IsNullOrEmpty(postImportScript))
										{
											string docFilePath = fiDocFile != null ? fiDocFile.FullName : null;
											var logger = log4net.LogManager.GetLogger("DVBATCHIMPORTSCRIPTLOG");
											// specify some context parameters that shall be logged
											log4net.ThreadContext.Properties.Clear();
											if (this._importOperationMode == ImportOperationMode.BatchImport)
											{
												log4net.ThreadContext.Properties["BatchImportSessionId"] = _batchImportSession.Batchimportsessionid;
												log4net.ThreadContext.Properties["ScriptFile"] = postImportScript;
												log4net.ThreadContext.Properties["DocFile"] = docFilePath;
												log4net.ThreadContext.Properties["ObjectId"] = o.Objectid;
												log4net.ThreadContext.Properties["VersionId"] = versionId;
											}
											dvImportProcessResult scriptResult = BatchImportScriptCaller.CallScript(_activeUserSession, postImportScript, postImportScriptParams,
												_activeUserSession.Systemreference, oResult.Objectid, versionId, ot.Objecttypeid, ref docFilePath, pageCount, logger,
												ref dictFieldsAndValues, BatchImportScriptCaller.ScriptCallOrigin.PostImportScript);
											result.ErrorCount += scriptResult.ErrorCount;
											result.WarnCount += scriptResult.WarnCount;
										}
										// Nested elements read this id as their parent through
										// GetLevelParentID.
										lm.SetLevelObjectID(importLevel, oResult.Objectid);
										if (isLink) lastObjectId = oResult.Objectid;
										// Queued with low priority, so the workflow runs in the
										// background after this element.
										if (workflowIdToLaunch > 0)
										{
											WorkflowBackgroundTask.QueueWorkflowProcessInstruction(new WorkflowProcessInstruction()
											{
												InstructionType = WorkflowInstructionType.Start,
												Workflowid = workflowIdToLaunch,
												Currenttask = -1,
												Tasksystemstate = 0
											}, WorkflowBackgroundTask.WorkflowInstructionPriority.Low);
										}
										// Operation plugins of the object's system reference are
										// told about the finished upload only when ImportFile left
										// a result object on the upload object.
										if (standardUploadCacheObject != null && standardUploadCacheObject.ResultObject != null)
										{
											if (StaticObjects.OperationPluginInstances != null)
											{
												foreach (Contract.Plugins.OperationPlugin.IOperationPlugin statChangePlugin in
													StaticObjects.OperationPluginInstances.Values
														.Where(x => x.OperationPluginHost.OperationPluginConfiguration.Systemreference == o.Systemreference))
												{
													(statChangePlugin.OperationPluginHost as Plugins.OperationPlugin.OperationPluginHost)
															.OnDocumentUploadFinished(standardUploadCacheObject.ResultObject, standardUploadCacheObject.ResultVersion, standardUploadCacheObject.IsFirstVersion);
												}
											}
										}
										// process the xmlTemplate on the object
										// prevent recursion - this is important for xmlTemplate import
										if (!isProcessingXmlTemplateOnBaseObject && oResult != null && isProfileDirty | isNewObject)
										{
											// Because | binds tighter than &&, this reads as not
											// the template's base object, a result present, and
											// the object new or changed; such objects whose type
											// has an XML template get a nested processor run for
											// them.
											if ((!string.IsNullOrEmpty(ot.Xmltemplate)))
											{
												XmlTemplateProcessor.XmlTemplateProcessingInstruction instruction = new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
												{
													ObjectId = oResult.Objectid,
													ObjectTypeId = oResult.Objecttype,
													BaseObjectIsNew = isNewObject,
												};
												XmlTemplateProcessor processor = new XmlTemplateProcessor(_activeUserSession, instruction);
												processor.ProcessTemplates();
											}
										}
									}
								}
								catch (Exception ex)
								{
									// The error is logged in a unit of work of its own, and any
									// write lock on the found or created object is removed.
									string errMsg = string.Format("Error: {0}", ex.Message) +
										string.Format(" - Type: {0}, Object-ID: {1}, Name: {2}",
										strObjectType, objectId, objName);
									UnitOfWorkHelpers.Run(_uow, (session) =>
									{
										BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
										batchImportEventLogger.Error("IMPORT", errMsg, objectId, null, null);
									}, IsolationLevel.ReadUncommitted);
									skipReason = SkipElementReason.Error;
									skipLevel = importLevel + 1;
									result.ErrorCount++;
									// remove the write lock
									if (o != null) ObjectBackgroundTask.RemoveWriteLock(o.Objectid);
									if (oResult != null) ObjectBackgroundTask.RemoveWriteLock(oResult.Objectid);
								}
							}
							finally
							{
								// The background task is triggered whenever a result object
								// exists, even after a later failure.
								if (oResult != null)
								{
									ObjectBackgroundTask.TriggerObjectBackgroundTask();
								}
								// Refresh rereads the file state so a file no longer present is
								// not moved; a remaining file goes to backup whether the element
								// succeeded or failed.
								if (fiDocFile != null)
								{
									fiDocFile.Refresh();
									if (fiDocFile.Exists)
									{
										MoveDocFileToBackup(fiDocFile, _backupDirectory);
									}
								}
							}
						}
						else
						{
							// error: object is not defined as an object...
							string errMsg = string.Format("XML element contains no attributes", xtr.Name);
							// Object elements without attributes are errors, and their descendants
							// are skipped.
							UnitOfWorkHelpers.Run(_uow, (session) =>
							{
								BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
								batchImportEventLogger.Error("IMPORT", errMsg, 0, null, null);
							}, IsolationLevel.ReadUncommitted);
							skipReason = SkipElementReason.Error;
							skipLevel = importLevel + 1;
							result.ErrorCount++;
						}
						break;
						#endregion
					case ElementMode.Link:
						#region Handle the ELEMENT MODE: Link
						// A link attaches lastObjectId to its parent, found by loctype/locvalue
						// first and otherwise from the enclosing level; parent 10 and last object
						// 42 call SetObjectRelations(10, [42]).
						if (lastObjectId > 0)
						{
							IUnitOfWork linkUow = new UnitOfWork(null);
							UnitOfWorkHelpers.Run(linkUow, (session) =>
							{
								BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
								if (_importOperationMode == ImportOperationMode.BatchImport)
								{
									_activeUserSession = GetDvImportUserSession(oUserCreated);
								}
								int parentId = 0;

								BatchImportObjectLocator objectLocator = new BatchImportObjectLocator(new BusinessContext(session, _activeUserSession), _batchImportSession, _importOperationMode);
								if (!String.IsNullOrEmpty(strLocType) && !String.IsNullOrEmpty(strLocValue))
								{
									// loctype and locvalue are specified
									locTypeSearchResult = objectLocator.FindParent(strLocType, strLocValue);
									parentId = (locTypeSearchResult != null && locTypeSearchResult.ResultObject != null) ? locTypeSearchResult.ResultObject.Objectid : parentId;
								}
								if (parentId == 0) parentId = lm.GetLevelParentID(importLevel);

								if (parentId > 0)
								{
									List<int> newLinkIds = new List<int>();
									newLinkIds.Add(lastObjectId);
									BusinessObjectRelationFunctions businessObjectRelations = new BusinessObjectRelationFunctions(new BusinessContext(session, _activeUserSession));
									businessObjectRelations.SetObjectRelations(parentId, newLinkIds, "dvImport");
									// create log entry
									string debugMsg = string.Format("Created link from object ID {0} to object ID {1}", parentId, lastObjectId);
									batchImportEventLogger.Info("IMPORT", debugMsg, lastObjectId, null);
								}
								else
								{
									// error msg
									string errMsg = string.Format("Cannot create link for {0}. No parent object found.", xtr.Name);
									batchImportEventLogger.Warn("IMPORT", errMsg, lastObjectId, null, null);
									result.ErrorCount++;
								}
							}, IsolationLevel.ReadUncommitted);
						}
						else
						{
							// error msg
							string errMsg = "Cannot create link. No object id.";
							UnitOfWorkHelpers.Run(_uow, (session) =>
							{
								BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
								batchImportEventLogger.Warn("IMPORT", errMsg, lastObjectId, null, null);
							}, IsolationLevel.ReadUncommitted);
							result.ErrorCount++;
						}
						break;
						#endregion
					case ElementMode.Note:
						#region Handle the ELEMENT MODE: Note
						// handle notes
						int parentId2 = 0;
						IUnitOfWork noteUow = new UnitOfWork(_activeUserSession);
						try
						{
							UnitOfWorkHelpers.RunBusiness(noteUow, (_session, _business) =>
							{
								BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(_session, _batchImportSession, _importOperationMode);
								if (_importOperationMode == ImportOperationMode.BatchImport)
								{
									_activeUserSession = GetDvImportUserSession(oUserCreated);
								}

								BatchImportObjectLocator objectLocator = _business.BatchImportObjectLocator(_batchImportSession, _importOperationMode);
								if (!String.IsNullOrEmpty(strLocType) && !String.IsNullOrEmpty(strLocValue))
								{
									// loctype and locvalue are specified
									locTypeSearchResult = objectLocator.FindParent(strLocType, strLocValue);
									parentId2 = (locTypeSearchResult != null && locTypeSearchResult.ResultObject != null) ? locTypeSearchResult.ResultObject.Objectid : parentId2;
								}
								// Notes find their target object like links: loctype/locvalue
								// first, then the enclosing level's id.
								if (parentId2 == 0) parentId2 = lm.GetLevelParentID(importLevel);

								if (parentId2 > 0)
								{
									// save the note
									String strNoteText = dictFieldsAndValues.ContainsKey("TEXT") ? dictFieldsAndValues["TEXT"] : null;
									// The note text comes only from the TEXT attribute; an empty
									// text creates no note and is counted as an error.
									if (!String.IsNullOrEmpty(strNoteText))
									{   // this means that the note text has to be present for the operation to succeed
										_business.Notes.SetNote(new Notes()
										{
											Createdusername = _activeUserSession.Userloginname,
											Usercreated = _activeUserSession.User,
											Datecreated = DateTime.Now,
											Notestate = 0,
											Notetext = strNoteText,
											Object = parentId2
										});
										// create log entry
										string debugMsg = string.Format("Created note for object ID {0}", parentId2);
										batchImportEventLogger.Info("IMPORT", debugMsg, parentId2, null);
									}
									else
									{
										string debugMsg = string.Format("Skipped empty note text for object ID {0}.", parentId2);
										batchImportEventLogger.Warn("IMPORT", debugMsg, parentId2, null, null);
										result.ErrorCount++;
									}
								}
								else
								{ // error msg
									string errMsg = "Cannot create note. No parent object found.";
									batchImportEventLogger.Warn("IMPORT", errMsg, 0, null, null);
									result.ErrorCount++;
								}
							}, IsolationLevel.ReadUncommitted);
						}
						finally
						{
							// remove the write lock
							ObjectBackgroundTask.RemoveWriteLock(parentId2);
						}
						break;
						#endregion
					case ElementMode.DeleteLinks:
						#region Handle the ELEMENT MODE: DeleteLinks
						// handle delete links
						IUnitOfWork deleteLinksUow = new UnitOfWork(null);
						// DeleteLinks resolves its object like links and notes, then removes
						// relations in up to two passes chosen by deleteLinkMode.
						UnitOfWorkHelpers.Run(deleteLinksUow, (session) =>
						{
							BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
							if (_importOperationMode == ImportOperationMode.BatchImport)
							{
								_activeUserSession = GetDvImportUserSession(oUserCreated);
							}
							int parentId3 = 0;

							BatchImportObjectLocator objectLocator = new BatchImportObjectLocator(new BusinessContext(session, _activeUserSession), _batchImportSession, _importOperationMode);
							if (!String.IsNullOrEmpty(strLocType) && !String.IsNullOrEmpty(strLocValue))
							{
								// loctype and locvalue are specified
								locTypeSearchResult = objectLocator.FindParent(strLocType, strLocValue);
								parentId3 = (locTypeSearchResult != null && locTypeSearchResult.ResultObject != null) ? locTypeSearchResult.ResultObject.Objectid : parentId3;
							}
							if (parentId3 == 0) parentId3 = lm.GetLevelParentID(importLevel);

							if (parentId3 > 0)
							{
								// we need to know if there are more then 25 entries
								int count = 0;
								// pageIndex stays 0: each round deletes the first page of up to 25
								// links and fetches again, repeating while the reported count is
								// above zero.
								int pageIndex = 0;
								int pageSize = 25;
								BusinessObjectRelationFunctions objectRelations = new BusinessObjectRelationFunctions(new BusinessContext(session, _activeUserSession));

								// delete links from the object
								if (deleteLinkMode.HasFlag(DeleteLinkMode.DeleteLinksFromObject))
								{
									do
									{
										// fetch relations
										var relations = objectRelations.GetObjectRelations(new Contract.Operations.ObjectRelations.GetObjectRelations()
										{
											IncludeRealParentObject = false,
											ObjectId = parentId3,
											IncludeLinksFromObject = true,
											IncludeLinksToObject = false,
											PageNumber = pageIndex,
											PageSize = pageSize
										}, out count);
										var relationIds = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<int>>(relations);
										// if there are links => delete them
										if (relationIds.Count > 0)
										{
											objectRelations.DeleteObjectRelations(parentId3, relationIds);
											// log
											string msg = string.Format("Removed {0} links from object ID {1}", relationIds.Count, parentId3);
											batchImportEventLogger.Info("IMPORT", msg, lastObjectId, null);
										}
									} while (count > 0);
								}

								// delete links to the object
								if (deleteLinkMode.HasFlag(DeleteLinkMode.DeleteLinksToObject))
								{
									pageIndex = 0;
									count = 0;
									// Links to the object are removed one by one, each from its
									// source object with a list that holds only this object.
									var objectIds = new List<int>() { parentId3 };
									do
									{
										IList<Objects> relations = objectRelations.GetObjectRelations(new Contract.Operations.ObjectRelations.GetObjectRelations()
										{
											IncludeRealParentObject = false,
											ObjectId = parentId3,
											IncludeLinksFromObject = false,
											IncludeLinksToObject = true,
											PageNumber = pageIndex,
											PageSize = pageSize
										}, out count);
										var relationIds = StaticObjects.AutoMapperInstance.Map<IList<Objects>, List<int>>(relations);
										if (relationIds.Count > 0)
										{
											// we have to delete all links explicitly (deleting with empty list will only delete link to same parent)
											foreach (var relationId in relationIds)
											{
												objectRelations.DeleteObjectRelations(relationId, objectIds);
												string msg = string.Format("Removed 1 link from object ID {0}", parentId3);
												batchImportEventLogger.Info("IMPORT", msg, lastObjectId, null);
											}
										}
									} while (count > 0);
								}


							}
							else
							{
								// error msg
								string errMsg = string.Format("Cannot remove links for {0}. No parent object found.", xtr.Name);
								batchImportEventLogger.Warn("IMPORT", errMsg, lastObjectId, null, null);
								result.ErrorCount++;
							}
						}, IsolationLevel.ReadUncommitted);
						break;
						#endregion
				}

				// A parent found through loctype/locvalue that the locator reports as new or dirty
				// gets its XML template processed after the element, whatever the element kind.
				if (locTypeSearchResult != null && locTypeSearchResult.ResultObject != null && (locTypeSearchResult.IsNewObject || locTypeSearchResult.IsDirty))
				{
					XmlTemplateProcessor.XmlTemplateProcessingInstruction instruction = new XmlTemplateProcessor.XmlTemplateProcessingInstruction()
					{
						ObjectId = locTypeSearchResult.ResultObject.Objectid,
						ObjectTypeId = locTypeSearchResult.ResultObject.Objecttype,
						BaseObjectIsNew = locTypeSearchResult.IsNewObject,
					};
					XmlTemplateProcessor processor = new XmlTemplateProcessor(_activeUserSession, instruction);
					processor.ProcessTemplates();
				}

				// set xtr to next element, skip unnecessary no-element nodes
				do
				{
					// Moves on to the next start element for the next round, passing over end tags
					// and whitespace.
					blnStatus = xtr.Read();
				} while (blnStatus && !xtr.IsStartElement());
			}

			// return the result
			return result;
		}
		#endregion

		#region internal helper methods

		/// <summary>
		/// Without a user from obj.UserCreated, a SYSTEM session is built from the starter's system
		/// reference with the import group as both user and group; otherwise the user object
		/// supplies system reference, user id, parent group and login name. Both sessions are admin
		/// and run in the import context.
		/// </summary>
		private Usersessions GetDvImportUserSession(Objects oUserCreated)
		{
			if (oUserCreated == null)
			{
				return new Usersessions()
				{
					Systemreference = this._batchImportSession.Startedbyuser.Systemreference,
					User = this._batchImportSession.Batchimport.Systemreference.Importgroup,
					Usergroup = this._batchImportSession.Batchimport.Systemreference.Importgroup,
					Userloginname = "SYSTEM",
					IsAdmin = 1,
					UiCulture = Thread.CurrentThread.CurrentUICulture.Name,
					CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext,
					AllUserAndGroupIds = new List<int>(),
				};
			}
			else
			{
				return new Usersessions()
				{
					Systemreference = oUserCreated.Systemreference,
					User = oUserCreated.Objectid,
					Usergroup = oUserCreated.Parentobject,
					Userloginname = oUserCreated.Name,
					IsAdmin = 1,
					UiCulture = Thread.CurrentThread.CurrentUICulture.Name,
					CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext,
					AllUserAndGroupIds = new List<int>(),
				};
			}
		}

		private Objects GetUserCreated(String userName)
		{
			Objects user = null;

			// Empty names and "SYSTEM" in any case return null without a lookup, which selects the
			// default session.
			if (String.IsNullOrEmpty(userName) || userName.ToUpper() == "SYSTEM")
			{
				return null;
			}
			else
			{
				// check if the user exists, then set the user session used from the object 
				IUnitOfWork uow = new UnitOfWork(null);
				UnitOfWorkHelpers.Run(uow, session =>
				{
					UserManagement.BusinessUserManagement business =
							new UserManagement.BusinessUserManagement(session);
					// The lookup is limited to the batch import's system reference; a null result
					// means the user was not found there.
					user = business.GetUser(this._batchImportSession.Batchimport.Systemreference.Systemreferenceid, userName);
				}, IsolationLevel.ReadUncommitted);
				return user;
			}
		}

		/// <summary>
		/// Handles percent variables	
		/// </summary>
		private string ReplacePercentVariables(string fieldName, string inputString, FileInfo fiDocFile, string objectType, BatchImportEventLogger batchImportEventLogger)
		{
			// Tokens are replaced case-sensitively, so "%FN%" stays as written.
			string strReturn = inputString;

			// object type
			if (!String.IsNullOrEmpty(objectType))
			{
				strReturn = strReturn.Replace("%ot%", objectType);    // no current standard variable
			}

			// doc file
			if (fiDocFile != null)
			{
				// For C:\imp\scan01.pdf, %fp% becomes "C:\imp\", %fn% "scan01" and %fx% ".pdf",
				// the extension including its dot.
				int newLen = fiDocFile.Name.Length - fiDocFile.Extension.Length;
				string strDocFileName = fiDocFile.Name.Remove(newLen, fiDocFile.Extension.Length);    // no file extension
				int fileNameLength = fiDocFile.FullName.Length - fiDocFile.Name.Length;
				string strDocFilePath = fiDocFile.FullName.Remove(fileNameLength, fiDocFile.Name.Length);    // no file name

				strReturn = strReturn.Replace("%fp%", strDocFilePath);
				strReturn = strReturn.Replace("%fn%", strDocFileName);
				strReturn = strReturn.Replace("%fx%", fiDocFile.Extension);
			}
			else
			{
				strReturn = strReturn.Replace("%fp%", "");
				strReturn = strReturn.Replace("%fn%", "");
				strReturn = strReturn.Replace("%fx%", "");
			}

			// import file
			if (_dvImportFile != null)
			{
				// Without an import file, as with the constructors taking a user session, %ip%,
				// %in% and %ix% stay in the text.
				int newLen = _dvImportFile.Name.Length - _dvImportFile.Extension.Length;
				string strImportFileName = _dvImportFile.Name.Remove(newLen, _dvImportFile.Extension.Length);    // no file extension
				int fileNameLength = _dvImportFile.FullName.Length - _dvImportFile.Name.Length;
				string strImportFilePath = _dvImportFile.FullName.Remove(fileNameLength, _dvImportFile.Name.Length);    // no file name

				strReturn = strReturn.Replace("%ip%", strImportFilePath);
				strReturn = strReturn.Replace("%in%", strImportFileName);
				strReturn = strReturn.Replace("%ix%", _dvImportFile.Extension);
			}

			// send date and time
			strReturn = strReturn.Replace("%ds%", DateTime.Now.ToShortDateString());
			// Dates and times come from the local clock formatted with the thread's current
			// culture, so the output depends on the server locale.
			strReturn = strReturn.Replace("%dl%", DateTime.Now.ToLongDateString());
			strReturn = strReturn.Replace("%dy%", DateTime.Now.Year.ToString());
			strReturn = strReturn.Replace("%ts%", DateTime.Now.ToShortTimeString());
			strReturn = strReturn.Replace("%tl%", DateTime.Now.ToLongTimeString());

			// importing user
			if (_activeImportUser != null)
			{
				// The batch import user comes first and the session is the fallback; with neither,
				// %un% and %ui% stay unchanged.
				strReturn = strReturn.Replace("%un%", _activeImportUser.Username);
				strReturn = strReturn.Replace("%ui%", _activeImportUser.Batchimportuserid.ToString());
			}
			else if (_activeUserSession != null)
			{
				strReturn = strReturn.Replace("%un%", _activeUserSession.Userloginname);
				strReturn = strReturn.Replace("%ui%", _activeUserSession.User.ToString());
			}
			return strReturn;
		}

		/// <summary>
		/// Prevents insert errors since the size limit for string fields in MSSQL 
		/// is 900 bytes, which is about 450 chars
		/// </summary>
		private string CutStringToMaxLengthForMSSQL(string fieldName, string fieldValue, BatchImportEventLogger batchImportEventLogger)
		{
			// The warning includes the full value before it is cut.
			string msg = string.Format("Cutting long string value in field {0} to 450 chars: {1}", fieldName, fieldValue);
			batchImportEventLogger.Warn("IMPORT", msg, 0, null, "Field length exceeded");
			// Callers invoke this only for values longer than 450 characters, so Substring stays
			// within the string; a 600-character value keeps its first 450.
			fieldValue = fieldValue.Substring(0, 450);
			return fieldValue;
		}

		/// <summary>
		/// Handles date conversion
		/// </summary>
		private DateTime GetDateTimeFromString(string sDtValue)
		{
			// The compact eight-digit year, month, day form is tried first with the invariant
			// culture; anything else goes to Convert.ToDateTime with the current culture, and a
			// failure becomes an ApplicationException that aborts the current object element.
			DateTime dtReturn;
			if (!DateTime.TryParseExact(sDtValue, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtReturn))
			{
				try
				{
					dtReturn = Convert.ToDateTime(sDtValue);
				}
				catch
				{
					string errMsg = string.Format("Could not parse date value {0}", sDtValue);
					throw new ApplicationException(errMsg);
				}
			}
			return dtReturn;
		}

		/// <summary>
		/// Count the number of pages for Tiff-images and PDFs.
		/// </summary>
		private int GetPageCount(FileInfo fiDocFile)
		{
			// Missing files count as 0 pages without a log entry.
			if (fiDocFile == null || !fiDocFile.Exists) return 0;
			// ".pdf" becomes "PDF"; only PDF and TIF are counted, so a ".tiff" file yields 0.
			string strExt = fiDocFile.Extension.ToUpper().Trim('.');
			try
			{
				if (strExt == "PDF")
				{
					return Helper.PdfHelper.GetPageCount(fiDocFile.FullName);
				}
				else if (strExt == "TIF")
				{
					return Helper.TifHelper.GetPageCount(fiDocFile.FullName);
				}
				return 0;
			}
			catch(Exception ex)
			{
				string errMsg = string.Format("Error trying to count pages of file {0}", fiDocFile.FullName);
				UnitOfWorkHelpers.Run(_uow, (session) =>
				{
					BatchImportEventLogger batchImportEventLogger = new BatchImportEventLogger(session, this._batchImportSession, this._importOperationMode);
					batchImportEventLogger.Warn("IMPORT", errMsg, 0, fiDocFile.Name, ex.Message);
				}, IsolationLevel.ReadUncommitted);
				return 0;
			}
		}

		/// <summary>
		/// Checks whether the given path lies within the given directory
		/// </summary>
		private static bool IsPathInsideDirectory(string path, string directory)
		{
			// Both paths are made absolute, resolving ".." segments, before they are compared.
			string baseDir = Path.GetFullPath(directory);
			// The trailing separator keeps a sibling folder from matching: without it
			// "C:\import2\a.pdf" would start with "C:\import".
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				baseDir += Path.DirectorySeparatorChar;
			}
			// The prefix comparison ignores case.
			return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Moves the specified file to the backup directory
		/// </summary>
		/// <param name="docFile"></param>
		private string MoveDocFileToBackup(FileInfo docFile, DirectoryInfo backupDirectory)
		{
			// The backup copy keeps the file's own name, and the folder is created on first use.
			string strBackupFilePath = Path.Combine(backupDirectory.FullName, docFile.Name);

			if (!backupDirectory.Exists)
			{
				backupDirectory.Create();
			}
			// MoveTo also points docFile at its new location, so later checks on it refer to the
			// backup copy.
			docFile.MoveTo(strBackupFilePath);

			return docFile.Name;
		}
		#endregion
	}
}
