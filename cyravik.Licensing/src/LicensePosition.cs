using System;

namespace cyravik.Licensing
{
    /// <summary>
    /// a license position for a an item of a license order
    /// </summary>
    public class LicensePosition
    {
        /// <summary>
        /// the database id of the license position
        /// </summary>
        public int LicensePositionId { get; set; }

        /// <summary>
        /// the database license id
        /// </summary>
        public int License { get; set; }

        /// <summary>
        /// the license issue date
        /// </summary>
        public DateTime LicenseIssueDate { get; set; }

        /// <summary>
        /// the position in the license
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// the quantity of the license addition
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// the database product id
        /// </summary>
        public int ProductId { get; set; }

        /// <summary>
        /// the product symphonie number
        /// </summary>
        public string ProductNumber { get; set; }

        /// <summary>
        /// the product symphonie item code
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// the product description
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// the product edition or variant
        /// </summary>
        public string ProductEdition { get; set; }
    }
}
