/*
 * Exposes a settings record as typed properties over its named fields, grouped by area: company
 * details, report headers, legal limits and logins, retail pricing, item, customer and vendor
 * defaults, and defaults for sales, purchases and other document kinds. Every property reads and
 * writes through the base Record's field accessors, and the class declares no storage of its own.
 * Three helpers sit on top. GetCompanyData copies the company fields into a CompanyData for print
 * forms. The custom caption pair builds field names at run time. AugmentTabletXmlNode writes a few
 * pricing settings as attributes on an XML node.
 */
using System;
using EvriRio;

using EvriRio.PrintForms;
using EvriRio.XML;

namespace Em
{
    /// <summary>
    /// Εγγραφή παραμέτρων της εφαρμογής.
    /// </summary>
    public class SettingsRec : Record
    {
        public SettingsRec(Table table) : base(table)
        {
            // Clear is called once here, before any property can be read or written.
            Clear();
        }

        /// <summary>
        /// Επιστρέφει τα στοιχεία της εταιρείας για χρήση στα έντυπα.
        /// </summary>
        /// <returns>Στοιχεία της εταιρείας.</returns>
        public CompanyData GetCompanyData()
        {
            // A new CompanyData is built on each call from the current values of the thirteen
            // company fields; report headers and other settings are not included. Property and
            // field names differ in places, e.g. CompanyCommercialTitle reads COMPANY_TITLE.
            CompanyData data = new CompanyData();
            data.Name = CompanyName;
            data.CommercialTitle = CompanyCommercialTitle;
            data.Industry = CompanyIndustry;
            data.Afm = CompanyAfm;
            data.Doy = CompanyDoy;
            data.Address1 = CompanyAddress1;
            data.Address2 = CompanyAddress2;
            data.City = CompanyCity;
            data.Zip = CompanyZip;
            data.Phone = CompanyPhone;
            data.Fax = CompanyFax;
            data.Email = CompanyEmail;
            data.Website = CompanyWebsite;
            return data;
        }

        // Τα παρακάτω public property proxies που 'τυλίγουν' τα strField και intField χρησιμεύουν στο intelisense. Είναι όλα read/write.

        // ParamCompany

        public string CompanyName { get { return strField("COMPANY_NAME"); } set { setField("COMPANY_NAME", value); } }
        public string CompanyCommercialTitle { get { return strField("COMPANY_TITLE"); } set { setField("COMPANY_TITLE", value); } }
        public string CompanyIndustry { get { return strField("COMPANY_INDUSTRY"); } set { setField("COMPANY_INDUSTRY", value); } }
        public string CompanyAfm { get { return strField("COMPANY_AFM"); } set { setField("COMPANY_AFM", value); } }
        public string CompanyDoy { get { return strField("COMPANY_DOY"); } set { setField("COMPANY_DOY", value); } }
        public string CompanyAddress1 { get { return strField("COMPANY_ADDRESS1"); } set { setField("COMPANY_ADDRESS1", value); } }
        public string CompanyAddress2 { get { return strField("COMPANY_ADDRESS2"); } set { setField("COMPANY_ADDRESS2", value); } }
        public string CompanyCity { get { return strField("COMPANY_CITY"); } set { setField("COMPANY_CITY", value); } }
        public string CompanyZip { get { return strField("COMPANY_ZIP"); } set { setField("COMPANY_ZIP", value); } }
        public string CompanyPhone { get { return strField("COMPANY_PHONE"); } set { setField("COMPANY_PHONE", value); } }
        public string CompanyFax { get { return strField("COMPANY_FAX"); } set { setField("COMPANY_FAX", value); } }
        public string CompanyEmail { get { return strField("COMPANY_EMAIL"); } set { setField("COMPANY_EMAIL", value); } }
        public string CompanyWebsite { get { return strField("COMPANY_WEBSITE"); } set { setField("COMPANY_WEBSITE", value); } }

        // ParamReports

        public string ReportsHeader1 { get { return strField("REPORTS_HEADER_1"); } set { setField("REPORTS_HEADER_1", value); } }
        public string ReportsHeader2 { get { return strField("REPORTS_HEADER_2"); } set { setField("REPORTS_HEADER_2", value); } }
        public string ReportsHeader3 { get { return strField("REPORTS_HEADER_3"); } set { setField("REPORTS_HEADER_3", value); } }
        public string ReportsHeader4 { get { return strField("REPORTS_HEADER_4"); } set { setField("REPORTS_HEADER_4", value); } }
        /// <summary>
        /// Read-only: a new array of headers 1 to 4, in that order, is built on each access.
        /// Assigning into that array does not change the record; write through ReportsHeader1 to
        /// ReportsHeader4 instead.
        /// </summary>
        public string[] ReportsHeaders { get { return new string[] { ReportsHeader1, ReportsHeader2, ReportsHeader3, ReportsHeader4 }; } }
        public DateTime LastMyfTxnDate { get { return dateField("LAST_MYF_TXN_DATE"); } set { setField("LAST_MYF_TXN_DATE", value); } }

        // ParamLegal

        public decimal KepyoLimit { get { return decField("KEPYO_LIMIT"); } set { setField("KEPYO_LIMIT", value); } }
        public string MyfUserName { get { return strField("MYFUSERNAME"); } set { setField("MYFUSERNAME", value); } }
        public string MyfPassword { get { return strField("MYFPASSWORD"); } set { setField("MYFPASSWORD", value); } }
        public string CheckVatUserName { get { return strField("CHECKVATUSERNAME"); } set { setField("CHECKVATUSERNAME", value); } }
        public string CheckVatPassword { get { return strField("CHECKVATPASSWORD"); } set { setField("CHECKVATPASSWORD", value); } }

        // ParamRetail

        public decimal InvoiceWarnLimit { get { return decField("INVOICE_WARN_LIMIT"); } set { setField("INVOICE_WARN_LIMIT", value); } }
        /// <summary>
        /// The stored value is checked with QuarofenStr.Yes while the setter writes "N" or "O", so
        /// both sides must agree on which letters count as yes.
        /// </summary>
        public bool PricesInclVat { get { return QuarofenStr.Yes(strField("PRICES_INCL_VAT")); } set { setField("PRICES_INCL_VAT", value ? "N" : "O"); } }
        /// <summary>
        /// This price code is also sent to tablets as the retail_pricecode attribute by
        /// AugmentTabletXmlNode.
        /// </summary>
        public string LianikiPriceCode { get { return strField("LIANIKI_PRICE_CODE"); } set { setField("LIANIKI_PRICE_CODE", value); } }

        // ParamItems

        public int PriceDecimalDigits { get { return intField("PRICE_DEC_DIGITS"); } set { setField("PRICE_DEC_DIGITS", value); } }
        /// <summary>
        /// Both digit counts are integer fields and are also written to the tablet node as text
        /// through Cv.ToString.
        /// </summary>
        public int ValueDecimalDigits { get { return intField("VALUE_DEC_DIGITS"); } set { setField("VALUE_DEC_DIGITS", value); } }
        public int BlankLinesOnTheorimenes { get { return intField("THEOR_BLANK_LINES"); } set { setField("THEOR_BLANK_LINES", value); } }
        public string ItemsDefaultTaxCode1 { get { return strField("ITEMS_DEFAULT_TAXCODE1"); } set { setField("ITEMS_DEFAULT_TAXCODE1", value); } }
        public string ItemsDefaultTaxCode2 { get { return strField("ITEMS_DEFAULT_TAXCODE2"); } set { setField("ITEMS_DEFAULT_TAXCODE2", value); } }
        public string ItemsDefaultClass { get { return strField("ITEMS_DEFAULT_CLASS"); } set { setField("ITEMS_DEFAULT_CLASS", value); } }
        public string ItemsDefaultCategory { get { return strField("ITEMS_DEFAULT_CATEGORY"); } set { setField("ITEMS_DEFAULT_CATEGORY", value); } }
        public string ItemsDefaultUnitMs { get { return strField("ITEMS_DEFAULT_UNITMS"); } set { setField("ITEMS_DEFAULT_UNITMS", value); } }
        public string ItemsDefaultGlLinkAg { get { return strField("ITEMS_DEFAULT_GLLINKAG"); } set { setField("ITEMS_DEFAULT_GLLINKAG", value); } }
        public string ItemsDefaultGlLinkPv { get { return strField("ITEMS_DEFAULT_GLLINKPV"); } set { setField("ITEMS_DEFAULT_GLLINKPV", value); } }

        // ParamCustomers

        public string CustomersDefaultJob { get { return strField("CUSTS_DEFAULT_JOB"); } set { setField("CUSTS_DEFAULT_JOB", value); } }
        public string CustomersDefaultPayTerms { get { return strField("CUSTS_DEFAULT_PTERMS"); } set { setField("CUSTS_DEFAULT_PTERMS", value); } }
        public string CustomersDefaultDrom { get { return strField("CUSTS_DEFAULT_DROM"); } set { setField("CUSTS_DEFAULT_DROM", value); } }
        public string CustomersDefaultTerr { get { return strField("CUSTS_DEFAULT_TERR"); } set { setField("CUSTS_DEFAULT_TERR", value); } }
        public string CustomersDefaultSalesMan { get { return strField("CUSTS_DEFAULT_SALESMN"); } set { setField("CUSTS_DEFAULT_SALESMN", value); } }
        public string CustomersDefaultFeature { get { return strField("CUSTS_DEFAULT_FEATURE"); } set { setField("CUSTS_DEFAULT_FEATURE", value); } }
        public string CustomersDefaultPraktoreio { get { return strField("CUSTS_DEFAULT_PRAKTOREIO"); } set { setField("CUSTS_DEFAULT_PRAKTOREIO", value); } }
        public string CustomersDefaultGroupCode { get { return strField("CUSTS_DEFAULT_GROUP"); } set { setField("CUSTS_DEFAULT_GROUP", value); } }
        /// <summary>
        /// Property and field names differ here: Plafon maps to CUSTS_DEFAULT_LIMIT and PayTerms to
        /// CUSTS_DEFAULT_PTERMS, so search by field name when tracing storage.
        /// </summary>
        public decimal CustomersDefaultPlafon { get { return decField("CUSTS_DEFAULT_LIMIT"); } set { setField("CUSTS_DEFAULT_LIMIT", value); } }
        public decimal CustomersDefaultDisc { get { return decField("CUSTS_DEFAULT_DISC"); } set { setField("CUSTS_DEFAULT_DISC", value); } }
        public string CustomersDefaultPriceCode { get { return strField("CUSTS_DEFAULT_PRICECODE"); } set { setField("CUSTS_DEFAULT_PRICECODE", value); } }
        public string CustomersDefaultZonhOmadas { get { return strField("CUSTS_DEFAULT_ZONH_OMD"); } set { setField("CUSTS_DEFAULT_ZONH_OMD", value); } }
        public string CustomersDefaultStatCode { get { return strField("CUSTS_DEFAULT_STATCODE"); } set { setField("CUSTS_DEFAULT_STATCODE", value); } }
        public string CustomersDefaultBridgeCode { get { return strField("CUSTS_DEFAULT_BRIDGECODE"); } set { setField("CUSTS_DEFAULT_BRIDGECODE", value); } }

        // ParamVendors

        public string VendorsDefaultJob { get { return strField("VENDS_DEFAULT_JOB"); } set { setField("VENDS_DEFAULT_JOB", value); } }
        public string VendorsDefaultPayTerms { get { return strField("VENDS_DEFAULT_PTERMS"); } set { setField("VENDS_DEFAULT_PTERMS", value); } }
        public string VendorsDefaultDrom { get { return strField("VENDS_DEFAULT_DROM"); } set { setField("VENDS_DEFAULT_DROM", value); } }
        public string VendorsDefaultTerr { get { return strField("VENDS_DEFAULT_TERR"); } set { setField("VENDS_DEFAULT_TERR", value); } }
        public string VendorsDefaultAntipr { get { return strField("VENDS_DEFAULT_ANTIPR"); } set { setField("VENDS_DEFAULT_ANTIPR", value); } }
        public string VendorsDefaultFeature { get { return strField("VENDS_DEFAULT_FEATURE"); } set { setField("VENDS_DEFAULT_FEATURE", value); } }
        public string VendorsDefaultPraktoreio { get { return strField("VENDS_DEFAULT_PRAKTOREIO"); } set { setField("VENDS_DEFAULT_PRAKTOREIO", value); } }
        public string VendorsDefaultGroupCode { get { return strField("VENDS_DEFAULT_GROUP"); } set { setField("VENDS_DEFAULT_GROUP", value); } }
        /// <summary>
        /// Same mapping as on the customer side: Plafon is stored in VENDS_DEFAULT_LIMIT.
        /// </summary>
        public decimal VendorsDefaultPlafon { get { return decField("VENDS_DEFAULT_LIMIT"); } set { setField("VENDS_DEFAULT_LIMIT", value); } }
        public decimal VendorsDefaultDisc { get { return decField("VENDS_DEFAULT_DISC"); } set { setField("VENDS_DEFAULT_DISC", value); } }
        public string VendorsDefaultPrPlhr { get { return strField("VENDS_DEFAULT_PRPLHR"); } set { setField("VENDS_DEFAULT_PRPLHR", value); } }
        public string VendorsDefaultStatCode { get { return strField("VENDS_DEFAULT_STATCODE"); } set { setField("VENDS_DEFAULT_STATCODE", value); } }
        public string VendorsDefaultBridgeCode { get { return strField("VENDS_DEFAULT_BRIDGECODE"); } set { setField("VENDS_DEFAULT_BRIDGECODE", value); } }

        // ParamSales

        public string SalesDefaultShipVia { get { return strField("SALES_DEFAULT_SHIPVIA"); } set { setField("SALES_DEFAULT_SHIPVIA", value); } }
        public string SalesSeparatorItem { get { return strField("SALES_SEPARATOR_ITEM"); } set { setField("SALES_SEPARATOR_ITEM", value); } }

        // ParamPurchases

        public string PurchasesDefaultShipVia { get { return strField("PURCHASES_DEFAULT_SHIPVIA"); } set { setField("PURCHASES_DEFAULT_SHIPVIA", value); } }
        public string PurchasesSeparatorItem { get { return strField("PURCHASES_SEPARATOR_ITEM"); } set { setField("PURCHASES_SEPARATOR_ITEM", value); } }
        /// <summary>
        /// Stored as an integer, unlike the letters behind PricesInclVat. Setting true writes 1 and
        /// false writes 0, and any nonzero value read back counts as true.
        /// </summary>
        public bool MarkupAfterPurchase { get { return intField("MARKUP_AFTER_PURCHASE") != 0; } set { setField("MARKUP_AFTER_PURCHASE", value ? 1 : 0); } }

        // ParamDiakinisi

        public string DiakinisiDefaultShipVia { get { return strField("DIAKINISI_DEFAULT_SHIPVIA"); } set { setField("DIAKINISI_DEFAULT_SHIPVIA", value); } }
        public string ParagogiDefaultShipVia { get { return strField("PARAGOGI_DEFAULT_SHIPVIA"); } set { setField("PARAGOGI_DEFAULT_SHIPVIA", value); } }
        public string WorkNotesDefaultShipVia { get { return strField("WORKNOTES_DEFAULT_SHIPVIA"); } set { setField("WORKNOTES_DEFAULT_SHIPVIA", value); } }
        public string RetailConfiguration { get { return strField("RETAIL_CONFIGURATION"); } set { setField("RETAIL_CONFIGURATION", value); } }

        // Custom fields captions

        public string GetCustomFieldCaption(CustomFieldDomain domain, CustomFieldType type, int oneBasedIndex)
        {
            // Format: {domain}_CUSTOM_{type}{index}_CAPTION
            string name = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(type) + oneBasedIndex + "_CAPTION";
            // The name joins the codes UiInfoManager returns for the domain and the type with the
            // index written as plain decimal digits. If those codes were X and Y, index 3 would
            // give X_CUSTOM_Y3_CAPTION and index 12 X_CUSTOM_Y12_CAPTION. Nothing bounds the index
            // here, so 0 yields X_CUSTOM_Y0_CAPTION.
            return strField(name);
        }

        public void SetCustomFieldCaption(CustomFieldDomain domain, CustomFieldType type, int oneBasedIndex, string value)
        {
            // Format: {domain}_CUSTOM_{type}{index}_CAPTION
            string name = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(type) + oneBasedIndex + "_CAPTION";
            // Builds the name with the same expression as GetCustomFieldCaption. The two must stay
            // identical, or a caption saved here will not be read back there.
            setField(name, value);
        }

        public void AugmentTabletXmlNode(Node companyNode)
        {
            // Writes four attributes on the node passed in: the two digit counts as text, the VAT
            // flag as lowercase true or false rather than the stored letters, and the retail price
            // code as stored.
            companyNode.SetAttribute("value_dec_digits", Cv.ToString(ValueDecimalDigits));
            companyNode.SetAttribute("price_dec_digits", Cv.ToString(PriceDecimalDigits));
            companyNode.SetAttribute("prices_include_vat", PricesInclVat ? "true" : "false");
            companyNode.SetAttribute("retail_pricecode", LianikiPriceCode);
        }
    }
}
