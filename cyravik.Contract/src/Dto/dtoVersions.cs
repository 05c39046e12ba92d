/*
 * Describes one stored version of an object as a data contract: file, preview and hash details,
 * delete and hidden flags with who set them and when, indexing and scan flags, and major, minor
 * and revision numbers with a label. Versionname is the only computed member and is rebuilt from
 * those numbers each time it is read.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Configuration;

namespace cyravik.Contract.Dto
{
    [DataContract]
    public class dtoVersions
    {
        [DataMember(Order = 1)]
        public int Versionid { get; set; }

        [DataMember(Order = 2)]
        public int Object { get; set; }

        [DataMember(Order = 3)]
        public string Versioncomment { get; set; }

        [DataMember(Order = 4)]
        public string Fileextension { get; set; }

        [DataMember(Order = 5)]
        public int Usercreated { get; set; }

        [DataMember(Order = 6)]
        public System.DateTime Datecreated { get; set; }

        [DataMember(Order = 7)]
        public int Deleteflag { get; set; }

        [DataMember(Order = 8)]
        public int Versionstatus { get; set; }

        [DataMember(Order = 9)]
        public int Filesize { get; set; }

        [DataMember(Order = 10)]
        public int Pagecount { get; set; }

        [DataMember(Order = 11)]
        public string Extmetadata { get; set; }

        [DataMember(Order = 12)]
        public string Filehash { get; set; }

        [DataMember(Order = 13)]
        public int Deleteflagsetby { get; set; }

        [DataMember(Order = 14)]
        public System.DateTime Deleteflagsetdate { get; set; }

        [DataMember(Order = 15)]
        public System.DateTime Hiddenflagsetdate { get; set; }

        [DataMember(Order = 16)]
        public int? Deletereason { get; set; }

        [DataMember(Order = 17)]
        public int? Versionhidden { get; set; }

        [DataMember(Order = 18)]
        public string Originalfilename { get; set; }

        [DataMember(Order = 19)]
        public string Previewfileextension { get; set; }

        [DataMember(Order = 20)]
        public int Previewfilesize { get; set; }

        [DataMember(Order = 21)]
        public string Previewfilehash { get; set; }

        [DataMember(Order = 22)]
        public int Needsindexing { get; set; }

        [DataMember(Order = 23)]
        public int Isccanneddoc { get; set; }

        [DataMember(Order = 24)]
        public int Versionmajor { get; set; }

        [DataMember(Order = 25)]
        public int Versionminor { get; set; }

        [DataMember(Order = 26)]
        public int Versionrevision { get; set; }

        [DataMember(Order = 27)]
        public string Versionlabel { get; set; }

        /// <summary>
        /// Formats major.minor, appends .revision only when revision is above 0, then appends the
        /// label: 2, 1, 0 with "beta" gives "2.1 beta", 2, 1, 3 gives "2.1.3 beta", and a null
        /// label leaves "2.1" after Trim. Only an exact "0.0" returns the label alone, which may be
        /// null; 0, 0, 5 gives "0.0.5" and keeps the number. The empty private setter lets the
        /// serializer assign the member but discards the value, so a received Versionname is always
        /// recomputed locally.
        /// </summary>
        [DataMember(Order = 28)]
        public string Versionname { get { string s = string.Format("{0}.{1}", this.Versionmajor, this.Versionminor); if (this.Versionrevision > 0) s += string.Format(".{0}", this.Versionrevision); if (s == "0.0") return this.Versionlabel; else return string.Format("{0} {1}", s, this.Versionlabel).Trim(); } private set { } }
    }
}
