/*
 * Reports the state of one processing step: title and description, nullable start and finish
 * times, success flag, messages, an int progress value and three flags marking it as an
 * installation, migration or update step.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoProcessingStep
    {
        [DataMember(Order = 10)]
        public int Processstepid { get; set; }

        [DataMember(Order = 11)]
        public string Title { get; set; }

        [DataMember(Order = 12)]
        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a step with no start or finish time is sent as null rather than a default
        /// date.
        /// </summary>
        [DataMember(Order = 13)]
        public DateTime? Started { get; set; }

        [DataMember(Order = 14)]
        public DateTime? Finished { get; set; }

        [DataMember(Order = 15)]
        public bool Successful { get; set; }

        [DataMember(Order = 16)]
        public string Errormessage { get; set; }

        [DataMember(Order = 17)]
        public string Successmessage { get; set; }

        /// <summary>
        /// Shares order 17 with Successmessage; the data contract serializer breaks equal orders by
        /// member name, so Message is written before Successmessage.
        /// </summary>
        [DataMember(Order = 17)]
        public string Message { get; set; }

        [DataMember(Order =18)]
        public int Progress { get; set; }

        [DataMember(Order = 19)]
        public Boolean IsInstallationStep { get; set; }

        [DataMember(Order = 20)]
        public Boolean IsMigrationStep { get; set; }

        [DataMember(Order = 21)]
        public Boolean IsUpdateStep { get; set; }

    }
}
