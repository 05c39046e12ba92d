/*
 * Settings for one script: a name, a description, an enabled flag, a condition, script code or a
 * script file, and whether it runs per document or per page. As in the other named settings
 * classes, only Name raises PropertyChanged, and it does so on every assignment. ToString returns
 * "Script" when the name is null or empty.
 */
using cyravik.Contract.Documentation;
using System.ComponentModel;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class ScriptSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// The members have no explicit numbers, so PerDocument is 0 and is the ScriptType of a new
		/// instance. Inserting a member before PerPage would shift the stored number of PerPage.
		/// </summary>
		public enum AutoProfilerScriptType
		{
			PerDocument,
			PerPage
		}


		private string _name = null;

		public ScriptSettings()
		{
		}

        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
			}
		}

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Description { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool Enabled { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Condition { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string ScriptCode { get; set; }

		/// <summary>
		/// ScriptCode and ScriptFile are independent properties; nothing here makes one exclude the
		/// other.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string ScriptFile { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public AutoProfilerScriptType ScriptType { get; set; }

		public override string ToString()
		{
			if (string.IsNullOrEmpty(Name))
				return "Script";
			else
				return Name;
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
