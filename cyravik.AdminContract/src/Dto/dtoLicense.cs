/*
 * Carries a license's activation date, activation key, license key and nested details as a data
 * contract for serialization.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack.Text;


namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoLicense
    {
        /// <summary>
        /// The Order values 10 to 13 fix the sequence of these members in serialized output.
        /// </summary>
        [DataMember(Order = 10)]
        public DateTime ActivationDate { get; set; }

        [DataMember(Order = 11)]
        public string ActivationKey { get; set; }

        [DataMember(Order = 12)]
        public dtoLicenseDetails LicenseDetails { get; set; }

        [DataMember(Order = 13)]
        public string LicenseKey { get; set; }
    }
}
