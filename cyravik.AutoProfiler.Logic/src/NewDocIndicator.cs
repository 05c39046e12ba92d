/*
 * Decides when a new target document starts by tracking configured indicator fields from page to
 * page. The constructor turns the indicator setting into field entries, each with an optional
 * regex. SetValue records indicator values found on the current page, StartNewPage copies them as
 * the previous page's values, and IsNewDoc compares current values with previous ones. IsNewDoc
 * returns false until StartNewPage has run once, because the old values stay null until then.
 */
#region using
using cyravik.Contract.Configuration.AutoProfiler;
using log4net;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
#endregion

namespace cyravik.AutoProfiler.Logic
{
	public class NewDocIndicator
	{
        #region private members
        public struct NewDocIndicatorSettings
		{
			public string FieldName;
			public Regex ProcessingRegex;
		}
		Dictionary<String, String> _oldValues = null;
		Dictionary<String, String> _newValues = null;
		bool _ndiSetOnCurrentPage = false;
		List<NewDocIndicatorSettings> _ndiSettingsList = null;
		private static readonly ILog _log = LogManager.GetLogger("AUTOPROFILER");
		private AutoProfilerSettings _apSettings = null;
		#endregion

		public NewDocIndicator(AutoProfilerSettings apSettings)
		{
			_apSettings = apSettings;
			_ndiSettingsList = new List<NewDocIndicatorSettings>();
			if (!String.IsNullOrEmpty(apSettings.NewDocIndicator))
			{
				// Each entry is split on ',' or ';' and may carry a trailing "::regex". For
				// example "INVNO::(\d+)" gives field INVNO and regex (\d+), and the regex's first
				// group becomes the stored value.
				foreach(string str in apSettings.NewDocIndicator.Split(new char[] { ',', ';' }))
				{
					NewDocIndicatorSettings ndi = new NewDocIndicatorSettings();
					ndi.FieldName = str;
					ndi.ProcessingRegex = null;
					// Subsequent characters ::(PROCESSING REGEX) (M2 contract import) - added 2014-08-06
					int ppos = str.IndexOf("::");
					// A leading "::" (ppos 0) or nothing after "::" leaves the whole entry,
					// separator included, as the field name with no regex.
					if (ppos > 0 && str.Length > ppos + 2)
					{
						ndi.ProcessingRegex = new Regex(ndi.FieldName.Substring(ppos + 2), RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
						ndi.FieldName = ndi.FieldName.Substring(0, ppos);
					}
					_ndiSettingsList.Add(ndi);
				}
			}
			_newValues = new Dictionary<string, string>();
		}

		public void SetValue(String fieldname, String fieldvalue)
		{
			foreach (NewDocIndicatorSettings item in _ndiSettingsList)
			{
				// Only the configured name is upper-cased, so a field matches only when the caller
				// passes an upper-case name.
				if (item.FieldName.ToUpper() == fieldname)
				{
					this._ndiSetOnCurrentPage = true;
					if (item.ProcessingRegex == null)
					{
						this._newValues[fieldname] = fieldvalue;
					}
					else
					{
						// regex processing on value
						this._newValues[fieldname] = clsHelper.ProcessRegex(item.ProcessingRegex, fieldvalue);
					}
				}
			}
		}

		public void StartNewPage()
		{
			this._oldValues = new Dictionary<string, string>(_newValues);
			this._ndiSetOnCurrentPage = false;
		}

		public bool IsNewDoc
		{
			get
			{
				if (_oldValues == null || _newValues == null)
					return false;
				// The first key that is new or has changed wins. _newValues is then cut down to
				// that one pair, so later comparisons use only that field.
				foreach (var item in _newValues.Keys)
				{
					string fn = item as string;
					if (_oldValues.ContainsKey(fn) == false)
					{
						string fv = _newValues[fn];
						_newValues.Clear();
						_newValues[fn] = fv;
						_log.DebugFormat("NewDocIndicator: Starting new target document. Condition: {0}={1}", fn, fv);
						return true;
					}
					else
					{
						// With StartNewDocWhenSameFieldValueAppears, an unchanged value also
						// starts a new document, but only if SetValue hit an indicator since the
						// last StartNewPage.
						if (_newValues[fn].Equals(_oldValues[fn]) == false)
						{
							string fv = _newValues[fn];
							_newValues.Clear();
							_newValues[fn] = fv;
							_log.DebugFormat("NewDocIndicator: Starting new target document. Condition: {0}={1}", fn, fv);
							return true;
						}

						// 2016-11-07: Optional similar behavior: Start a new target document when same value appears again
						if (_newValues[fn].Equals(_oldValues[fn]) && _apSettings.StartNewDocWhenSameFieldValueAppears && _ndiSetOnCurrentPage == true)
						{
							string fv = _newValues[fn];
							_newValues.Clear();
							_newValues[fn] = fv;
							_log.DebugFormat("NewDocIndicator: Starting new target document. Condition: {0}={1} [un-changed value]", fn, fv);
							return true;
						}
					}
				}
				return false;
			}
		}

		public int IndicatorCount
		{
			get
			{
				return _ndiSettingsList.Count;
			}
		}
	}
}
