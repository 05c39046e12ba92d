/*
 * Holds one patient row as read by DataHelper.GetPatient; the birth date is nullable because rows
 * may have no birth date.
 */
using System;

namespace dratelor.zenralia.AutoProfilerDispatcher
{
	public class CKPatient
	{
		public int id { get; set; }
		public string p_name { get; set; }
		public string p_vorname { get; set; }
		public DateTime? p_gebdat { get; set; }
		public string p_strasse { get; set; }
		public string p_plz { get; set; }
		public string p_ort { get; set; }
		public string p_land { get; set; }
		public string zweitnr { get; set; }
	}
}
