// Stand-in for s2industries.ZUGFeRD's object model: only the members 014's EInvoiceHelper reads.
using System;
using System.Collections.Generic;

namespace s2industries.ZUGFeRD
{
    /// <summary>
    /// The library's InvoiceType lists more document type codes than these few.
    /// </summary>
    public enum InvoiceType
    {
        Unknown = 0,
        PartialInvoice = 326,
        Invoice = 380,
        CreditNote = 381,
        DebitnoteRelatedToFinancialAdjustments = 383,
        Correction = 384,
        SelfBilledInvoice = 389,
        PrepaymentInvoice = 386
    }

    /// <summary>
    /// A code as the invoice writes it (currency, country, scheme, tax category, unit, ...). A code
    /// the invoice leaves out reads "Unknown", as the library's code lists do.
    /// </summary>
    public struct Code
    {
        public Code(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() => string.IsNullOrEmpty(Value) ? "Unknown" : Value;
        public static implicit operator Code(string value) => new Code(value);
    }

    public class GlobalID
    {
        public string ID { get; set; }
        public Code SchemeID { get; set; }
    }

    public class Party
    {
        public GlobalID ID { get; set; } = new GlobalID();
        public GlobalID GlobalID { get; set; }
        public string Name { get; set; }
        public string ContactName { get; set; }
        public string Street { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public Code Country { get; set; }
    }

    public class Contact
    {
        public string Name { get; set; }
        public string OrgUnit { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNo { get; set; }
        public string FaxNo { get; set; }
    }

    public class TaxRegistration
    {
        public string No { get; set; }
        public TaxRegistrationSchemeID SchemeID { get; set; }
    }

    /// <summary>Scheme of a tax registration: FC = tax number, VA = VAT identifier.</summary>
    public enum TaxRegistrationSchemeID
    {
        Unknown,
        FC,
        VA
    }

    public class ReferencedDocument
    {
        public string ID { get; set; }
        public DateTime? IssueDateTime { get; set; }
    }

    public class AdditionalReferencedDocument : ReferencedDocument
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public Code TypeCode { get; set; }
        public Code ReferenceTypeCode { get; set; }
    }

    public class BankAccount
    {
        public string ID { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
        public string Bankleitzahl { get; set; }
        public string BankName { get; set; }
        public string Name { get; set; }
    }

    public class Note
    {
        public string Content { get; set; }
        public Code SubjectCode { get; set; }
        public Code ContentCode { get; set; }
    }

    public class Tax
    {
        public decimal BasisAmount { get; set; }
        public decimal AllowanceChargeBasisAmount { get; set; }
        public decimal Percent { get; set; }
        public decimal TaxAmount { get; set; }
        public Code TypeCode { get; set; }
        public Code? CategoryCode { get; set; }
        public string ExemptionReason { get; set; }
        public Code? ExemptionReasonCode { get; set; }
    }

    public class TradeAllowanceCharge
    {
        public bool ChargeIndicator { get; set; }
        public decimal BasisAmount { get; set; }
        public decimal ActualAmount { get; set; }
        public decimal Amount { get; set; }
        public Code Currency { get; set; }
        public string Reason { get; set; }
        public Tax Tax { get; set; } = new Tax();
    }

    public class ServiceCharge
    {
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public Tax Tax { get; set; } = new Tax();
    }

    public class PaymentMeans
    {
        public Code TypeCode { get; set; }
        public string Information { get; set; }
        public string SEPACreditorIdentifier { get; set; }
        public string SEPAMandateReference { get; set; }
    }

    public class PaymentTerms
    {
        public string Description { get; set; }
        public DateTime? DueDate { get; set; }
    }

    public class AssociatedDocument
    {
        public string LineID { get; set; }
        public List<Note> Notes { get; set; } = new List<Note>();
    }

    public class TradeLineItem
    {
        internal List<TradeAllowanceCharge> TradeAllowanceCharges { get; } = new List<TradeAllowanceCharge>();

        public AssociatedDocument AssociatedDocument { get; set; } = new AssociatedDocument();
        public GlobalID GlobalID { get; set; } = new GlobalID();
        public string SellerAssignedID { get; set; }
        public string BuyerAssignedID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal BilledQuantity { get; set; }
        public decimal? UnitQuantity { get; set; }
        public Code UnitCode { get; set; }
        public decimal? GrossUnitPrice { get; set; }
        public decimal? NetUnitPrice { get; set; }
        public decimal? LineTotalAmount { get; set; }
        public Code TaxType { get; set; }
        public Code TaxCategoryCode { get; set; }
        public decimal TaxPercent { get; set; }
        public DateTime? ActualDeliveryDate { get; set; }
        public ReferencedDocument BuyerOrderReferencedDocument { get; set; }
        public ReferencedDocument ContractReferencedDocument { get; set; }
        public ReferencedDocument DeliveryNoteReferencedDocument { get; set; }
        public List<AdditionalReferencedDocument> AdditionalReferencedDocuments { get; set; } = new List<AdditionalReferencedDocument>();

        public IList<TradeAllowanceCharge> GetTradeAllowanceCharges() => TradeAllowanceCharges;
    }
}
