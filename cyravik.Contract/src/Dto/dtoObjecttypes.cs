/*
 * Describes an object type as a data contract: names, description, icons in several sizes, allowed
 * parent types, defaults, an XML template, a retention class, pre- and post-import script
 * settings, update-key settings, and version and maintenance options.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoObjecttypes {
		[DataMember(Order = 1)]
		public int Objecttypeid { get; set; }
		[DataMember(Order = 2)]
		public string Name { get; set; }
		/// <summary>
		/// Displayname has Order 28, the highest in the class, so it serializes last, after
		/// Submaintenanceonobjectchange (27), even though it is declared third.
		/// </summary>
		[DataMember(Order = 28)]
		public string Displayname { get; set; }
		[DataMember(Order = 3)]
		public string Internalname { get; set; }
		[DataMember(Order = 4)]
		public string Description { get; set; }
		/// <summary>
		/// The icon members are byte arrays, which DataContractSerializer writes as base64 text. A
		/// null array stays null and does not become an empty array.
		/// </summary>
		[DataMember(Order = 5)]
		public byte[] Icon { get; set; }
		[DataMember(Order = 6)]
		public byte[] Iconselected { get; set; }
		/// <summary>
		/// Allowedparenttypes and Updatekeyfields are single strings, so any list structure inside
		/// them is handled by the code that reads them.
		/// </summary>
		[DataMember(Order = 7)]
		public string Allowedparenttypes { get; set; }
		[DataMember(Order = 8)]
		public string Typeidentifier { get; set; }
		[DataMember(Order = 9)]
		public int? View { get; set; }
		[DataMember(Order = 10)]
		public int? Defaultparent { get; set; }
		[DataMember(Order = 11)]
		public bool? Fulltextindexed { get; set; }
		[DataMember(Order = 12)]
		public string Predefineddescription { get; set; }
		[DataMember(Order = 13)]
		public string Defaultdescription { get; set; }
		[DataMember(Order = 14)]
		public bool? Descriptionlookup { get; set; }
		[DataMember(Order = 15)]
		public string Xmltemplate { get; set; }
		[DataMember(Order = 16)]
		public int Typehidden { get; set; }
		[DataMember(Order = 17)]
		public string Retentionclass { get; set; }
		[DataMember(Order = 18)]
		public string Preimportscriptfile { get; set; }
		[DataMember(Order = 19)]
		public string Preimportscriptcode { get; set; }
		[DataMember(Order = 20)]
		public string Postimportscriptfile { get; set; }
		[DataMember(Order = 21)]
		public string Postimportscriptcode { get; set; }
		[DataMember(Order = 22)]
		public byte[] Mediumicon { get; set; }
		[DataMember(Order = 23)]
		public byte[] Largeicon { get; set; }
		[DataMember(Order = 24)]
		public string Updatekeyfields { get; set; }
		[DataMember(Order = 25)]
		public int? Updateloctype { get; set; }
		[DataMember(Order = 26)]
		public int Versionincrementstyle { get; set; }
		[DataMember(Order = 27)]
		public int Submaintenanceonobjectchange { get; set; }
	}
}
