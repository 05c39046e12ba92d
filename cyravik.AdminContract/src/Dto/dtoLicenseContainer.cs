/*
 * Wraps one dtoLicenseDetails together with the LicenseFile string, four status flags (valid,
 * activated, product license, old license) and a day count until reactivation, in member order 10
 * to 16.
 */
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoLicenseContainer
    {
        [DataMember(Order = 10)]
        public dtoLicenseDetails License { get; set; }

        [DataMember(Order = 11)]
        public string LicenseFile { get; set; }

        [DataMember(Order = 12)]
        public bool IsValid { get; set; }

        [DataMember(Order = 13)]
        public bool IsActivated { get; set; }

        [DataMember(Order = 14)]
        public bool IsProductLicense { get; set; }

        /// <summary>
        /// An int with no bound set by the contract, so zero or negative counts travel unchanged.
        /// </summary>
        [DataMember(Order = 15)]
        public int NeedsReactivationInDays { get; set; }

        [DataMember(Order = 16)]
        public bool IsOldLicense { get; set; }
    }
}
