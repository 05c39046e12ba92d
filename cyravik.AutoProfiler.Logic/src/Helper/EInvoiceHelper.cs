/*
 * Parses an electronic invoice from a stream with the ZUGFeRD library and flattens its header
 * fields, parties, bank accounts, taxes, allowances and charges, and line items into one string
 * dictionary whose keys all start with "Z_". Repeating groups become zero-based numbered keys plus
 * a matching _COUNT key, so a consumer can walk indices 0 to count minus one. After the invoice
 * fields are read, ReadToEndString rewinds the same stream to capture the raw text, and
 * SerializeDictionaryToJson turns everything gathered so far into one indented JSON entry. Any
 * exception stops extraction and is logged, and the dictionary built up to that point is still
 * returned.
 */
using log4net;
using Newtonsoft.Json;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace cyravik.AutoProfiler.Logic.Helper
{
    /// <summary>
    /// Static and stateless apart from the logger, which lets ReadToEndString be declared as an
    /// extension method on Stream. Every call to GetValuesFromEInvoice builds its own dictionary,
    /// so concurrent calls share nothing but the log.
    /// </summary>
    public static class EInvoiceHelper
    {
        ///<summary>A Logger object with which to do logging.</summary>
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_EInvoice");

        #region get infofields from einvoices

        /// <summary>
        /// Never throws to the caller, because every failure is caught inside. The format argument
        /// plays no part in parsing; it is only stored under Z_FORMAT and named in the error log
        /// line. The caller's stream is disposed by the time this returns successfully, because
        /// ReadToEndString wraps it in a reader that closes it. Z_CONJSONDATA is set only as the
        /// last step of the try block, so its presence in the result shows the whole extraction
        /// completed, while its absence means some step threw.
        /// </summary>
        public static Dictionary<string, string> GetValuesFromEInvoice(System.IO.Stream stream, string format)
        {
            // Declared outside the try so the catch path can still return it. On failure the
            // caller receives whatever keys were written before the failing line, for example an
            // empty dictionary when InvoiceDescriptor.Load itself throws.
            Dictionary<string, string> infofieldvalues = new Dictionary<string, string>();
            try
            {
                // Load consumes the stream from its current position. The same stream object is
                // read again at Z_XMLDATA, so it has to stay open until then, and it should be
                // seekable so the raw text starts at the beginning rather than wherever Load left
                // the position.
                var invoiceStream = InvoiceDescriptor.Load(stream);

                // Values are written through the indexer, so writing a key twice replaces the
                // earlier value instead of throwing. Amounts and dates are converted with ToString
                // and no culture, so their text follows the current thread culture, for example a
                // decimal may come out as "1234.50" or "1234,50" depending on that setting.
                infofieldvalues["Z_CURRENCY"] = invoiceStream.Currency.ToString();
                // For these optional header dates the key is always present and holds an empty
                // string when the value is missing. Party blocks further down behave differently:
                // when the party itself is null, none of its keys are written.
                infofieldvalues["Z_ACTUALDELIVERYDATE"] = invoiceStream.ActualDeliveryDate != null ? invoiceStream.ActualDeliveryDate.ToString() : "";
                infofieldvalues["Z_BILLINGPERIODEND"] = invoiceStream.BillingPeriodEnd != null ? invoiceStream.BillingPeriodEnd.ToString() : "";
                infofieldvalues["Z_BILLINGPERIODSTART"] = invoiceStream.BillingPeriodStart != null ? invoiceStream.BillingPeriodStart.ToString() : "";
                // All Z_BUYER_* keys exist only when a buyer is present, so a consumer has to
                // treat a missing key as no buyer at all. That is different from a key that is
                // present with a null or empty value.
                if (invoiceStream.Buyer != null)
                {
                    infofieldvalues["Z_BUYER_CITY"] = invoiceStream.Buyer.City;
                    infofieldvalues["Z_BUYER_CONTACTNAME"] = invoiceStream.Buyer.ContactName;
                    infofieldvalues["Z_BUYER_COUNTRY"] = invoiceStream.Buyer.Country.ToString();
                    // The null-conditional chain short-circuits as a whole: when GlobalID is null,
                    // both this key and the SCHEMEID key on the next line receive null rather than
                    // an empty string. Those nulls later appear as JSON null inside Z_CONJSONDATA.
                    infofieldvalues["Z_BUYER_GLOBAL_ID"] = invoiceStream.Buyer.GlobalID?.ID;
                    infofieldvalues["Z_BUYER_GLOBAL_SCHEMEID"] = invoiceStream.Buyer.GlobalID?.SchemeID.ToString();
                    infofieldvalues["Z_BUYER_ID"] = invoiceStream.Buyer.ID.ID;
                    infofieldvalues["Z_BUYER_ID_SCHEMEID"] = invoiceStream.Buyer.ID.SchemeID.ToString();
                    infofieldvalues["Z_BUYER_NAME"] = invoiceStream.Buyer.Name;
                    infofieldvalues["Z_BUYER_POSTCODE"] = invoiceStream.Buyer.Postcode;
                    infofieldvalues["Z_BUYER_STREET"] = invoiceStream.Buyer.Street;
                }
                // The buyer contact has a separate null check from the buyer, so its five keys can
                // be present even when the Z_BUYER_* keys are absent, and the other way round.
                if (invoiceStream.BuyerContact != null)
                {
                    infofieldvalues["Z_BUYERCONTACT_EMAILADRESS"] = invoiceStream.BuyerContact.EmailAddress;
                    infofieldvalues["Z_BUYERCONTACT_FAXNO"] = invoiceStream.BuyerContact.FaxNo;
                    infofieldvalues["Z_BUYERCONTACT_NAME"] = invoiceStream.BuyerContact.Name;
                    infofieldvalues["Z_BUYERCONTACT_ORGUNIT"] = invoiceStream.BuyerContact.OrgUnit;
                    infofieldvalues["Z_BUYERCONTACT_PHONENO"] = invoiceStream.BuyerContact.PhoneNo;
                }
                // The _COUNT key is written on its own, apart from the loop. For example, two
                // registrations give "2" plus the keys _0_NO, _0_SCHEMEID, _1_NO and _1_SCHEMEID,
                // while zero registrations give only the _COUNT key with the value "0".
                infofieldvalues["Z_BUYERTAXREGISTRATION_COUNT"] = invoiceStream.BuyerTaxRegistration.Count.ToString();
                if (invoiceStream.BuyerTaxRegistration != null && invoiceStream.BuyerTaxRegistration.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.BuyerTaxRegistration.Count; i++)
                    {
                        infofieldvalues[$"Z_BUYERTAXREGISTRATION_{i}_NO"] = invoiceStream.BuyerTaxRegistration[i].No;
                        infofieldvalues[$"Z_BUYERTAXREGISTRATION_{i}_SCHEMEID"] = invoiceStream.BuyerTaxRegistration[i].SchemeID.ToString();
                    }
                }
                infofieldvalues["Z_BUYERREFERENCE"] = invoiceStream.ReferenceOrderNo;
                infofieldvalues["Z_CHARGETOTALAMOUNT"] = invoiceStream.ChargeTotalAmount != null ? invoiceStream.ChargeTotalAmount.ToString() : "";
                // Referenced-document keys are written only when the document object exists.
                // Inside such a document, a missing issue date becomes an empty string, so a
                // consumer sees either both keys or neither.
                if (invoiceStream.ContractReferencedDocument != null)
                {
                    infofieldvalues["Z_CONTRACTREFERENCEDDOCUMENT_ID"] = invoiceStream.ContractReferencedDocument.ID;
                    infofieldvalues["Z_CONTRACTREFERENCEDDOCUMENT_ISSUEDATETIME"] = invoiceStream.ContractReferencedDocument.IssueDateTime != null ? invoiceStream.ContractReferencedDocument.IssueDateTime.ToString() : "";
                }
                // Each debitor account adds six keys sharing the same index. For example, one
                // account produces Z_DEBITORBANKACCOUNTS_COUNT "1" together with _0_BLZ,
                // _0_BANKNAME, _0_BIC, _0_IBAN, _0_ID and _0_NAME.
                infofieldvalues["Z_DEBITORBANKACCOUNTS_COUNT"] = invoiceStream.DebitorBankAccounts.Count.ToString();
                if (invoiceStream.DebitorBankAccounts != null && invoiceStream.DebitorBankAccounts.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.DebitorBankAccounts.Count; i++)
                    {
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_BLZ"] = invoiceStream.DebitorBankAccounts[i].Bankleitzahl;
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_BANKNAME"] = invoiceStream.DebitorBankAccounts[i].BankName;
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_BIC"] = invoiceStream.DebitorBankAccounts[i].BIC;
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_IBAN"] = invoiceStream.DebitorBankAccounts[i].IBAN;
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_ID"] = invoiceStream.DebitorBankAccounts[i].ID;
                        infofieldvalues[$"Z_DEBITORBANKACCOUNTS_{i}_NAME"] = invoiceStream.DebitorBankAccounts[i].Name;
                    }
                }
                // Creditor accounts follow the same six-key pattern as the debitor accounts above,
                // just under the CREDITOR prefix. A single invoice can therefore contain both
                // numbered series independently, each with its own _COUNT key.
                infofieldvalues["Z_CREDITORBANKACCOUNTS_COUNT"] = invoiceStream.CreditorBankAccounts.Count.ToString();
                if (invoiceStream.CreditorBankAccounts != null && invoiceStream.CreditorBankAccounts.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.CreditorBankAccounts.Count; i++)
                    {
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_BLZ"] = invoiceStream.CreditorBankAccounts[i].Bankleitzahl;
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_BANKNAME"] = invoiceStream.CreditorBankAccounts[i].BankName;
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_BIC"] = invoiceStream.CreditorBankAccounts[i].BIC;
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_IBAN"] = invoiceStream.CreditorBankAccounts[i].IBAN;
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_ID"] = invoiceStream.CreditorBankAccounts[i].ID;
                        infofieldvalues[$"Z_CREDITORBANKACCOUNTS_{i}_NAME"] = invoiceStream.CreditorBankAccounts[i].Name;
                    }
                }
                if (invoiceStream.DeliveryNoteReferencedDocument != null)
                {
                    infofieldvalues["Z_DELIVERYNOTEREFERENCEDDOCUMENT_ID"] = invoiceStream.DeliveryNoteReferencedDocument.ID;
                    infofieldvalues["Z_DELIVERYNOTEREFERENCEDDOCUMENT_ISSUEDATETIME"] = invoiceStream.DeliveryNoteReferencedDocument.IssueDateTime != null ? invoiceStream.DeliveryNoteReferencedDocument.IssueDateTime.ToString() : "";
                }
                // These totals are converted without a null test, so the stored text is whatever
                // ToString returns for them under the current culture.
                infofieldvalues["Z_DUEPAYABLEAMOUNT"] = invoiceStream.DuePayableAmount.ToString();
                infofieldvalues["Z_GRANDTOTALAMOUNT"] = invoiceStream.GrandTotalAmount.ToString();
                infofieldvalues["Z_INVOICEDATE"] = invoiceStream.InvoiceDate != null ? invoiceStream.InvoiceDate.ToString() : "";
                infofieldvalues["Z_INVOICENO"] = invoiceStream.InvoiceNo;
                if (invoiceStream.InvoiceReferencedDocument != null)
                {
                    infofieldvalues["Z_INVOICEREFERENCEDDOCUMENT_ID"] = invoiceStream.InvoiceReferencedDocument.ID;
                    infofieldvalues["Z_INVOICEREFERENCEDDOCUMENT_ISSUEDATETIME"] = invoiceStream.InvoiceReferencedDocument.IssueDateTime != null ? invoiceStream.InvoiceReferencedDocument.IssueDateTime.ToString() : "";
                }
                if (invoiceStream.Invoicee != null)
                {
                    infofieldvalues["Z_INVOICEE_CITY"] = invoiceStream.Invoicee.City;
                    infofieldvalues["Z_INVOICEE_CONTACTNAME"] = invoiceStream.Invoicee.ContactName;
                    infofieldvalues["Z_INVOICEE_COUNTRY"] = invoiceStream.Invoicee.Country.ToString();
                    infofieldvalues["Z_INVOICEE_GLOBAL_ID"] = invoiceStream.Invoicee.GlobalID?.ID;
                    infofieldvalues["Z_INVOICEE_GLOBAL_SCHEMEID"] = invoiceStream.Invoicee.GlobalID?.SchemeID.ToString();
                    infofieldvalues["Z_INVOICEE_ID"] = invoiceStream.Invoicee.ID?.ID;
                    infofieldvalues["Z_INVOICEE_SCHEMEID"] = invoiceStream.Invoicee.ID?.SchemeID.ToString();
                    infofieldvalues["Z_INVOICEE_NAME"] = invoiceStream.Invoicee.Name;
                    infofieldvalues["Z_INVOICEE_POSTCODE"] = invoiceStream.Invoicee.Postcode;
                    infofieldvalues["Z_INVOICEE_STREET"] = invoiceStream.Invoicee.Street;
                }
                infofieldvalues["Z_LINETOTALAMOUNT"] = invoiceStream.LineTotalAmount.ToString();
                // Each header note adds three keys per index: the note text itself, plus its
                // content code and subject code, both of which are converted with ToString.
                infofieldvalues["Z_NOTES_COUNT"] = invoiceStream.Notes.Count.ToString();
                if (invoiceStream.Notes != null && invoiceStream.Notes.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.Notes.Count; i++)
                    {
                        infofieldvalues[$"Z_NOTES_{i}_CONTENT"] = invoiceStream.Notes[i].Content;
                        infofieldvalues[$"Z_NOTES_{i}_CONTENTCODE"] = invoiceStream.Notes[i].ContentCode.ToString();
                        infofieldvalues[$"Z_NOTES_{i}_SUBJECTCODE"] = invoiceStream.Notes[i].SubjectCode.ToString();
                    }
                }
                infofieldvalues["Z_ORDERDATE"] = invoiceStream.OrderDate != null ? invoiceStream.OrderDate.ToString() : "";
                infofieldvalues["Z_ORDERNO"] = invoiceStream.OrderNo;
                // Payee, seller, ship-from and ship-to blocks all follow the buyer pattern. The
                // difference is that their ID access also uses the null-conditional operator, so a
                // missing ID yields null values while the rest of the block is still written.
                if (invoiceStream.Payee != null)
                {
                    infofieldvalues["Z_PAYEE_CITY"] = invoiceStream.Payee.City;
                    infofieldvalues["Z_PAYEE_CONTACTNAME"] = invoiceStream.Payee.ContactName;
                    infofieldvalues["Z_PAYEE_COUNTRY"] = invoiceStream.Payee.Country.ToString();
                    infofieldvalues["Z_PAYEE_ID"] = invoiceStream.Payee.ID?.ID;
                    infofieldvalues["Z_PAYEE_SCHEMEID"] = invoiceStream.Payee.ID?.SchemeID.ToString();
                    infofieldvalues["Z_PAYEE_NAME"] = invoiceStream.Payee.Name;
                    infofieldvalues["Z_PAYEE_POSTCODE"] = invoiceStream.Payee.Postcode;
                    infofieldvalues["Z_PAYEE_STREET"] = invoiceStream.Payee.Street;
                }
                // The payment-means keys appear only when PaymentMeans exists. TypeCode is written
                // through ToString, so it is stored as the text of that value.
                if (invoiceStream.PaymentMeans != null)
                {
                    infofieldvalues["Z_PAYMENTMEANS_INFORMATION"] = invoiceStream.PaymentMeans.Information;
                    infofieldvalues["Z_PAYMENTMEANS_SEPACREDITORIDENTIFIER"] = invoiceStream.PaymentMeans.SEPACreditorIdentifier;
                    infofieldvalues["Z_PAYMENTMEANS_SEPAMANDATEREFERENCE"] = invoiceStream.PaymentMeans.SEPAMandateReference;
                    infofieldvalues["Z_PAYMENTMEANS_TYPECODE"] = invoiceStream.PaymentMeans.TypeCode.ToString();
                }
                infofieldvalues["Z_PAYMENTREFERENCE"] = invoiceStream.PaymentReference;
                // When payment terms exist, a missing due date becomes an empty string, while the
                // description is copied as it is, which may be null.
                if (invoiceStream.PaymentTerms != null)
                {
                    infofieldvalues["Z_PAYMENTTERMS_DESCRIPTION"] = invoiceStream.PaymentTerms.Description;
                    infofieldvalues["Z_PAYMENTTERMS_DUEDATE"] = invoiceStream.PaymentTerms.DueDate != null ? invoiceStream.PaymentTerms.DueDate.ToString() : "";
                }
                if (invoiceStream.Seller != null)
                {
                    infofieldvalues["Z_SELLER_CITY"] = invoiceStream.Seller.City;
                    infofieldvalues["Z_SELLER_CONTACTNAME"] = invoiceStream.Seller.ContactName;
                    infofieldvalues["Z_SELLER_COUNTRY"] = invoiceStream.Seller.Country.ToString();
                    infofieldvalues["Z_SELLER_ID"] = invoiceStream.Seller.ID?.ID;
                    infofieldvalues["Z_SELLER_SCHEMEID"] = invoiceStream.Seller.ID?.SchemeID.ToString();
                    infofieldvalues["Z_SELLER_GLOBAL_ID"] = invoiceStream.Seller.GlobalID?.ID;
                    infofieldvalues["Z_SELLER_GLOBAL_SCHEMEID"] = invoiceStream.Seller.GlobalID?.SchemeID.ToString();
                    infofieldvalues["Z_SELLER_NAME"] = invoiceStream.Seller.Name;
                    infofieldvalues["Z_SELLER_POSTCODE"] = invoiceStream.Seller.Postcode;
                    infofieldvalues["Z_SELLER_STREET"] = invoiceStream.Seller.Street;
                }
                if (invoiceStream.SellerContact != null)
                {
                    infofieldvalues["Z_SELLERCONTACT_EMAILADRESS"] = invoiceStream.SellerContact.EmailAddress;
                    infofieldvalues["Z_SELLERCONTACT_FAXNO"] = invoiceStream.SellerContact.FaxNo;
                    infofieldvalues["Z_SELLERCONTACT_NAME"] = invoiceStream.SellerContact.Name;
                    infofieldvalues["Z_SELLERCONTACT_ORGUNIT"] = invoiceStream.SellerContact.OrgUnit;
                    infofieldvalues["Z_SELLERCONTACT_PHONENO"] = invoiceStream.SellerContact.PhoneNo;
                }
                // The seller tax registrations use the same numbered pattern as the buyer tax
                // registrations, with a _NO and a _SCHEMEID key per index.
                infofieldvalues["Z_SELLERTAXREGISTRATION_COUNT"] = invoiceStream.SellerTaxRegistration.Count.ToString();
                if (invoiceStream.SellerTaxRegistration != null && invoiceStream.SellerTaxRegistration.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.SellerTaxRegistration.Count; i++)
                    {
                        infofieldvalues[$"Z_SELLERTAXREGISTRATION_{i}_NO"] = invoiceStream.SellerTaxRegistration[i].No;
                        infofieldvalues[$"Z_SELLERTAXREGISTRATION_{i}_SCHEMEID"] = invoiceStream.SellerTaxRegistration[i].SchemeID.ToString();
                    }
                }
                infofieldvalues["Z_SERVICECHARGES_COUNT"] = invoiceStream.ServiceCharges.Count.ToString();
                // A list with no entries leaves the loop body unrun, so only
                // Z_SERVICECHARGES_COUNT "0" remains. Each charge writes ten keys: its amount and
                // description, plus eight TAX_ fields read from the charge's Tax object.
                if (invoiceStream.ServiceCharges != null)
                {
                    for (int i = 0; i < invoiceStream.ServiceCharges.Count; i++)
                    {
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_AMOUNT"] = invoiceStream.ServiceCharges[i].Amount.ToString();
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_DESCRIPTION"] = invoiceStream.ServiceCharges[i].Description;
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_ALLOWANCECHARGEBASISAMOUNT"] = invoiceStream.ServiceCharges[i].Tax.AllowanceChargeBasisAmount.ToString();
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_BASISAMOUNT"] = invoiceStream.ServiceCharges[i].Tax.BasisAmount.ToString();
                        // HasValue picks between two results. A missing category code is stored as
                        // an empty string, while a present one is stored as the ToString text of
                        // the nullable value, which is the text of the value it holds.
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_CATEGORYCODE"] = invoiceStream.ServiceCharges[i].Tax.CategoryCode.HasValue ? invoiceStream.ServiceCharges[i].Tax.CategoryCode.ToString() : "";
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_EXEMPTIONREASON"] = invoiceStream.ServiceCharges[i].Tax.ExemptionReason;
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_EXEMPTIONREASONCODE"] = invoiceStream.ServiceCharges[i].Tax.ExemptionReasonCode.HasValue ? invoiceStream.ServiceCharges[i].Tax.ExemptionReasonCode.ToString() : "";
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_PERCENT"] = invoiceStream.ServiceCharges[i].Tax.Percent.ToString();
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_TAXAMOUNT"] = invoiceStream.ServiceCharges[i].Tax.TaxAmount.ToString();
                        infofieldvalues[$"Z_SERVICECHARGES_{i}_TAX_TYPECODE"] = invoiceStream.ServiceCharges[i].Tax.TypeCode.ToString();
                    }
                }
                if (invoiceStream.ShipFrom != null)
                {
                    infofieldvalues["Z_SHIPFROM_CITY"] = invoiceStream.ShipFrom.City;
                    infofieldvalues["Z_SHIPFROM_CONTACTNAME"] = invoiceStream.ShipFrom.ContactName;
                    infofieldvalues["Z_SHIPFROM_COUNTRY"] = invoiceStream.ShipFrom.Country.ToString();
                    infofieldvalues["Z_SHIPFROM_ID"] = invoiceStream.ShipFrom.ID?.ID;
                    infofieldvalues["Z_SHIPFROM_SCHEMEID"] = invoiceStream.ShipFrom.ID?.SchemeID.ToString();
                    infofieldvalues["Z_SHIPFROM_NAME"] = invoiceStream.ShipFrom.Name;
                    infofieldvalues["Z_SHIPFROM_POSTCODE"] = invoiceStream.ShipFrom.Postcode;
                    infofieldvalues["Z_SHIPFROM_STREET"] = invoiceStream.ShipFrom.Street;
                }
                if (invoiceStream.ShipTo != null)
                {
                    infofieldvalues["Z_SHIPTO_CITY"] = invoiceStream.ShipTo.City;
                    infofieldvalues["Z_SHIPTO_CONTACTNAME"] = invoiceStream.ShipTo.ContactName;
                    infofieldvalues["Z_SHIPTO_COUNTRY"] = invoiceStream.ShipTo.Country.ToString();
                    infofieldvalues["Z_SHIPTO_ID"] = invoiceStream.ShipTo.ID?.ID;
                    infofieldvalues["Z_SHIPTO_SCHEMEID"] = invoiceStream.ShipTo.ID?.SchemeID.ToString();
                    infofieldvalues["Z_SHIPTO_NAME"] = invoiceStream.ShipTo.Name;
                    infofieldvalues["Z_SHIPTO_POSTCODE"] = invoiceStream.ShipTo.Postcode;
                    infofieldvalues["Z_SHIPTO_STREET"] = invoiceStream.ShipTo.Street;
                }
                // The tax basis amount becomes an empty string when null, whereas the tax total
                // amount on the next line has no such check.
                infofieldvalues["Z_TAXBASISAMOUNT"] = invoiceStream.TaxBasisAmount != null ? invoiceStream.TaxBasisAmount.ToString() : "";
                infofieldvalues["Z_TAXTOTALAMOUNT"] = invoiceStream.TaxTotalAmount.ToString();
                // Each tax entry writes eight keys. The category code and exemption reason code
                // use the same empty-string-when-absent rule as the service charges.
                infofieldvalues["Z_TAXES_COUNT"] = invoiceStream.Taxes.Count.ToString();
                if (invoiceStream.Taxes != null && invoiceStream.Taxes.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.Taxes.Count; i++)
                    {
                        infofieldvalues[$"Z_TAXES_{i}_ALLOWANCECHARGEBASISAMOUNT"] = invoiceStream.Taxes[i].AllowanceChargeBasisAmount.ToString();
                        infofieldvalues[$"Z_TAXES_{i}_BASISAMOUNT"] = invoiceStream.Taxes[i].BasisAmount.ToString();
                        infofieldvalues[$"Z_TAXES_{i}_CATEGORYCODE"] = invoiceStream.Taxes[i].CategoryCode.HasValue ? invoiceStream.Taxes[i].CategoryCode.ToString() : "";
                        infofieldvalues[$"Z_TAXES_{i}_EXEMPTIONREASON"] = invoiceStream.Taxes[i].ExemptionReason;
                        infofieldvalues[$"Z_TAXES_{i}_EXEMPTIONREASONCODE"] = invoiceStream.Taxes[i].ExemptionReasonCode.HasValue ? invoiceStream.Taxes[i].ExemptionReasonCode.ToString() : "";
                        infofieldvalues[$"Z_TAXES_{i}_PERCENT"] = invoiceStream.Taxes[i].Percent.ToString();
                        infofieldvalues[$"Z_TAXES_{i}_TAXAMOUNT"] = invoiceStream.Taxes[i].TaxAmount.ToString();
                        infofieldvalues[$"Z_TAXES_{i}_TYPECODE"] = invoiceStream.Taxes[i].TypeCode.ToString();
                    }
                }
                infofieldvalues["Z_TOTALPREPAIDAMOUNT"] = invoiceStream.TotalPrepaidAmount != null ? invoiceStream.TotalPrepaidAmount.ToString() : "";
                // The list is fetched once into a local variable, so the count key, the loop bound
                // and every indexed access all refer to the same list instance.
                var charges = invoiceStream.GetTradeAllowanceCharges();
                infofieldvalues["Z_TRADEALLOWANCECHARGES_COUNT"] = charges.Count.ToString();
                if (charges != null && charges.Count > 0)
                {
                    for (int i = 0; i < charges.Count; i++)
                    {
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_ACTUALAMOUNT"] = charges[i].ActualAmount.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_AMOUNT"] = charges[i].Amount.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_BASISAMOUNT"] = charges[i].BasisAmount.ToString();
                        // ChargeIndicator is converted with ToString, so a bool value is stored as
                        // "True" or "False".
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_CHARGEINDICATOR"] = charges[i].ChargeIndicator.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_CURRENCY"] = charges[i].Currency.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_REASON"] = charges[i].Reason;
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_ALLOWANCECHARGEBASISAMOUNT"] = charges[i].Tax.AllowanceChargeBasisAmount.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_BASISAMOUNT"] = charges[i].Tax.BasisAmount.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_CATEGORYCODE"] = charges[i].Tax.CategoryCode.HasValue ? charges[i].Tax.CategoryCode.ToString() : "";
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_EXEMPTIONREASON"] = charges[i].Tax.ExemptionReason;
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_EXEMPTIONREASONCODE"] = charges[i].Tax.ExemptionReasonCode.HasValue ? charges[i].Tax.ExemptionReasonCode.ToString() : "";
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_PERCENT"] = charges[i].Tax.Percent.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_TAXAMOUNT"] = charges[i].Tax.TaxAmount.ToString();
                        infofieldvalues[$"Z_TRADEALLOWANCECHARGES_{i}_TAX_TYPECODE"] = charges[i].Tax.TypeCode.ToString();
                    }
                }
                // Each line item writes its own block of keys under Z_TRADELINEITEMS_{i}_. Lists
                // nested inside a line use a second zero-based index j, so keys look like
                // Z_TRADELINEITEMS_0_ADDITIONALREFERENCEDDOCUMENTS_1_NAME.
                infofieldvalues["Z_TRADELINEITEMS_COUNT"] = invoiceStream.TradeLineItems.Count.ToString();
                if (invoiceStream.TradeLineItems != null && invoiceStream.TradeLineItems.Count > 0)
                {
                    for (int i = 0; i < invoiceStream.TradeLineItems.Count; i++)
                    {
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_ACTUALDELIVERYDATE"] = invoiceStream.TradeLineItems[i].ActualDeliveryDate != null ? invoiceStream.TradeLineItems[i].ActualDeliveryDate.ToString() : "";
                        // This loop writes eight keys per additional referenced document of line
                        // i. When the line has no such documents, none of these keys are written,
                        // not even a count.
                        for (int j = 0; j < invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments.Count; j++)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_COUNT"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments.Count.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_FILENAME"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].Filename;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_ID"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].ID;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_ISSUEDATETIME"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].IssueDateTime != null ? invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].IssueDateTime.ToString() : "";
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_ISSUERASSIGNEDID"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].ID;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_NAME"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].Name;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_REFERENCETYPECODE"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].ReferenceTypeCode.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ADDITIONALREFERENCEDDOCUMENTS_{j}_TYPECODE"] = invoiceStream.TradeLineItems[i].AdditionalReferencedDocuments[j].TypeCode.ToString();
                        }
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_ASSOCIATEDDOCUMENT_LINEID"] = invoiceStream.TradeLineItems[i].AssociatedDocument.LineID;
                        for (int j = 0; j < invoiceStream.TradeLineItems[i].AssociatedDocument.Notes.Count; j++)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ASSOCIATEDDOCUMENT_NOTES_CONTENT"] = invoiceStream.TradeLineItems[i].AssociatedDocument.Notes[j].Content;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ASSOCIATEDDOCUMENT_NOTES_CONTENTCODE"] = invoiceStream.TradeLineItems[i].AssociatedDocument.Notes[j].ContentCode.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_ASSOCIATEDDOCUMENT_NOTES_SUBJECTCODE"] = invoiceStream.TradeLineItems[i].AssociatedDocument.Notes[j].SubjectCode.ToString();
                        }
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_BILLEDQUANTITY"] = invoiceStream.TradeLineItems[i].BilledQuantity.ToString();
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_ASSIGNEDID"] = invoiceStream.TradeLineItems[i].BuyerAssignedID;
                        // Buyer-order, contract and delivery-note references on a line each add
                        // their keys only when the reference object exists. Their key names are
                        // used exactly as written here.
                        if (invoiceStream.TradeLineItems[i].BuyerOrderReferencedDocument != null)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_BUYERORDERREFERENCEDOCUMENT_ID"] = invoiceStream.TradeLineItems[i].BuyerOrderReferencedDocument.ID;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_BUYERORDERREFERENCEDOCUMENT_ISSUEDATETIME"] = invoiceStream.TradeLineItems[i].BuyerOrderReferencedDocument.IssueDateTime != null ? invoiceStream.TradeLineItems[i].BuyerOrderReferencedDocument.IssueDateTime.ToString() : "";
                        }
                        if (invoiceStream.TradeLineItems[i].ContractReferencedDocument != null)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_CONTRACTREFERENCEDDOCUMENT_ID"] = invoiceStream.TradeLineItems[i].ContractReferencedDocument.ID;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_CONTRACTREFERENCEDEBITORBANKACCODDOCUMENT_ISSUEDATETIME"] = invoiceStream.TradeLineItems[i].ContractReferencedDocument.IssueDateTime != null ? invoiceStream.TradeLineItems[i].ContractReferencedDocument.IssueDateTime.ToString() : "";
                        }
                        if (invoiceStream.TradeLineItems[i].DeliveryNoteReferencedDocument != null)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_DELIVERYNOTEREFERENCEDDOCUMENT_ID"] = invoiceStream.TradeLineItems[i].DeliveryNoteReferencedDocument.ID;
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_DELIVERYNOTEREFERENCEDDOCUMENT_ISSUEDATTIME"] = invoiceStream.TradeLineItems[i].DeliveryNoteReferencedDocument.IssueDateTime != null ? invoiceStream.TradeLineItems[i].DeliveryNoteReferencedDocument.IssueDateTime.ToString() : "";
                        }
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_DESCRIPTION"] = invoiceStream.TradeLineItems[i].Description;
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_GLOBALID_ID"] = invoiceStream.TradeLineItems[i].GlobalID.ID;
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_GLOBALID_SCHEMEID"] = invoiceStream.TradeLineItems[i].GlobalID.SchemeID.ToString();
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_GROSSUNITPRICE"] = invoiceStream.TradeLineItems[i].GrossUnitPrice.ToString();
                        // A null line total becomes an empty string, while the gross and net unit
                        // prices on neighbouring lines are converted without a null test.
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_LINETOTALAMOUNT"] = invoiceStream.TradeLineItems[i].LineTotalAmount != null ? invoiceStream.TradeLineItems[i].LineTotalAmount.ToString() : "";
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_NAME"] = invoiceStream.TradeLineItems[i].Name;
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_NETUNITPRICE"] = invoiceStream.TradeLineItems[i].NetUnitPrice.ToString();
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_SELLERASSIGNEDID"] = invoiceStream.TradeLineItems[i].SellerAssignedID;
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_TAXCATEGORYCODE"] = invoiceStream.TradeLineItems[i].TaxCategoryCode.ToString();
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_TAXPERCENT"] = invoiceStream.TradeLineItems[i].TaxPercent.ToString();
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_TAXTYPE"] = invoiceStream.TradeLineItems[i].TaxType.ToString();
                        // GetTradeAllowanceCharges is called again for the loop bound and for
                        // every field read. The keys here use the mixed-case segment
                        // "TradeAllowanceCharges", and the default Dictionary comparer is
                        // case-sensitive, so a lookup written in the upper-case header form will
                        // not find them.
                        for (int j = 0; j < invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges().Count; j++)
                        {
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_COUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges().Count.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_ACTUALAMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].ActualAmount.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_AMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Amount.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_BASISAMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].BasisAmount.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_CHARGEINDICATOR"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].ChargeIndicator.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_CURRENCY"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Currency.ToString();
                            infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_REASON"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Reason;
                            // The TAX_ keys are added only when the charge carries a Tax object.
                            // So a line charge has seven keys without tax, and fifteen with it.
                            if (invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax != null)
                            {
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_ALLOWANCECHARGEBASISAMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.AllowanceChargeBasisAmount.ToString();
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_BASISAMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.BasisAmount.ToString();
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_CATEGORYCODE"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.CategoryCode.HasValue ? invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.CategoryCode.ToString() : "";
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_EXEMPTIONREASON"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.ExemptionReason;
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_EXEMPTIONREASONCODE"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.ExemptionReasonCode.HasValue ? invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.ExemptionReasonCode.ToString() : "";
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_PERCENT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.Percent.ToString();
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_TAXAMOUNT"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.TaxAmount.ToString();
                                infofieldvalues[$"Z_TRADELINEITEMS_{i}_TradeAllowanceCharges_{j}_TAX_TYPECODE"] = invoiceStream.TradeLineItems[i].GetTradeAllowanceCharges()[j].Tax.TypeCode.ToString();
                            }
                        }
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_UNITCODE"] = invoiceStream.TradeLineItems[i].UnitCode.ToString();
                        // A null unit quantity becomes an empty string, matching the other
                        // optional numeric fields on the line.
                        infofieldvalues[$"Z_TRADELINEITEMS_{i}_UNITQUANTITY"] = invoiceStream.TradeLineItems[i].UnitQuantity != null ? invoiceStream.TradeLineItems[i].UnitQuantity.ToString() : "";
                    }
                }
                // The invoice type is stored as the ToString text of that property.
                infofieldvalues["Z_TYPE"] = invoiceStream.Type.ToString();
                // This has to come after every field read from the parsed invoice. ReadToEndString
                // rewinds a seekable stream and then disposes it through its reader, so any later
                // read of the stream in this method would fail.
                infofieldvalues["Z_XMLDATA"] = ReadToEndString(stream);
                // The format label is stored as passed in, which may be null.
                infofieldvalues["Z_FORMAT"] = format;
                // Kept last so the JSON contains every earlier key, including Z_XMLDATA and
                // Z_FORMAT. The JSON is produced before this assignment, so it never contains
                // Z_CONJSONDATA itself. As a result, the raw text is stored twice: once on its own
                // and once escaped inside the JSON.
                infofieldvalues["Z_CONJSONDATA"] = SerializeDictionaryToJson(infofieldvalues);
            }
            catch (Exception error)
            {
                // The exception object is passed as a format argument, so the logged text contains
                // its full ToString output, including the stack trace. Nothing is rethrown.
                log.ErrorFormat("No valid {0}. Details: {1}", format, error);
            }
            return infofieldvalues;
        }

        /// <summary>Reads to end of a stream and returns a string.</summary>
        /// <param name="stream">The stream.</param>
        /// <param name="encoding">Optional text encoding (i.e. ASCII of HTML). Standard: UTF-8</param>
        /// <returns>
        ///   <para>The string read from the stream.</para>
        /// </returns>
        public static string ReadToEndString(this Stream stream, Encoding encoding = null)
        {
            // Rejects a null stream before anything else, so the encoding default and the seek
            // step never run on null.
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            // UTF-8 is only the fallback. The reader is created with byte-order-mark detection
            // turned on, so a stream that starts with, for example, a UTF-16 BOM is decoded as
            // UTF-16 whatever encoding is passed.
            if (encoding == null) encoding = Encoding.UTF8;

            // try to rewind stream
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            // The arguments are BOM detection on, a 1024-character buffer, and leaveOpen false.
            // That last setting means leaving the using block also disposes the caller's stream. A
            // stream that cannot seek is read from its current position onward, so text already
            // consumed before the call is missing from the result.
            using (var streamReader = new StreamReader(stream, encoding, true, 1024, false))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>Serializes the dictionary to json.</summary>
        /// <param name="data">The dictionary.</param>
        /// <returns>
        ///   <para>The dictionary as json.</para>
        /// </returns>
        public static string SerializeDictionaryToJson(IDictionary<string, string> data)
        {
            // A null dictionary throws ArgumentNullException, while an empty one serializes to an
            // empty JSON object.
            if (data == null) throw new ArgumentNullException(nameof(data));

            // Indented formatting puts each pair on its own line. Pairs appear in the dictionary's
            // enumeration order, and null values are written as JSON null.
            return JsonConvert.SerializeObject(data, Formatting.Indented);
        }
        #endregion
    }
}
