/*
 * Settings for one import template: a name, a description, an enabled flag, an XML condition and
 * XML content. Each property carries a Documentation attribute for rendering as a table entry.
 * Only Name raises PropertyChanged, so listeners see renames but not changes to the other
 * properties. ToString falls back to "AutoProfiler" when the name is null or empty.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Documentation;
using System;
using System.ComponentModel;
using ServiceStack;
using System.Xml.XPath;
using System.Xml.Serialization;
using ServiceStack.Text;

namespace cyravik.Contract.Configuration.AutoProfiler
{
	public class ImportTemplateSettings : INotifyPropertyChanged
	{
		private string _name = null;



		public ImportTemplateSettings()
		{
		}

		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text, SubIndex = true)]
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				// The event is raised on every assignment, even when the new value equals the old
				// one.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
			}
		}
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public string Description { get; set; }


		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
		public bool Enabled { get; set; }


		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.XML)]
		public string Condition { get; set; }



		/// <summary>
		/// WrapRow is set only on this property among the documented ones.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.XML, WrapRow = true)]
		public string XmlContent { get; set; }



		public override string ToString()
		{
			if (string.IsNullOrEmpty(Name))
				return "AutoProfiler";
			else
				return Name;
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
