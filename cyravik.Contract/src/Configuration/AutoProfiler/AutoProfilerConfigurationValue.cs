/*
 * Stores one key, value and description triple for the configuration values list; CfgKey is the
 * only property here documented with the SQLString value type and the only one that sets
 * StartNewTable.
 */
using System;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class AutoProfilerConfigurationValue
	{
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.SQLString, Font = DocumentationFont.Helvetica, StartNewTable = true)]
		public string CfgKey { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string CfgValue { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string CfgDescription { get; set; }
	}
}
