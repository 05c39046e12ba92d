using ServiceStack.DataAnnotations;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContractAttribute()]
	public class dtoWorkflowvalue 
	{
		#region properties

		/// <summary>
		/// Unique ID of this workflow value
		/// </summary>
		[DataMember(Order = 10)]
		[Description("Unique ID of this workflow value")]
		public int Workflowvalueid { get; set; }

		/// <summary>
		/// Unique ID of workflow instance value entry belongs to
		/// </summary>
		[DataMember(Order = 11)]
		[Description("Unique ID of workflow instance value entry belongs to")]
		public int Workflow { get; set; }

		/// <summary>
		/// Specific key
		/// </summary>
		[DataMember(Order = 12)]
		[Description("Specific key")]
		public string Itemkey { get; set; }

		/// <summary>
		/// Data type as string B,C,D,N,S
		/// </summary>
		[DataMember(Order = 13)]
		[Description("Data type as string B,C,D,N,S")]
		public string Itemdatatype { get; set; }

		/// <summary>
		/// Used if data type is B
		/// </summary>
		[DataMember(Order = 14)]
		[Description("Used if data type is B")]
		public bool? Itemvaluebool { get; set; }

		/// <summary>
		/// Used if data type is C
		/// </summary>
		[DataMember(Order = 15)]
		[Description("Used if data type is C")]
		public double? Itemvaluecurrency { get; set; }

		/// <summary>
		/// Used if data type is D
		/// </summary>
		[DataMember(Order = 15)]
		[Description("Used if data type is D")]
		public DateTime? Itemvaluedatetime { get; set; }

		/// <summary>
		/// Used if data type is N
		/// </summary>
		[DataMember(Order = 16)]
		[Description("Used if data type is N")]
		public int? Itemvaluenumeric { get; set; }

		/// <summary>
		/// Used if data type is S
		/// </summary>
		[DataMember(Order = 17)]
		[Description("Used if data type is S")]
		public string Itemvaluestring { get; set; }
		#endregion
	}
}
