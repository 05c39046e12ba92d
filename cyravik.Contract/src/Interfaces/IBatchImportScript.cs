/*
 * A batch import script has a settable host and is run through RunScript. Its docFilename is
 * passed by ref, so any new name the script assigns reaches the caller.
 */
using System.Collections.Generic;

namespace cyravik.Contract.Interfaces
{
	public interface IBatchImportScript
	{
		IBatchImportScriptHost BatchImportScriptHost { get; set; }

		void RunScript(int objectId, int versionId, ref string docFilename, int pageCount, Dictionary<string, string> fieldValues);
	}
}
