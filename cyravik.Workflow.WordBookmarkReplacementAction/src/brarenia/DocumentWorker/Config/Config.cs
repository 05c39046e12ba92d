/*
 * Defines the job description that is serialized to JSON for the external document worker, the
 * bookmark and text entries it carries, and the enums for field kinds, output formats and the
 * worker's exit codes. Each entry derives from dvObjectProperty. Each entry resolves its
 * brareniaFieldType from an explicitly set value, or else from the one-letter FieldType code it
 * inherits.
 */
using cyravik.Contract.Common;
using ServiceStack;
using System.Collections.Generic;

namespace brarenia.DocumentWorker.Config
{
	/// <summary>
	/// brareniaDocumentWorkerValues wird als ServiceStack-JSON serialisiert
	/// </summary>
	public class brareniaDocumentWorkerValues
	{
		/// <summary>
		/// Written to the job file consumed by brarenia.DocumentWorker, so names and types must
		/// stay in step with that tool.
		/// </summary>
		public string OutputFileName { get; set; }

		public string InputFile { get; set; }

		public brareniaOutPutFileType FileType { get; set; }

		public List<brareniaBookmarkValue> Bookmarks { get; set; }

		public bool ReplaceBookmarkHeader { get; set; } = false;

		public bool ReplaceBookmarkBody { get; set; } = false;

		public bool ReplaceBookmarkFooter { get; set; } = false;

		public List<brareniaTextValues> TextValues { get; set; }

		public bool ReplaceTextHeader { get; set; } = false;

		public bool ReplaceTextBody { get; set; } = false;

		public bool ReplaceTextFooter { get; set; } = false;

		public string DocumentTitle { get; set; }

		/// <summary>
		/// Serializes with ServiceStack; ToClass reads the same format back through FromJson.
		/// </summary>
		public string ToJsonString()
		{
			return this.ToJson<brareniaDocumentWorkerValues>();
		}

		public static brareniaDocumentWorkerValues ToClass(string json)
		{
			return (brareniaDocumentWorkerValues)json.FromJson<brareniaDocumentWorkerValues>();
		}
	}

	public class brareniaBookmarkValue : dvObjectProperty
    {
		public string ValueImage { get; set; }

		/// <summary>
		/// Starts as brareniaFieldType.empty, the enum's zero value, so a new entry uses the
		/// FieldType fallback until a type is assigned.
		/// </summary>
		brareniaFieldType brareniaFieldType;

		public brareniaFieldType BrareniaFieldType
		{
			get
			{
				// An explicitly set type wins; otherwise the one-letter code is mapped, e.g.
				// FieldType "C" gives currency, while "I", any other letter or null falls through
				// to strings.
				if (brareniaFieldType != brareniaFieldType.empty)
					return brareniaFieldType;
				else
				{
					switch (FieldType)
					{
						case "S":
							return brareniaFieldType.strings;
						case "N":
							return brareniaFieldType.number;
						case "B":
							return brareniaFieldType.boolean;
						case "C":
							return brareniaFieldType.currency;
						case "D":
							return brareniaFieldType.dateTime;
						default:
							return brareniaFieldType.strings;
					}
				}
			}
			set
			{
				brareniaFieldType = value;
			}
		}
	}

	/// <summary>
	/// Same type fallback as brareniaBookmarkValue, used for plain text replacement entries.
	/// </summary>
	public class brareniaTextValues : dvObjectProperty
	{
		brareniaFieldType brareniaFieldType;

		public brareniaFieldType BrareniaFieldType
		{
			get
			{
				// Same rule as for bookmarks: a set type wins, else "S", "N", "B", "C" and "D" map
				// and everything else becomes strings.
				if (brareniaFieldType != brareniaFieldType.empty)
					return brareniaFieldType;
				else
				{
					switch (FieldType)
					{
						case "S":
							return brareniaFieldType.strings;
						case "N":
							return brareniaFieldType.number;
						case "B":
							return brareniaFieldType.boolean;
						case "C":
							return brareniaFieldType.currency;
						case "D":
							return brareniaFieldType.dateTime;
						default:
							return brareniaFieldType.strings;
					}
				}
			}
			set
			{
				brareniaFieldType = value;
			}
		}
	}

	/// <summary>
	/// empty has to stay first: as value zero it is the default of the backing fields, which the
	/// getters treat as not set.
	/// </summary>
	public enum brareniaFieldType
	{
		empty,
		number,
		dateTime,
		currency,
		boolean,
		picture,
		strings
	}

	public enum brareniaOutPutFileType
	{
		Default,
		DOCX,
		DOC,
		HTML,
		PDF
	}

	public enum brareniaInputFileType
	{
		DOCX,
		DOC
	}

	/// <summary>
	/// Process exit codes of the worker; DocumentWorkerCaller puts the name of a defined nonzero
	/// code into its exception text, e.g. -8 reads InputfileWasNotFound.
	/// </summary>
	public enum brareniaReturnValues
	{
		ErrorCreateOutputFile = -11,
		ErrorOnRepalceBookmarks = -10,
		ErrorOnRepalceText = -9,
		InputfileWasNotFound = -8,
		ErrorOnCreateDocumentServer = -7,
		DeserializeFromString = -6,
		Error = -5,
		JsonFileEmpty = -4,
		JsonFileNotRead = -3,
		JsonFileNotFound = -2,
		NoStartparamerter = -1,
		OK = 0
	}
}
