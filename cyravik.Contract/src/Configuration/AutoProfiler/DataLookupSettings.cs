/*
 * Describes one data lookup: a connection string, fetch and update statements, a condition, and
 * whether it runs per page or per document. It implements INotifyPropertyChanged, but only the
 * Name setter raises PropertyChanged; the other properties are auto-properties that raise nothing.
 * ToString supplies a display label.
 */
using System.ComponentModel;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class DataLookupSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// PerPage is 0, so an unset DataLookupType reads as PerPage.
		/// </summary>
		public enum AutoProfilerDataLookupType
		{
			PerPage,
			PerDocument
		}

		public DataLookupSettings() { }

		private string _name;

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica, SubIndex = true)]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				// Checking for null first avoids a NullReferenceException when no handler is
				// attached, since the event field starts as null. The event fires on every
				// assignment, even when the new value equals the old one.
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Name"));
				}
			}
		}

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Description { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool Enabled { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Condition { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.SQLString, Font = DocumentationFont.Helvetica)]
		public string ConnectionString { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.XML, Font = DocumentationFont.Helvetica)]
		public string DataFetchStatement { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.XML, Font = DocumentationFont.Helvetica)]
		public string DataUpdateStatement { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public bool LogWarningForNoResults { get; set; }

		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public AutoProfilerDataLookupType DataLookupType { get; set; }

		public override string ToString()
		{
			// For example, a Name of null or "" gives the label "DataLookup", while "Customers" is
			// returned unchanged.
			if (string.IsNullOrEmpty(this.Name))
				return "DataLookup";

			return this.Name;
		}

		public event PropertyChangedEventHandler PropertyChanged = null;
	}
}
