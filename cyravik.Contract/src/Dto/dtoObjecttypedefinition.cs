/*
 * Describes one field definition of an object type as a data contract: field type, name, prompt
 * and category, flags such as Required, System and Public, a default value, lookup and plugin
 * settings, an auto-calculation expression, and custom function and renderer hooks. The nullable
 * bool and int members can arrive as null, which is distinct from false or 0.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoObjecttypedefinition {
		[DataMember(Order = 1)]
		public int Objecttypedefinitionid { get; set; }
		[DataMember(Order = 2)]
		public int Objecttype { get; set; }
		[DataMember(Order = 3)]
		public int Fieldtype { get; set; }
		[DataMember(Order = 4)]
		public string Fieldname { get; set; }
		[DataMember(Order = 5)]
		public string Prompt { get; set; }
		[DataMember(Order = 6)]
		public string Description { get; set; }
		[DataMember(Order = 7)]
		public string Category { get; set; }
		[DataMember(Order = 8)]
		public bool? Required { get; set; }
		[DataMember(Order = 9)]
		public bool? Valuelookup { get; set; }
		[DataMember(Order = 10)]
		public string Predefinedvalues { get; set; }
		[DataMember(Order = 11)]
		public bool? System { get; set; }
		[DataMember(Order = 12)]
		public bool? Public { get; set; }
		[DataMember(Order = 13)]
		public int? Position { get; set; }
		[DataMember(Order = 14)]
		public string Defaultvalue { get; set; }
		[DataMember(Order = 15)]
		public int Lockstate { get; set; }
		[DataMember(Order = 16)]
		public int Fieldhidden { get; set; }
		[DataMember(Order = 17)]
		public string Fieldformat { get; set; }
		[DataMember(Order = 18)]
		public int Autocalc { get; set; }
		[DataMember(Order = 19)]
		public string Autocalcexpression { get; set; }
		[DataMember(Order = 20)]
		public int Multiline { get; set; }
		[DataMember(Order = 21)]
		public int? Fieldlookuptype { get; set; }
		[DataMember(Order = 22)]
		public string Fieldlookupfilter { get; set; }
		[DataMember(Order = 23)]
		public string Fieldlookuppluginname { get; set; }
		[DataMember(Order = 24)]
		public string Fieldlookupvaluemapping { get; set; }
		[DataMember(Order = 25)]
		public string Fieldlookuppluginlistener { get; set; }
		[DataMember(Order = 26)]
		public string Fieldlookuppluginfilter { get; set; }
		/// <summary>
		/// Shares Order 26 with Fieldlookuppluginfilter. DataContractSerializer sorts members of
		/// equal Order alphabetically, so Customfunctions is written before
		/// Fieldlookuppluginfilter, and Customrenderer follows at 27.
		/// </summary>
		[DataMember(Order = 26)]
		public string Customfunctions { get; set; }
		[DataMember(Order = 27)]
		public string Customrenderer { get; set; }
	}
}
