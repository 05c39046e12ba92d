/*
 * Data contract for one newsfeed entry in a dashboard response; its five members serialize in
 * DataMember order 10 to 14.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using System;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.DashboardFunctions
{
    [DataContract]
    public class DashboardNewsItem
    {
        [DataMember(Order = 10)]
        public string Title { get; set; }

        [DataMember(Order = 11)]
        public string Content { get; set; }

        [DataMember(Order = 12)]
        public DateTime DatePublished { get; set; }

        /// <summary>
        /// The image is carried inside the message as a string, not as raw bytes.
        /// </summary>
        [DataMember(Order = 13)]
        public string ImageBase64 { get; set; }

        [DataMember(Order = 14)]
        public string SourceLink { get; set; }
    }
}
