/*
 * Defines two data contracts for a stored object. dtoObjectsBase carries the core, path, voucher,
 * approval, file and mail fields, and dtoObjects carries the same fields plus six dictionaries of
 * typed extended attributes. Serialization follows each member's Order value, not declaration
 * order, so the dictionaries and AccessRight (Orders 1 to 7) come first, then Orders 10 to 13,
 * then 100 and up. ExA and ExtendedAttributes are computed views over the dictionaries. They have
 * no DataMember attribute, so the serializer skips them, and they are rebuilt from the
 * dictionaries on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	/// <summary>
	/// DataContractSerializer writes members in ascending Order and expects them in that order when
	/// reading, so changing an Order value changes the wire format that every peer must share.
	/// </summary>
	[DataContract]
	public class dtoObjects {
		[DataMember(Order = 10)]
		public int Parentobject { get; set; }
		[DataMember(Order = 11)]
		public int Objecttype { get; set; }
		[DataMember(Order = 12)]
		public bool IsLink { get; set; }
		[DataMember(Order = 13)]
		public string Fulltext { get; set; }

		[DataMember(Order = 100)]
		public int Objectid { get; set; }
		[DataMember(Order = 101)]
		public string Name { get; set; }
		[DataMember(Order = 102)]
		public string Description { get; set; }
		/// <summary>
		/// The declared sequence differs from the Order values: Usercreated (104) serializes before
		/// Dateedited (105), and Documentdate (112) serializes after Deleteflag (111).
		/// </summary>
		[DataMember(Order = 103)]
		public DateTime Datecreated { get; set; }
		[DataMember(Order = 105)]
		public DateTime? Dateedited { get; set; }
		[DataMember(Order = 112)]
		public DateTime? Documentdate { get; set; }
		[DataMember(Order = 104)]
		public int Usercreated { get; set; }
		[DataMember(Order = 106)]
		public int? Useredited { get; set; }
		[DataMember(Order = 111)]
		public int Deleteflag { get; set; }
		[DataMember(Order = 108)]
		public int Status { get; set; }
		[DataMember(Order = 109)]
		public int? Checkoutuser { get; set; }
		[DataMember(Order = 110)]
		public string Checkoutlocation { get; set; }

		/// <summary>
		/// Orders 200 to 244 hold path, version, voucher, approval, file, mail and counter fields.
		/// Nullable members can be absent, and the int members read as 0 when a sender leaves them
		/// out.
		/// </summary>
		[DataMember(Order = 200)]
		public string Abspath { get; set; }
		[DataMember(Order = 201)]
		public string Otpath { get; set; }
		[DataMember(Order = 202)]
		public string Fileextension { get; set; }
		[DataMember(Order = 203)]
		public int? Versioncount { get; set; }
		[DataMember(Order = 204)]
		public string Createdusername { get; set; }
		[DataMember(Order = 205)]
		public string Editedusername { get; set; }
		[DataMember(Order = 206)]
		public int? Notecount { get; set; }
		[DataMember(Order = 207)]
		public int Systemreference { get; set; }
		[DataMember(Order = 208)]
		public string Barcode { get; set; }
		[DataMember(Order = 209)]
		public string Documenttype { get; set; }
		[DataMember(Order = 210)]
		public DateTime? Voucherdate { get; set; }
		[DataMember(Order = 211)]
		public string Vouchertype { get; set; }
		[DataMember(Order = 212)]
		public string Vouchernumber { get; set; }
		[DataMember(Order = 213)]
		public string Externalvouchernumber { get; set; }
		[DataMember(Order = 214)]
		public string Transactionkey { get; set; }
		[DataMember(Order = 215)]
		public string Transactiontype { get; set; }
		[DataMember(Order = 216)]
		public DateTime? Validfrom { get; set; }
		[DataMember(Order = 217)]
		public DateTime? Validuntil { get; set; }
		[DataMember(Order = 218)]
		public int Deleteflagsetby { get; set; }
		[DataMember(Order = 219)]
		public DateTime? Deleteflagsetdate { get; set; }
		[DataMember(Order = 220)]
		public DateTime? Hiddenflagsetdate { get; set; }
		[DataMember(Order = 221)]
		public int? Deletereason { get; set; }
		[DataMember(Order = 222)]
		public int Approvalstatuscode { get; set; }
		[DataMember(Order = 223)]
		public int Approvedby { get; set; }
		[DataMember(Order = 224)]
		public int Approvedversion { get; set; }
		[DataMember(Order = 225)]
		public int Latestversion { get; set; }

		/// <summary>
		/// Filesize is an int, so it cannot exceed int.MaxValue (2,147,483,647).
		/// </summary>
		[DataMember(Order = 227)]
		public int Filesize { get; set; }
		[DataMember(Order = 228)]
		public string Filehash { get; set; }
		[DataMember(Order = 229)]
		public string Extmetadata { get; set; }

		[DataMember(Order = 231)]
		public string Mailfrom { get; set; }
		[DataMember(Order = 232)]
		public string Mailto { get; set; }
		[DataMember(Order = 233)]
		public string Mailcc { get; set; }
		[DataMember(Order = 234)]
		public string Mailbcc { get; set; }
		[DataMember(Order = 235)]
		public string Mailsubject { get; set; }
		[DataMember(Order = 236)]
		public string Mailmessageid { get; set; }
		[DataMember(Order = 237)]
		public DateTime? Mailsenddate { get; set; }
		[DataMember(Order = 238)]
		public int Mailparentmailid { get; set; }
		[DataMember(Order = 240)]
		public int Activeworkflowcount { get; set; }
		[DataMember(Order = 241)]
		public int? Relatedobjectscount { get; set; }
		[DataMember(Order = 242)]
		public string Deletereasontext { get; set; }
		[DataMember(Order = 243)]
		public int Updateabspath { get; set; }
		[DataMember(Order = 244)]
		public int Lvl { get; set; }

		/// <summary>
		/// At Order 6, AccessRight sits between ExSA (5) and ExTA (7), so on the wire it appears
		/// among the attribute dictionaries, not beside the other object fields.
		/// </summary>
		[DataMember(Order = 6)]
		public int AccessRight { get; set; }
		/// <summary>
		/// Each dictionary holds one kind of extended attribute. ExA ignores the int keys of these
		/// dictionaries and re-keys every entry by the entry's own Objecttypedefinition.
		/// </summary>
		[DataMember(Order = 1)]
		public Dictionary<int, dtoExtendedboolattributes> ExBA { get; set; }
		[DataMember(Order = 2)]
		public Dictionary<int, dtoExtendedcurrencyattributes> ExCA { get; set; }
		[DataMember(Order = 3)]
		public Dictionary<int, dtoExtendeddatetimeattributes> ExDA { get; set; }
		[DataMember(Order = 4)]
		public Dictionary<int, dtoExtendednumericattributes> ExNA { get; set; }
		[DataMember(Order = 5)]
		public Dictionary<int, dtoExtendedstringattributes> ExSA { get; set; }
		[DataMember(Order = 7)]
		public Dictionary<int, dtoExtendedtextattributes> ExTA { get; set; }
		/// <summary>
		/// Merges the six attribute dictionaries into one dictionary keyed by Objecttypedefinition,
		/// visiting ExBA, ExCA, ExDA, ExNA, ExSA and then ExTA. A new dictionary is built on every
		/// read, so adding or removing entries in the result does not change the source
		/// dictionaries.
		/// </summary>
		public Dictionary<int, dtoExtendedattributes> ExA {
			get {
				Dictionary<int, dtoExtendedattributes> r = new Dictionary<int, dtoExtendedattributes>();
				// Any null dictionary is skipped, so when all six are null the result is an empty
				// dictionary, not an exception.
				if (ExBA != null) {
					foreach (dtoExtendedboolattributes d in ExBA.Values) {
						// Dictionary.Add throws ArgumentException on a repeated key. If ExBA and
						// ExSA both hold an entry whose Objecttypedefinition is 5, adding the ExSA
						// entry throws and the whole getter fails.
						r.Add(d.Objecttypedefinition, d);
					}
				}
				if (ExCA != null) {
					foreach (dtoExtendedcurrencyattributes d in ExCA.Values) {
						r.Add(d.Objecttypedefinition, d);
					}
				}
				if (ExDA != null) {
					foreach (dtoExtendeddatetimeattributes d in ExDA.Values) {
						r.Add(d.Objecttypedefinition, d);
					}
				}
				if (ExNA != null) {
					foreach (dtoExtendednumericattributes d in ExNA.Values) {
						r.Add(d.Objecttypedefinition, d);
					}
				}
				if (ExSA != null) {
					foreach (dtoExtendedstringattributes d in ExSA.Values) {
						r.Add(d.Objecttypedefinition, d);
					}
				}
				if (ExTA != null) {
					foreach (dtoExtendedtextattributes d in ExTA.Values) {
						r.Add(d.Objecttypedefinition, d);
					}
				}
				return r;
			}
		}
		/// <summary>
		/// Copies ExA's values into a fresh array, so each read repeats the full merge and can
		/// throw the same duplicate-key exception as ExA. With no attributes it returns an empty
		/// array.
		/// </summary>
		public dtoExtendedattributes[] ExtendedAttributes {
			get {
				List<dtoExtendedattributes> r = new List<dtoExtendedattributes>();
				foreach (var item in ExA.Values) r.Add(item);
				return r.ToArray();
			}
			set { }
		}
	}
	/// <summary>
	/// Has the same fields and Order numbers as dtoObjects but no attribute dictionaries or
	/// computed views. It is a separate class, not a base type of dtoObjects, so an edit to one is
	/// not carried over to the other.
	/// </summary>
	[DataContract]
	public class dtoObjectsBase {
		[DataMember(Order = 10)]
		public int Parentobject { get; set; }
		[DataMember(Order = 11)]
		public int Objecttype { get; set; }
		[DataMember(Order = 12)]
		public bool IsLink { get; set; }
		[DataMember(Order = 13)]
		public string Fulltext { get; set; }

		[DataMember(Order = 100)]
		public int Objectid { get; set; }
		[DataMember(Order = 101)]
		public string Name { get; set; }
		[DataMember(Order = 102)]
		public string Description { get; set; }
		[DataMember(Order = 103)]
		public DateTime Datecreated { get; set; }
		[DataMember(Order = 105)]
		public DateTime? Dateedited { get; set; }
		[DataMember(Order = 112)]
		public DateTime? Documentdate { get; set; }
		[DataMember(Order = 104)]
		public int Usercreated { get; set; }
		[DataMember(Order = 106)]
		public int? Useredited { get; set; }
		[DataMember(Order = 111)]
		public int Deleteflag { get; set; }
		/// <summary>
		/// Status is int? here but int in dtoObjects, so a null Status has no direct counterpart
		/// when values are copied into dtoObjects.
		/// </summary>
		[DataMember(Order = 108)]
		public int? Status { get; set; }
		[DataMember(Order = 109)]
		public int? Checkoutuser { get; set; }
		[DataMember(Order = 110)]
		public string Checkoutlocation { get; set; }

		[DataMember(Order = 200)]
		public string Abspath { get; set; }
		[DataMember(Order = 201)]
		public string Otpath { get; set; }
		[DataMember(Order = 202)]
		public string Fileextension { get; set; }
		[DataMember(Order = 203)]
		public int? Versioncount { get; set; }
		[DataMember(Order = 204)]
		public string Createdusername { get; set; }
		[DataMember(Order = 205)]
		public string Editedusername { get; set; }
		[DataMember(Order = 206)]
		public int? Notecount { get; set; }
		[DataMember(Order = 207)]
		public int Systemreference { get; set; }
		[DataMember(Order = 208)]
		public string Barcode { get; set; }
		[DataMember(Order = 209)]
		public string Documenttype { get; set; }
		[DataMember(Order = 210)]
		public DateTime? Voucherdate { get; set; }
		[DataMember(Order = 211)]
		public string Vouchertype { get; set; }
		[DataMember(Order = 212)]
		public string Vouchernumber { get; set; }
		[DataMember(Order = 213)]
		public string Externalvouchernumber { get; set; }
		[DataMember(Order = 214)]
		public string Transactionkey { get; set; }
		[DataMember(Order = 215)]
		public string Transactiontype { get; set; }
		[DataMember(Order = 216)]
		public DateTime? Validfrom { get; set; }
		[DataMember(Order = 217)]
		public DateTime? Validuntil { get; set; }
		[DataMember(Order = 218)]
		public int Deleteflagsetby { get; set; }
		[DataMember(Order = 219)]
		public DateTime? Deleteflagsetdate { get; set; }
		[DataMember(Order = 220)]
		public DateTime? Hiddenflagsetdate { get; set; }
		[DataMember(Order = 221)]
		public int? Deletereason { get; set; }
		[DataMember(Order = 222)]
		public int Approvalstatuscode { get; set; }
		[DataMember(Order = 223)]
		public int Approvedby { get; set; }
		[DataMember(Order = 224)]
		public int Approvedversion { get; set; }
		[DataMember(Order = 225)]
		public int Latestversion { get; set; }

		[DataMember(Order = 227)]
		public int Filesize { get; set; }
		[DataMember(Order = 228)]
		public string Filehash { get; set; }
		[DataMember(Order = 229)]
		public string Extmetadata { get; set; }

		[DataMember(Order = 231)]
		public string Mailfrom { get; set; }
		[DataMember(Order = 232)]
		public string Mailto { get; set; }
		[DataMember(Order = 233)]
		public string Mailcc { get; set; }
		[DataMember(Order = 234)]
		public string Mailbcc { get; set; }
		[DataMember(Order = 235)]
		public string Mailsubject { get; set; }
		[DataMember(Order = 236)]
		public string Mailmessageid { get; set; }
		[DataMember(Order = 237)]
		public DateTime? Mailsenddate { get; set; }
		[DataMember(Order = 238)]
		public int Mailparentmailid { get; set; }
		[DataMember(Order = 240)]
		public int Activeworkflowcount { get; set; }
		[DataMember(Order = 241)]
		public int? Relatedobjectscount { get; set; }
		[DataMember(Order = 242)]
		public string Deletereasontext { get; set; }
		[DataMember(Order = 243)]
		public int Updateabspath { get; set; }
		[DataMember(Order = 244)]
		public int Lvl { get; set; }

		[DataMember(Order = 6)]
		public int AccessRight { get; set; }
	}
}
