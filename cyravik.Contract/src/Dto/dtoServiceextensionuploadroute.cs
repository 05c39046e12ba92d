using cyravik.Contract.Configuration.AutoProfiler;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// Marked with both DataContract and Serializable. DataContractSerializer uses only the
	/// DataMember properties, while serializers that honour Serializable work on fields instead.
	/// </summary>
	[DataContract]
	[System.Serializable]
	public class dtoServiceextensionuploadroute
	{
		/// <summary>
		/// Gets or sets the value for SERVICEEXTENSIONNAME.
		/// </summary>
		[DataMember(Order = 10)]
		public string ServiceExtensionName { get; set; }

		/// <summary>
		/// Gets or sets the value for UPLOADROUTE.
		/// </summary>
		[DataMember(Order = 11)]
		public string UploadRoute { get; set; }

		/// <summary>
		/// Gets or sets the value for COMMANDTEXT.
		/// </summary>
		[DataMember(Order = 12)]
		public string CommandText { get; set; }

		/// <summary>
		/// Gets or sets the value for COMMANDTITLE.
		/// </summary>
		[DataMember(Order = 13)]
		public string CommandTitle { get; set; }

		/// <summary>
		/// Gets or sets the value for COMMANDDESCRIPTION.
		/// </summary>
		[DataMember(Order = 14)]
		public string CommandDescription { get; set; }

		/// <summary>
		/// Gets or sets the value for SCANFILETYPES.
		/// </summary>
		[DataMember(Order = 15)]
		public int ScanFileTypes { get; set; }

		/// <summary>
		/// Gets or sets the value for BARCODESETTINGS.
		/// </summary>
		[DataMember(Order = 16)]
		public BarcodeParserSettings BarcodeSettings { get; set; }

		/// <summary>
		/// Gets or sets the value for BARCODEOBJECTTYPE.
		/// </summary>
		[DataMember(Order = 17)]
		public int BarcodeObjecttype { get; set; }

		/// <summary>
		/// Gets or sets the value for BARCODEOBJECTTYPEDEFINITION.
		/// </summary>
		[DataMember(Order = 18)]
		public int BarcodeObjecttypeDefintion { get; set; }

		/// <summary>
		/// Gets or sets the value for BARCODEDISPLAYPATHSELECTOR.
		/// </summary>
		[DataMember(Order = 19)]
		public string BarcodeDisplayPathSelector { get; set; }

		/// <summary>
		/// Gets or sets the value for BARCODEFIELDNAME.
		/// </summary>
		[DataMember(Order = 20)]
		public string BarcodeFieldName { get; set; }
	}
}
