/*
 * One line item listed in dtoLicenseDetails.LicensePositions: its id, position, quantity and the
 * product it covers, given by id, number, code, name and edition, with member orders 10 to 18.
 */
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    public class dtoLicensePosition
    {
        [DataMember(Order = 10)]
        public int LicensePositionId { get; set; }

        /// <summary>
        /// An int, not a nested dtoLicenseDetails object.
        /// </summary>
        [DataMember(Order = 11)]
        public int License { get; set; }

        [DataMember(Order = 12)]
        public int Position { get; set; }

        [DataMember(Order = 13)]
        public int Quantity { get; set; }

        [DataMember(Order = 14)]
        public int ProductId { get; set; }

        [DataMember(Order = 15)]
        public string ProductNumber { get; set; }

        [DataMember(Order = 16)]
        public string ProductCode { get; set; }

        [DataMember(Order = 17)]
        public string ProductName { get; set; }

        [DataMember(Order = 18)]
        public string ProductEdition { get; set; }

    }
}
