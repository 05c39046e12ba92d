/*
 * Carries an image resource: its id, type, mime type, name and description, followed by the image
 * bytes at five sizes.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// The Orders run 10–14 and then 21–25; serialization sorts by these values, so the gap changes
    /// nothing.
    /// </summary>
    [DataContract]
    public class dtoImageresources
    {
        [DataMember(Order = 10)]
        public int Imageresourceid { get; set; }

        [DataMember(Order = 11)]
        public int Imagetype { get; set; }

        [DataMember(Order = 12)]
        public string Mimetype { get; set; }

        [DataMember(Order = 13)]
        public string Name { get; set; }

        [DataMember(Order = 14)]
        public string Description { get; set; }

        /// <summary>
        /// Each of the five byte arrays may be null on its own, so a reader must check each size
        /// before using it.
        /// </summary>
        [DataMember(Order = 21)]
        public byte[] Imgsmall { get; set; }

        [DataMember(Order = 22)]
        public byte[] Imgsmallselected { get; set; }

        [DataMember(Order = 23)]
        public byte[] Imgmedium { get; set; }

        [DataMember(Order = 24)]
        public byte[] Imglarge { get; set; }

        [DataMember(Order = 25)]
        public byte[] Imgxlarge { get; set; }
    }
}
