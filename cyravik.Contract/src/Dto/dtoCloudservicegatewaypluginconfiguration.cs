using cyravik.Contract.Documentation;
using ServiceStack;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// Represents a columnar query result set for the CLOUDSERVICEGATEWAYPLUGINCONFIGURATION table.
	/// </summary>
	[DataContract]
	public class dtoCloudservicegatewaypluginconfiguration
	{
		/// <summary>
		/// Gets or sets the value for CONFIGURATIONID.
		/// </summary>
		[DataMember(Order = 10)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int Configurationid { get; set; }

		/// <summary>
		/// Gets or sets the value for SYSTEMREFERENCE.
		/// </summary>
		[DataMember(Order = 11)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int Systemreference { get; set; }

		/// <summary>
		/// Gets or sets the value for SYSTEMALIAS.
		/// </summary>
		[DataMember(Order = 12)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Systemalias { get; set; }

		/// <summary>
		/// Gets or sets the value for SYSTEMNAME.
		/// </summary>
		[DataMember(Order = 13)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Systemname { get; set; }

		/// <summary>
		/// Gets or sets the value for CLOUDSERVICEGATEWAYPLUGINCLASS.
		/// </summary>
		[DataMember(Order = 14)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Cloudservicegatewaypluginclass { get; set; }

		/// <summary>
		/// Gets or sets the value for CLOUDSERVICEGATEWAYPLUGINNAME.
		/// </summary>
		[DataMember(Order = 15)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Cloudservicegatewaypluginname { get; set; }

		/// <summary>
		/// Gets or sets the value for CLOUDSERVICEGATEWAYPLUGINDESCRIPTION.
		/// </summary>
		[DataMember(Order = 16)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Cloudservicegatewayplugindescription { get; set; }

		/// <summary>
		/// Gets or sets the value for CONFIGURATION.
		/// </summary>
		[DataMember(Order = 17)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Configuration { get; set; }

		/// <summary>
		/// Gets or sets the value for ISACTIVE.
		/// </summary>
		[DataMember(Order = 18)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int Isactive { get; set; }

		/// <summary>
		/// Gets or sets the value for POSITION.
		/// </summary>
		[DataMember(Order = 19)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public int Position { get; set; }

		/// <summary>
		/// Gets or sets the value for DISPLAYNAME.
		/// </summary>
		[DataMember(Order = 20)]
		[Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
		public string Displayname { get; set; }
	}
}
