// Stand-in for s2industries.ZUGFeRD's InvoiceDescriptor: Load reads a UN/CEFACT CII invoice (ZUGFeRD, Factur-X,
// XRechnung CII) or an OASIS UBL invoice/credit note (XRechnung UBL) with XPath on local names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace s2industries.ZUGFeRD
{
    /// <summary>
    /// Unlike the library's InvoiceDescriptor, this one keeps no Profile, and Load only reads the
    /// elements named below. Anything else in the document is ignored.
    /// </summary>
    public class InvoiceDescriptor
    {
        internal List<TradeAllowanceCharge> TradeAllowanceCharges { get; } = new List<TradeAllowanceCharge>();

        public string InvoiceNo { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public InvoiceType Type { get; set; }
        public Code Currency { get; set; }
        public List<Note> Notes { get; set; } = new List<Note>();
        public string ReferenceOrderNo { get; set; }
        public string OrderNo { get; set; }
        public DateTime? OrderDate { get; set; }
        public Party Seller { get; set; }
        public Contact SellerContact { get; set; }
        public List<TaxRegistration> SellerTaxRegistration { get; set; } = new List<TaxRegistration>();
        public Party Buyer { get; set; }
        public Contact BuyerContact { get; set; }
        public List<TaxRegistration> BuyerTaxRegistration { get; set; } = new List<TaxRegistration>();
        public Party Invoicee { get; set; }
        public Party Payee { get; set; }
        public Party ShipTo { get; set; }
        public Party ShipFrom { get; set; }
        public DateTime? ActualDeliveryDate { get; set; }
        public DateTime? BillingPeriodStart { get; set; }
        public DateTime? BillingPeriodEnd { get; set; }
        public ReferencedDocument ContractReferencedDocument { get; set; }
        public ReferencedDocument DeliveryNoteReferencedDocument { get; set; }
        public ReferencedDocument InvoiceReferencedDocument { get; set; }
        public string PaymentReference { get; set; }
        public PaymentMeans PaymentMeans { get; set; }
        public PaymentTerms PaymentTerms { get; set; }
        public List<BankAccount> CreditorBankAccounts { get; set; } = new List<BankAccount>();
        public List<BankAccount> DebitorBankAccounts { get; set; } = new List<BankAccount>();
        public List<Tax> Taxes { get; set; } = new List<Tax>();
        public List<ServiceCharge> ServiceCharges { get; set; } = new List<ServiceCharge>();
        public List<TradeLineItem> TradeLineItems { get; set; } = new List<TradeLineItem>();
        public decimal LineTotalAmount { get; set; }
        public decimal? ChargeTotalAmount { get; set; }
        public decimal? AllowanceTotalAmount { get; set; }
        public decimal? TaxBasisAmount { get; set; }
        public decimal TaxTotalAmount { get; set; }
        public decimal GrandTotalAmount { get; set; }
        public decimal? TotalPrepaidAmount { get; set; }
        public decimal DuePayableAmount { get; set; }

        public IList<TradeAllowanceCharge> GetTradeAllowanceCharges() => TradeAllowanceCharges;

        /// <summary>Reads the invoice from the stream's current position.</summary>
        public static InvoiceDescriptor Load(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(new NonClosingStream(stream));
            var root = doc.DocumentElement;
            if (root.LocalName == "CrossIndustryInvoice")
                return ReadCii(root);
            if (root.LocalName == "Invoice" || root.LocalName == "CreditNote")
                return ReadUbl(root);
            throw new InvalidDataException($"Unsupported invoice format: root element {root.LocalName}");
        }

        // ---------------------------------------------------------------- CII
        private static InvoiceDescriptor ReadCii(XmlNode root)
        {
            var d = new InvoiceDescriptor();
            XmlNode doc = N(root, "ExchangedDocument");
            XmlNode tx = N(root, "SupplyChainTradeTransaction");
            XmlNode agr = N(tx, "ApplicableHeaderTradeAgreement");
            XmlNode del = N(tx, "ApplicableHeaderTradeDelivery");
            XmlNode set = N(tx, "ApplicableHeaderTradeSettlement");

            d.InvoiceNo = T(doc, "ID");
            d.Type = ParseType(T(doc, "TypeCode"));
            d.InvoiceDate = CiiDate(N(doc, "IssueDateTime"));
            foreach (XmlNode n in L(doc, "IncludedNote"))
                d.Notes.Add(new Note { Content = T(n, "Content"), SubjectCode = T(n, "SubjectCode"), ContentCode = T(n, "ContentCode") });

            d.ReferenceOrderNo = T(agr, "BuyerReference");
            d.Seller = CiiParty(N(agr, "SellerTradeParty"));
            d.SellerContact = CiiContact(N(agr, "SellerTradeParty/DefinedTradeContact"));
            d.SellerTaxRegistration = CiiTaxRegistrations(N(agr, "SellerTradeParty"));
            d.Buyer = CiiParty(N(agr, "BuyerTradeParty"));
            d.BuyerContact = CiiContact(N(agr, "BuyerTradeParty/DefinedTradeContact"));
            d.BuyerTaxRegistration = CiiTaxRegistrations(N(agr, "BuyerTradeParty"));
            d.OrderNo = T(agr, "BuyerOrderReferencedDocument/IssuerAssignedID");
            d.OrderDate = CiiDate(N(agr, "BuyerOrderReferencedDocument/FormattedIssueDateTime"));
            d.ContractReferencedDocument = CiiReference(N(agr, "ContractReferencedDocument"));

            d.ShipTo = CiiParty(N(del, "ShipToTradeParty"));
            d.ShipFrom = CiiParty(N(del, "ShipFromTradeParty"));
            d.ActualDeliveryDate = CiiDate(N(del, "ActualDeliverySupplyChainEvent/OccurrenceDateTime"));
            d.DeliveryNoteReferencedDocument = CiiReference(N(del, "DeliveryNoteReferencedDocument"));

            d.PaymentReference = T(set, "PaymentReference");
            d.Currency = T(set, "InvoiceCurrencyCode");
            d.Invoicee = CiiParty(N(set, "InvoiceeTradeParty"));
            d.Payee = CiiParty(N(set, "PayeeTradeParty"));
            d.BillingPeriodStart = CiiDate(N(set, "BillingSpecifiedPeriod/StartDateTime"));
            d.BillingPeriodEnd = CiiDate(N(set, "BillingSpecifiedPeriod/EndDateTime"));
            d.InvoiceReferencedDocument = CiiReference(N(set, "InvoiceReferencedDocument"));
            foreach (XmlNode pm in L(set, "SpecifiedTradeSettlementPaymentMeans"))
            {
                if (d.PaymentMeans == null)
                    d.PaymentMeans = new PaymentMeans { TypeCode = T(pm, "TypeCode"), Information = T(pm, "Information"), SEPACreditorIdentifier = T(set, "CreditorReferenceID") };
                XmlNode creditor = N(pm, "PayeePartyCreditorFinancialAccount");
                if (creditor != null)
                    d.CreditorBankAccounts.Add(new BankAccount { IBAN = T(creditor, "IBANID"), ID = T(creditor, "ProprietaryID"), Name = T(creditor, "AccountName"), BIC = T(pm, "PayeeSpecifiedCreditorFinancialInstitution/BICID") });
                XmlNode debitor = N(pm, "PayerPartyDebtorFinancialAccount");
                if (debitor != null)
                    d.DebitorBankAccounts.Add(new BankAccount { IBAN = T(debitor, "IBANID"), ID = T(debitor, "ProprietaryID"), BIC = T(pm, "PayerSpecifiedDebtorFinancialInstitution/BICID") });
            }
            XmlNode terms = N(set, "SpecifiedTradePaymentTerms");
            if (terms != null)
            {
                d.PaymentTerms = new PaymentTerms { Description = T(terms, "Description"), DueDate = CiiDate(N(terms, "DueDateDateTime")) };
                if (d.PaymentMeans != null)
                    d.PaymentMeans.SEPAMandateReference = T(terms, "DirectDebitMandateID");
            }
            foreach (XmlNode t in L(set, "ApplicableTradeTax"))
                d.Taxes.Add(CiiTax(t));
            foreach (XmlNode c in L(set, "SpecifiedTradeAllowanceCharge"))
                d.TradeAllowanceCharges.Add(CiiAllowanceCharge(c, d.Currency));
            foreach (XmlNode s in L(set, "SpecifiedLogisticsServiceCharge"))
                d.ServiceCharges.Add(new ServiceCharge { Description = T(s, "Description"), Amount = Dec(T(s, "AppliedAmount")), Tax = CiiTax(N(s, "AppliedTradeTax")) });

            XmlNode sum = N(set, "SpecifiedTradeSettlementHeaderMonetarySummation");
            d.LineTotalAmount = Dec(T(sum, "LineTotalAmount"));
            d.ChargeTotalAmount = DecN(T(sum, "ChargeTotalAmount"));
            d.AllowanceTotalAmount = DecN(T(sum, "AllowanceTotalAmount"));
            d.TaxBasisAmount = DecN(T(sum, "TaxBasisTotalAmount"));
            d.TaxTotalAmount = Dec(T(sum, "TaxTotalAmount"));
            d.GrandTotalAmount = Dec(T(sum, "GrandTotalAmount"));
            d.TotalPrepaidAmount = DecN(T(sum, "TotalPrepaidAmount"));
            d.DuePayableAmount = Dec(T(sum, "DuePayableAmount"));

            foreach (XmlNode li in L(tx, "IncludedSupplyChainTradeLineItem"))
            {
                var item = new TradeLineItem();
                XmlNode ad = N(li, "AssociatedDocumentLineDocument");
                item.AssociatedDocument.LineID = T(ad, "LineID");
                foreach (XmlNode n in L(ad, "IncludedNote"))
                    item.AssociatedDocument.Notes.Add(new Note { Content = T(n, "Content"), SubjectCode = T(n, "SubjectCode"), ContentCode = T(n, "ContentCode") });
                XmlNode prod = N(li, "SpecifiedTradeProduct");
                item.GlobalID = new GlobalID { ID = T(prod, "GlobalID"), SchemeID = A(N(prod, "GlobalID"), "schemeID") };
                item.SellerAssignedID = T(prod, "SellerAssignedID");
                item.BuyerAssignedID = T(prod, "BuyerAssignedID");
                item.Name = T(prod, "Name");
                item.Description = T(prod, "Description");
                XmlNode la = N(li, "SpecifiedLineTradeAgreement");
                item.GrossUnitPrice = DecN(T(la, "GrossPriceProductTradePrice/ChargeAmount"));
                item.NetUnitPrice = DecN(T(la, "NetPriceProductTradePrice/ChargeAmount"));
                item.UnitQuantity = DecN(T(la, "NetPriceProductTradePrice/BasisQuantity"));
                item.BuyerOrderReferencedDocument = CiiReference(N(la, "BuyerOrderReferencedDocument"));
                item.ContractReferencedDocument = CiiReference(N(la, "ContractReferencedDocument"));
                foreach (XmlNode ar in L(la, "AdditionalReferencedDocument"))
                    item.AdditionalReferencedDocuments.Add(new AdditionalReferencedDocument { ID = T(ar, "IssuerAssignedID"), TypeCode = T(ar, "TypeCode"), ReferenceTypeCode = T(ar, "ReferenceTypeCode"), Name = T(ar, "Name"), Filename = A(N(ar, "AttachmentBinaryObject"), "filename"), IssueDateTime = CiiDate(N(ar, "FormattedIssueDateTime")) });
                XmlNode ld = N(li, "SpecifiedLineTradeDelivery");
                item.BilledQuantity = Dec(T(ld, "BilledQuantity"));
                item.UnitCode = A(N(ld, "BilledQuantity"), "unitCode");
                item.ActualDeliveryDate = CiiDate(N(ld, "ActualDeliverySupplyChainEvent/OccurrenceDateTime"));
                item.DeliveryNoteReferencedDocument = CiiReference(N(ld, "DeliveryNoteReferencedDocument"));
                XmlNode ls = N(li, "SpecifiedLineTradeSettlement");
                item.TaxType = T(ls, "ApplicableTradeTax/TypeCode");
                item.TaxCategoryCode = T(ls, "ApplicableTradeTax/CategoryCode");
                item.TaxPercent = Dec(T(ls, "ApplicableTradeTax/RateApplicablePercent"));
                item.LineTotalAmount = DecN(T(ls, "SpecifiedTradeSettlementLineMonetarySummation/LineTotalAmount"));
                foreach (XmlNode c in L(ls, "SpecifiedTradeAllowanceCharge"))
                    item.TradeAllowanceCharges.Add(CiiAllowanceCharge(c, d.Currency));
                d.TradeLineItems.Add(item);
            }
            return d;
        }

        private static Party CiiParty(XmlNode p)
        {
            if (p == null) return null;
            return new Party
            {
                ID = new GlobalID { ID = T(p, "ID"), SchemeID = A(N(p, "ID"), "schemeID") },
                GlobalID = N(p, "GlobalID") == null ? null : new GlobalID { ID = T(p, "GlobalID"), SchemeID = A(N(p, "GlobalID"), "schemeID") },
                Name = T(p, "Name"),
                ContactName = T(p, "DefinedTradeContact/PersonName"),
                Street = T(p, "PostalTradeAddress/LineOne"),
                Postcode = T(p, "PostalTradeAddress/PostcodeCode"),
                City = T(p, "PostalTradeAddress/CityName"),
                Country = T(p, "PostalTradeAddress/CountryID")
            };
        }

        private static Contact CiiContact(XmlNode c)
        {
            if (c == null) return null;
            return new Contact
            {
                Name = T(c, "PersonName"),
                OrgUnit = T(c, "DepartmentName"),
                PhoneNo = T(c, "TelephoneUniversalCommunication/CompleteNumber"),
                FaxNo = T(c, "FaxUniversalCommunication/CompleteNumber"),
                EmailAddress = T(c, "EmailURIUniversalCommunication/URIID")
            };
        }

        private static List<TaxRegistration> CiiTaxRegistrations(XmlNode p)
        {
            return L(p, "SpecifiedTaxRegistration").Select(r => new TaxRegistration { No = T(r, "ID"), SchemeID = Scheme(A(N(r, "ID"), "schemeID")) }).ToList();
        }

        private static ReferencedDocument CiiReference(XmlNode r)
        {
            if (r == null) return null;
            return new ReferencedDocument { ID = T(r, "IssuerAssignedID"), IssueDateTime = CiiDate(N(r, "FormattedIssueDateTime")) };
        }

        private static Tax CiiTax(XmlNode t)
        {
            if (t == null) return new Tax();
            return new Tax
            {
                TaxAmount = Dec(T(t, "CalculatedAmount")),
                TypeCode = T(t, "TypeCode"),
                ExemptionReason = T(t, "ExemptionReason"),
                BasisAmount = Dec(T(t, "BasisAmount")),
                AllowanceChargeBasisAmount = Dec(T(t, "AllowanceChargeBasisAmount")),
                CategoryCode = CodeOf(T(t, "CategoryCode")),
                ExemptionReasonCode = CodeOf(T(t, "ExemptionReasonCode")),
                Percent = Dec(T(t, "RateApplicablePercent"))
            };
        }

        private static TradeAllowanceCharge CiiAllowanceCharge(XmlNode c, Code currency)
        {
            decimal actual = Dec(T(c, "ActualAmount"));
            return new TradeAllowanceCharge
            {
                ChargeIndicator = string.Equals(T(c, "ChargeIndicator/Indicator"), "true", StringComparison.OrdinalIgnoreCase),
                BasisAmount = Dec(T(c, "BasisAmount")),
                ActualAmount = actual,
                Amount = actual,
                Currency = currency,
                Reason = T(c, "Reason"),
                Tax = CiiTax(N(c, "CategoryTradeTax"))
            };
        }

        /// <summary>udt:DateTimeString or qdt:DateTimeString below the node, format 102 (yyyyMMdd).</summary>
        private static DateTime? CiiDate(XmlNode n)
        {
            string s = T(n, "DateTimeString");
            if (string.IsNullOrEmpty(s)) return null;
            return DateTime.TryParseExact(s.Trim(), new[] { "yyyyMMdd", "yyyyMM", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) ? dt : (DateTime?)null;
        }

        // ---------------------------------------------------------------- UBL
        private static InvoiceDescriptor ReadUbl(XmlNode root)
        {
            var d = new InvoiceDescriptor();
            d.InvoiceNo = T(root, "ID");
            d.InvoiceDate = UblDate(T(root, "IssueDate"));
            d.Type = ParseType(T(root, "InvoiceTypeCode") ?? T(root, "CreditNoteTypeCode"));
            d.Currency = T(root, "DocumentCurrencyCode");
            foreach (XmlNode n in L(root, "Note"))
                d.Notes.Add(new Note { Content = n.InnerText });
            d.ReferenceOrderNo = T(root, "BuyerReference");
            d.OrderNo = T(root, "OrderReference/ID");
            d.ContractReferencedDocument = UblReference(N(root, "ContractDocumentReference"));
            d.DeliveryNoteReferencedDocument = UblReference(N(root, "DespatchDocumentReference"));
            d.InvoiceReferencedDocument = UblReference(N(root, "BillingReference/InvoiceDocumentReference"));
            d.BillingPeriodStart = UblDate(T(root, "InvoicePeriod/StartDate"));
            d.BillingPeriodEnd = UblDate(T(root, "InvoicePeriod/EndDate"));

            XmlNode seller = N(root, "AccountingSupplierParty/Party");
            d.Seller = UblParty(seller);
            d.SellerContact = UblContact(N(seller, "Contact"));
            d.SellerTaxRegistration = L(seller, "PartyTaxScheme").Select(r => new TaxRegistration { No = T(r, "CompanyID"), SchemeID = Scheme(T(r, "TaxScheme/ID")) }).ToList();
            XmlNode buyer = N(root, "AccountingCustomerParty/Party");
            d.Buyer = UblParty(buyer);
            d.BuyerContact = UblContact(N(buyer, "Contact"));
            d.BuyerTaxRegistration = L(buyer, "PartyTaxScheme").Select(r => new TaxRegistration { No = T(r, "CompanyID"), SchemeID = Scheme(T(r, "TaxScheme/ID")) }).ToList();
            d.Payee = UblParty(N(root, "PayeeParty"));
            d.ShipTo = UblParty(N(root, "Delivery/DeliveryParty"));
            d.ActualDeliveryDate = UblDate(T(root, "Delivery/ActualDeliveryDate"));

            XmlNode pm = N(root, "PaymentMeans");
            if (pm != null)
            {
                d.PaymentMeans = new PaymentMeans { TypeCode = T(pm, "PaymentMeansCode"), Information = A(N(pm, "PaymentMeansCode"), "name"), SEPAMandateReference = T(pm, "PaymentMandate/ID") };
                d.PaymentReference = T(pm, "PaymentID");
                foreach (XmlNode acc in L(pm, "PayeeFinancialAccount"))
                    d.CreditorBankAccounts.Add(new BankAccount { IBAN = T(acc, "ID"), Name = T(acc, "Name"), BIC = T(acc, "FinancialInstitutionBranch/ID") });
                XmlNode debit = N(pm, "PaymentMandate/PayerFinancialAccount");
                if (debit != null)
                    d.DebitorBankAccounts.Add(new BankAccount { IBAN = T(debit, "ID") });
            }
            if (N(root, "PaymentTerms") != null)
                d.PaymentTerms = new PaymentTerms { Description = T(root, "PaymentTerms/Note"), DueDate = UblDate(T(root, "DueDate")) };

            foreach (XmlNode t in L(N(root, "TaxTotal"), "TaxSubtotal"))
                d.Taxes.Add(UblTax(t));
            foreach (XmlNode c in L(root, "AllowanceCharge"))
                d.TradeAllowanceCharges.Add(UblAllowanceCharge(c));

            XmlNode sum = N(root, "LegalMonetaryTotal");
            d.LineTotalAmount = Dec(T(sum, "LineExtensionAmount"));
            d.ChargeTotalAmount = DecN(T(sum, "ChargeTotalAmount"));
            d.AllowanceTotalAmount = DecN(T(sum, "AllowanceTotalAmount"));
            d.TaxBasisAmount = DecN(T(sum, "TaxExclusiveAmount"));
            d.TaxTotalAmount = Dec(T(root, "TaxTotal/TaxAmount"));
            d.GrandTotalAmount = Dec(T(sum, "TaxInclusiveAmount"));
            d.TotalPrepaidAmount = DecN(T(sum, "PrepaidAmount"));
            d.DuePayableAmount = Dec(T(sum, "PayableAmount"));

            foreach (XmlNode li in L(root, "InvoiceLine").Concat(L(root, "CreditNoteLine")))
            {
                var item = new TradeLineItem();
                item.AssociatedDocument.LineID = T(li, "ID");
                foreach (XmlNode n in L(li, "Note"))
                    item.AssociatedDocument.Notes.Add(new Note { Content = n.InnerText });
                XmlNode qty = N(li, "InvoicedQuantity") ?? N(li, "CreditedQuantity");
                item.BilledQuantity = Dec(qty?.InnerText);
                item.UnitCode = A(qty, "unitCode");
                item.LineTotalAmount = DecN(T(li, "LineExtensionAmount"));
                item.Name = T(li, "Item/Name");
                item.Description = T(li, "Item/Description");
                item.SellerAssignedID = T(li, "Item/SellersItemIdentification/ID");
                item.BuyerAssignedID = T(li, "Item/BuyersItemIdentification/ID");
                item.GlobalID = new GlobalID { ID = T(li, "Item/StandardItemIdentification/ID"), SchemeID = A(N(li, "Item/StandardItemIdentification/ID"), "schemeID") };
                item.TaxCategoryCode = T(li, "Item/ClassifiedTaxCategory/ID");
                item.TaxPercent = Dec(T(li, "Item/ClassifiedTaxCategory/Percent"));
                item.TaxType = T(li, "Item/ClassifiedTaxCategory/TaxScheme/ID");
                item.NetUnitPrice = DecN(T(li, "Price/PriceAmount"));
                item.UnitQuantity = DecN(T(li, "Price/BaseQuantity"));
                item.BuyerOrderReferencedDocument = N(li, "OrderLineReference") == null ? null : new ReferencedDocument { ID = T(li, "OrderLineReference/LineID") };
                foreach (XmlNode c in L(li, "AllowanceCharge"))
                    item.TradeAllowanceCharges.Add(UblAllowanceCharge(c));
                d.TradeLineItems.Add(item);
            }
            return d;
        }

        private static Party UblParty(XmlNode p)
        {
            if (p == null) return null;
            return new Party
            {
                ID = new GlobalID { ID = T(p, "PartyIdentification/ID"), SchemeID = A(N(p, "PartyIdentification/ID"), "schemeID") },
                GlobalID = N(p, "EndpointID") == null ? null : new GlobalID { ID = T(p, "EndpointID"), SchemeID = A(N(p, "EndpointID"), "schemeID") },
                Name = T(p, "PartyLegalEntity/RegistrationName") ?? T(p, "PartyName/Name"),
                ContactName = T(p, "Contact/Name"),
                Street = T(p, "PostalAddress/StreetName"),
                Postcode = T(p, "PostalAddress/PostalZone"),
                City = T(p, "PostalAddress/CityName"),
                Country = T(p, "PostalAddress/Country/IdentificationCode")
            };
        }

        private static Contact UblContact(XmlNode c)
        {
            if (c == null) return null;
            return new Contact { Name = T(c, "Name"), PhoneNo = T(c, "Telephone"), EmailAddress = T(c, "ElectronicMail") };
        }

        private static ReferencedDocument UblReference(XmlNode r)
        {
            if (r == null) return null;
            return new ReferencedDocument { ID = T(r, "ID"), IssueDateTime = UblDate(T(r, "IssueDate")) };
        }

        private static Tax UblTax(XmlNode t)
        {
            return new Tax
            {
                BasisAmount = Dec(T(t, "TaxableAmount")),
                TaxAmount = Dec(T(t, "TaxAmount")),
                CategoryCode = CodeOf(T(t, "TaxCategory/ID")),
                Percent = Dec(T(t, "TaxCategory/Percent")),
                ExemptionReason = T(t, "TaxCategory/TaxExemptionReason"),
                ExemptionReasonCode = CodeOf(T(t, "TaxCategory/TaxExemptionReasonCode")),
                TypeCode = T(t, "TaxCategory/TaxScheme/ID")
            };
        }

        private static TradeAllowanceCharge UblAllowanceCharge(XmlNode c)
        {
            decimal amount = Dec(T(c, "Amount"));
            return new TradeAllowanceCharge
            {
                ChargeIndicator = string.Equals(T(c, "ChargeIndicator"), "true", StringComparison.OrdinalIgnoreCase),
                BasisAmount = Dec(T(c, "BaseAmount")),
                ActualAmount = amount,
                Amount = amount,
                Currency = A(N(c, "Amount"), "currencyID"),
                Reason = T(c, "AllowanceChargeReason"),
                Tax = new Tax { CategoryCode = CodeOf(T(c, "TaxCategory/ID")), Percent = Dec(T(c, "TaxCategory/Percent")), TypeCode = T(c, "TaxCategory/TaxScheme/ID") }
            };
        }

        private static DateTime? UblDate(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            return DateTime.TryParseExact(s.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt) ? dt : (DateTime?)null;
        }

        // ---------------------------------------------------------------- helpers
        private static string Path(string path) => string.Join("/", path.Split('/').Select(p => $"*[local-name()='{p}']"));

        private static XmlNode N(XmlNode ctx, string path) => ctx?.SelectSingleNode(Path(path));

        private static IEnumerable<XmlNode> L(XmlNode ctx, string path) => ctx == null ? Enumerable.Empty<XmlNode>() : ctx.SelectNodes(Path(path)).Cast<XmlNode>();

        private static string T(XmlNode ctx, string path)
        {
            XmlNode n = N(ctx, path);
            return n == null ? null : n.InnerText.Trim();
        }

        private static string A(XmlNode n, string attribute) => n?.Attributes?[attribute]?.Value;

        // CII writes FC/VA as schemeID; UBL names the VAT scheme "VAT" in TaxScheme/ID.
        private static TaxRegistrationSchemeID Scheme(string s)
        {
            switch (s)
            {
                case "FC": return TaxRegistrationSchemeID.FC;
                case "VA":
                case "VAT": return TaxRegistrationSchemeID.VA;
                default: return TaxRegistrationSchemeID.Unknown;
            }
        }

        private static decimal Dec(string s) => DecN(s) ?? 0m;

        private static decimal? DecN(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            return decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) ? v : (decimal?)null;
        }

        private static Code? CodeOf(string s) => string.IsNullOrEmpty(s) ? (Code?)null : new Code(s);

        /// <summary>
        /// A type code not listed in this stub's InvoiceType enum reads Unknown here, even where
        /// the library's enum has a value for it.
        /// </summary>
        private static InvoiceType ParseType(string code)
        {
            return int.TryParse(code, out int c) && Enum.IsDefined(typeof(InvoiceType), c) ? (InvoiceType)c : InvoiceType.Unknown;
        }

        /// <summary>XmlDocument.Load closes nothing, but its reader may: the caller reads the stream again afterwards.</summary>
        private class NonClosingStream : Stream
        {
            private readonly Stream _inner;
            public NonClosingStream(Stream inner) { _inner = inner; }
            public override bool CanRead => _inner.CanRead;
            public override bool CanSeek => _inner.CanSeek;
            public override bool CanWrite => false;
            public override long Length => _inner.Length;
            public override long Position { get => _inner.Position; set => _inner.Position = value; }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);
            public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
