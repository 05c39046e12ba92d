/*
 * Gives each fixed object field a stable negative id and a column expression, stored as a
 * StringValue attribute on every member. The expression is read from the attribute and not from
 * the member name, so renaming a member keeps its expression. Ids fall into ranges by hundreds:
 * -1xx, -2xx, -3xx and -4xx. An integer cast to this enum that matches no member still compiles,
 * but it has no attribute to read.
 */
namespace cyravik.Contract.Common
{
	/// <summary>
	/// Standard fields have negative ids so they cannot clash with positive field ids. Each
	/// StringValue holds the column expression for the field; Empty is 0 with an empty expression.
	/// </summary>
	public enum dvStandardField
	{
		[StringValue("")]
		Empty = 0,
		/// <summary>
		/// Ids are not contiguous or in order, as Object_Documentdate at -114 shows, so never
		/// derive an id from its position.
		/// </summary>
		[StringValue("obj.Objectid")]
		Object_ID = -100,
		[StringValue("obj.Name")]
		Object_Name = -101,
		[StringValue("obj.Description")]
		Object_Description = -102,
		[StringValue("obj.Datecreated")]
		Object_DateCreated = -103,
		[StringValue("obj.Usercreated")]
		Object_UserCreated = -104,
		[StringValue("obj.Dateedited")]
		Object_DateEdited = -105,
		[StringValue("obj.Documentdate")]
		Object_Documentdate = -114,
		[StringValue("obj.Useredited")]
		Object_UserEdited = -106,
		[StringValue("obj.Deleteflag")]
		Object_DeleteFlag = -107,
		[StringValue("obj.Status")]
		Object_Status = -108,
		[StringValue("obj.Checkoutuser")]
		Object_CheckOutUser = -109,
		[StringValue("obj.Checkoutlocation")]
		Object_CheckOutLocation = -110,
		[StringValue("obj.Fileextension")]
		Object_Fileextension = -111,
		[StringValue("obj.Versioncount")]
		Object_Versioncount = -112,
		[StringValue("obj.Approvalstatuscode")]
		Object_Approvalstatuscode = -113,
		/// <summary>
		/// The id jumps from -114 to -208 here, so the -2xx range has gaps between members.
		/// </summary>
		[StringValue("obj.Barcode")]
		Object_Barcode = -208,
		[StringValue("obj.Documenttype")]
		Object_Documenttype = -209,
		[StringValue("obj.Voucherdate")]
		Object_Voucherdate = -210,
		[StringValue("obj.Vouchertype")]
		Object_Vouchertype = -211,
		[StringValue("obj.Vouchernumber")]
		Object_Vouchernumber = -212,
		[StringValue("obj.Externalvouchernumber")]
		Object_Externalvouchernumber = -213,
		[StringValue("obj.Transactionkey")]
		Object_Transactionkey = -214,
		[StringValue("obj.Transactiontype")]
		Object_Transactiontype = -215,
		[StringValue("obj.Validfrom")]
		Object_Validfrom = -216,
		[StringValue("obj.Validuntil")]
		Object_Validuntil = -217,
		[StringValue("obj.Mailfrom")]
		Object_Mailfrom = -231,
		[StringValue("obj.Mailto")]
		Object_Mailto = -232,
		[StringValue("obj.Mailcc")]
		Object_Mailcc = -233,
		[StringValue("obj.Mailbcc")]
		Object_Mailbcc = -234,
		[StringValue("obj.Mailsubject")]
		Object_Mailsubject = -235,
		[StringValue("obj.Mailmessageid")]
		Object_Mailmessageid = -236,
		[StringValue("obj.Mailsenddate")]
		Object_Mailsenddate = -237,
		/// <summary>
		/// SubElementOf is -200 but is declared after -237, so declaration order does not follow id
		/// order.
		/// </summary>
		[StringValue("obj.SubElementOf")]
		Object_SubElementOf = -200,
		[StringValue("obj.Parentobject")]
		Object_Parentobject = -201,
		[StringValue("obj.Objecttype")]
		Object_Objecttype = -202,
		/// <summary>
		/// Shares its column expression with Object_Objecttype, so mapping from expression back to
		/// field cannot be unique.
		/// </summary>
		[StringValue("obj.Objecttype")]
		Object_ObjecttypeName = -203,
		[StringValue("obj.Filesize")]
		Object_Filesize = -204,
		[StringValue("obj.Extmetadata")]
		Object_Extmetadata = -205,
		/// <summary>
		/// The delete-flag details start at -305 in a range of their own and do not continue the
		/// -2xx numbers.
		/// </summary>
		[StringValue("obj.DeleteFlagSetDate")]
		Object_DeleteFlagSetDate = -305,
		[StringValue("obj.DeleteFlagSetBy")]
		Object_DeleteFlagSetBy = -306,
		[StringValue("obj.DeleteFlagSetByName")]
		Object_DeleteFlagSetByName = -307,
		[StringValue("obj.DeleteReason")]
		Object_DeleteReason = -308,
		[StringValue("obj.DeleteReasonText")]
		Object_DeleteReasonText = -309,
		/// <summary>
		/// From -400 on, names drop the Object_ prefix even where the expression still starts with
		/// obj.
		/// </summary>
		[StringValue("obj.Abspath")]
		ObjFullpath = -400,
		[StringValue("obj.StartObject")]
		ObjStartObjectField = -401,
		[StringValue("obj.Rootid")]
		RootId = -402,
		/// <summary>
		/// INTERNALID and EXTERNALREFERENCE are bare upper-case names without the obj. qualifier,
		/// unlike most expressions here.
		/// </summary>
		[StringValue("INTERNALID")]
		InternalId = -403,
		[StringValue("EXTERNALREFERENCE")]
		ExternalReference = -404,
		[StringValue("obj.Password")]
		Password = -405,
		[StringValue("obj.ExchangePassword")]
		ExchangePassword = -406,
		/// <summary>
		/// USER_MAILADDRESS also has no obj. qualifier, so it is not written like the object
		/// columns.
		/// </summary>
		[StringValue("USER_MAILADDRESS")]
		UserMailaddress = -407,
		[StringValue("obj.AdditionaloptionValue")]
		AdditionaloptionValue = -408,
		/// <summary>
		/// At -409 this is the lowest id in the enum, and its member name does not follow the
		/// pattern of its expression.
		/// </summary>
		[StringValue("obj.GeneralMedia")]
		StandardFieldGeneralMedia = -409
	}
}
