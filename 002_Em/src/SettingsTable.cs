/*
 * Defines the one-row "settings" table that holds company details, login fields, pricing options,
 * default codes per entity and caption columns for custom fields. The constructor declares every
 * column, and addCustomFieldsCaptions adds one caption column for each custom string, number and
 * date slot of a domain. LoadOrCreate returns the first stored row, or an unsaved blank record
 * when there is none, and Save replaces the table's contents with the given record. After a
 * structure migration, an empty table is seeded from the company's sysdata record, whose packed
 * fixed-width strings are cut into separate settings.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;

namespace Em
{
  public class SettingsTable : Table 
  {
    /// <summary>
    /// Each fields.Add passes a column name, a caption, a type and a width, and numeric columns
    /// such as KEPYO_LIMIT also pass a second size value (12, 2). The order of these calls is the
    /// order in which the columns are declared.
    /// </summary>
    public SettingsTable(DatabaseWithTables database)
      : base(database)
    {
      name = "settings";
      caption = "Ρυθμίσεις";

      fields.Add("COMPANY_NAME", "Επωνυμία", FieldType.String, 100);
      fields.Add("COMPANY_TITLE", "Εμπορικός Τίτλος", FieldType.String, 100);
      fields.Add("COMPANY_INDUSTRY", "Επάγγελμα", FieldType.String, 100);
      fields.Add("COMPANY_AFM", "ΑΦΜ", FieldType.String, 15);
      fields.Add("COMPANY_DOY", "ΔΟΥ", FieldType.String, 30);
      fields.Add("COMPANY_ADDRESS1", "Διεύθυνση 1", FieldType.String, 30);
      fields.Add("COMPANY_ADDRESS2", "Διεύθυνση 2", FieldType.String, 30);
      fields.Add("COMPANY_CITY", "Πόλη", FieldType.String, 20);
      fields.Add("COMPANY_ZIP", "Τ.Κ.", FieldType.String, 10);
      fields.Add("COMPANY_PHONE", "Τηλέφωνο", FieldType.String, 15);
      fields.Add("COMPANY_FAX", "Τ.Κ.", FieldType.String, 15);
      fields.Add("COMPANY_EMAIL", "Τ.Κ.", FieldType.String, 30);
      fields.Add("COMPANY_WEBSITE", "Τ.Κ.", FieldType.String, 100);
      fields.Add("LAST_MYF_TXN_DATE", "Ημ/νία τελευταίας κίνησης τελευταίας αποστολής ΜΥΦ", FieldType.Date, 10);

      fields.Add("KEPYO_LIMIT", "Οριο ΚΕΠΥΟ", FieldType.Numeric, 12, 2);
      fields.Add("MYFUSERNAME", "Κωδικός ΜΥΦ", FieldType.String, 30);
      fields.Add("MYFPASSWORD", "Συνθηματικό ΜΥΦ", FieldType.String, 30);
      fields.Add("CHECKVATUSERNAME", "Κωδικός Ελέγχου ΑΦΜ", FieldType.String, 30);
      fields.Add("CHECKVATPASSWORD", "Συνθηματικό Ελέγχου ΑΦΜ", FieldType.String, 30);
      fields.Add("INVOICE_WARN_LIMIT", "Οριο ειδοποίησης τιμολογίων", FieldType.Numeric, 12, 2);
      fields.Add("PRICES_INCL_VAT", "Τιμές με ΦΠΑ N/O", FieldType.String, 1);
      fields.Add("LIANIKI_PRICE_CODE", "Τιμοκατάλογος Λιανικής", FieldType.String, 1);
      fields.Add("PRICE_DEC_DIGITS", "Δεκαδικά τιμής", FieldType.Numeric, 2);
      fields.Add("VALUE_DEC_DIGITS", "Δεκαδικά αξίας", FieldType.Numeric, 2);
      fields.Add("THEOR_BLANK_LINES", "Κενές γραμμές σε θεωρημένες", FieldType.Numeric, 2);

      fields.Add("REPORTS_HEADER_1", "Reports Header 1", FieldType.String, 120);
      fields.Add("REPORTS_HEADER_2", "Reports Header 2", FieldType.String, 120);
      fields.Add("REPORTS_HEADER_3", "Reports Header 3", FieldType.String, 120);
      fields.Add("REPORTS_HEADER_4", "Reports Header 4", FieldType.String, 120);

      fields.Add("ITEMS_DEFAULT_TAXCODE1", "", FieldType.String, 4);
      fields.Add("ITEMS_DEFAULT_TAXCODE2", "", FieldType.String, 4);
      fields.Add("ITEMS_DEFAULT_CLASS", "", FieldType.String, 4);
      fields.Add("ITEMS_DEFAULT_CATEGORY", "", FieldType.String, 4);
      fields.Add("ITEMS_DEFAULT_UNITMS", "", FieldType.String, 4);
      fields.Add("ITEMS_DEFAULT_GLLINKAG", "", FieldType.String, 20);
      fields.Add("ITEMS_DEFAULT_GLLINKPV", "", FieldType.String, 20);
      // Items gets 4 string, 2 number and 2 date caption slots, so this call adds 8 columns. Every
      // other domain below uses the same counts.
      addCustomFieldsCaptions(CustomFieldDomain.Items, 4, 2, 2);

      fields.Add("CUSTS_DEFAULT_JOB", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_PTERMS", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_DROM", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_TERR", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_SALESMN", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_FEATURE", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_PRAKTOREIO", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_GROUP", "", FieldType.String, 4);
      fields.Add("CUSTS_DEFAULT_LIMIT", "", FieldType.Numeric, 12, 2);
      fields.Add("CUSTS_DEFAULT_DISC", "", FieldType.Numeric, 6, 2);
      fields.Add("CUSTS_DEFAULT_PRICECODE", "", FieldType.String, 1);
      fields.Add("CUSTS_DEFAULT_ZONH_OMD", "", FieldType.String, 1);
      fields.Add("CUSTS_DEFAULT_STATCODE", "", FieldType.String, 15);
      fields.Add("CUSTS_DEFAULT_BRIDGECODE", "", FieldType.String, 15);
      addCustomFieldsCaptions(CustomFieldDomain.Customers, 4, 2, 2);

      fields.Add("VENDS_DEFAULT_JOB", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_PTERMS", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_DROM", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_TERR", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_ANTIPR", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_FEATURE", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_PRAKTOREIO", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_GROUP", "", FieldType.String, 4);
      fields.Add("VENDS_DEFAULT_LIMIT", "", FieldType.Numeric, 12, 2);
      fields.Add("VENDS_DEFAULT_DISC", "", FieldType.Numeric, 6, 2);
      fields.Add("VENDS_DEFAULT_PRPLHR", "", FieldType.String, 1);
      fields.Add("VENDS_DEFAULT_STATCODE", "", FieldType.String, 15);
      fields.Add("VENDS_DEFAULT_BRIDGECODE", "", FieldType.String, 15);
      addCustomFieldsCaptions(CustomFieldDomain.Vendors, 4, 2, 2);

      // These domains have no default-code columns of their own, so only their caption columns are
      // added.
      addCustomFieldsCaptions(CustomFieldDomain.Axiogrs, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.Accounts, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.Recipes, 4, 2, 2);

      addCustomFieldsCaptions(CustomFieldDomain.Warranties, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.Installations, 4, 2, 2);

      fields.Add("SALES_DEFAULT_SHIPVIA", "", FieldType.String, 4);
      fields.Add("SALES_SEPARATOR_ITEM", "", FieldType.String, 20);
      addCustomFieldsCaptions(CustomFieldDomain.Sales, 4, 2, 2);

      fields.Add("PURCHASES_DEFAULT_SHIPVIA", "", FieldType.String, 4);
      fields.Add("PURCHASES_SEPARATOR_ITEM", "", FieldType.String, 20);
      fields.Add("MARKUP_AFTER_PURCHASE", "", FieldType.Numeric, 1);
      addCustomFieldsCaptions(CustomFieldDomain.Purchases, 4, 2, 2);

      addCustomFieldsCaptions(CustomFieldDomain.Incomes, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.Payments, 4, 2, 2);
      
      fields.Add("PARAGOGI_DEFAULT_SHIPVIA", "", FieldType.String, 4);
      addCustomFieldsCaptions(CustomFieldDomain.Paragogi, 4, 2, 2);

      fields.Add("DIAKINISI_DEFAULT_SHIPVIA", "", FieldType.String, 4);
      addCustomFieldsCaptions(CustomFieldDomain.Diakinish, 4, 2, 2);

      addCustomFieldsCaptions(CustomFieldDomain.Corrections, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.AxTxns, 4, 2, 2);
      addCustomFieldsCaptions(CustomFieldDomain.EcoTxns, 4, 2, 2);

      fields.Add("WORKNOTES_DEFAULT_SHIPVIA", "", FieldType.String, 4);
      addCustomFieldsCaptions(CustomFieldDomain.WorkNotes, 4, 2, 2);

      // Ενημ.Λιανικής
      fields.Add("RETAIL_CONFIGURATION", "Επιλογές Εντατικής Λιανικής", FieldType.String, 65536);

      // A unique key on COMPANY_NAME. Save deletes every row before it inserts, and seeding runs
      // only on an empty table, so after either step the table holds one row.
      indexes.Add("pk", new string[] { "COMPANY_NAME" }, true);

      captionFieldNames = new string[] { "COMPANY_NAME" };
      // Lookups show a single 30-wide company-name column.
      lookupColumns.Add(new QuarofenGridColumn("COMPANY_NAME", "Επωνυμία", 30, -1, HorizontalAlignment.Left));
    }


    /// <summary>
    /// Builds each name as domain code + "_CUSTOM_" + type code + slot index + "_CAPTION". For
    /// example, with domain code D and string code S, strCount 4 yields D_CUSTOM_S1_CAPTION through
    /// D_CUSTOM_S4_CAPTION. Slot indices start at 1, and a count of 0 adds nothing for that type.
    /// Every caption column is a 20-wide string with an empty caption.
    /// </summary>
    void addCustomFieldsCaptions(CustomFieldDomain domain, int strCount, int numCount, int dateCount)
    {
      for (int stri = 1; stri <= strCount; stri++)
      {
        string captionName = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.String) + stri.ToString() + "_CAPTION";
        fields.Add(captionName, String.Empty, FieldType.String, 20);
      }
      for (int numi = 1; numi <= numCount; numi++)
      {
        string captionName = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.Number) + numi.ToString() + "_CAPTION";
        fields.Add(captionName, String.Empty, FieldType.String, 20);
      }
      for (int datei = 1; datei <= dateCount; datei++)
      {
        string captionName = UiInfoManager.GetCode(domain) + "_CUSTOM_" + UiInfoManager.GetCode(CustomFieldType.Date) + datei.ToString() + "_CAPTION";
        fields.Add(captionName, String.Empty, FieldType.String, 20);
      }
    }


    public override object Create()
    {
      return new SettingsRec(this);
    }


    /// <summary>
    /// LoadMany is called with null criteria. If any rows come back, the first one is returned.
    /// Otherwise a fresh record from Create is returned, and it is not inserted, so a caller must
    /// pass it to Save to store it.
    /// </summary>
    public SettingsRec LoadOrCreate()
    {
      List<SettingsRec> records = new List<SettingsRec>();
      LoadMany(null, null, null, records, 0);
      if (records.Count > 0)
        return records[0];
      else
        return (SettingsRec)Create();
    }


    /// <summary>
    /// MassDelete(null) runs before InsertRec, so the given record replaces whatever rows were
    /// there instead of sitting beside them under the unique key.
    /// </summary>
    public void Save(SettingsRec settingsRec)
    {
      MassDelete(null);
      InsertRec(settingsRec);
    }


    /// <summary>
    /// Seeding happens only when Count(null) is 0, so settings that already exist are never
    /// overwritten by a later migration.
    /// </summary>
    protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
    {
      if (Count(null) == 0)
      {
        // Looks up sysdata by SYSID equal to the company id, and if that fails, by the same id
        // prefixed with "AR". If neither lookup finds a record, nothing is inserted and the table
        // stays empty.
        Record sysdataRec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", database.DbName.CompanyId));
        if (sysdataRec == null)
          sysdataRec = database.Environment.RootTables.Sysdata.LoadRec(new PrimaryKey("SYSID", "AR" + database.DbName.CompanyId));
        if (sysdataRec != null)
        {
          string str;
          SettingsRec settingsRec = (SettingsRec)Create();

          settingsRec.CompanyName = Cv.ToString(sysdataRec[("COMPANY")]);

          // ADDRESS is read as 30-character slices at offsets 0, 30, 60 and 90, and each slice is
          // trimmed. For example, characters 30 to 59 become the second address line.
          str = Cv.ToString(sysdataRec[("ADDRESS")]);
          settingsRec.CompanyAddress1 = QuarofenStr.SubStr(str, 0, 30).Trim();
          settingsRec.CompanyAddress2 = QuarofenStr.SubStr(str, 30, 30).Trim();
          settingsRec.CompanyCity = QuarofenStr.SubStr(str, 60, 30).Trim();
          settingsRec.CompanyAfm = QuarofenStr.SubStr(str, 90, 30).Trim();

          // STR4 is cut the same way: three 30-character slices at offsets 0, 30 and 60.
          str = Cv.ToString(sysdataRec[("STR4")]);
          settingsRec.CompanyCommercialTitle = QuarofenStr.SubStr(str, 0, 30).Trim();
          settingsRec.CompanyIndustry = QuarofenStr.SubStr(str, 30, 30).Trim();
          settingsRec.CompanyPhone = QuarofenStr.SubStr(str, 60, 30).Trim();

          settingsRec.KepyoLimit = Cv.ToDecimal((sysdataRec[("NUM2")]));
        
          str = Cv.ToString(sysdataRec[("STR3")]);
          // The two characters at offset 86 of STR3 are parsed as an integer, the number of blank
          // lines.
          settingsRec.BlankLinesOnTheorimenes = Cv.ToInteger(QuarofenStr.SubStr(str, 86, 2));

          settingsRec.InvoiceWarnLimit = Cv.ToDecimal((sysdataRec[("NUM3")]));

          str = Cv.ToString(sysdataRec[("STR3")]);
          // The same STR3 holds more settings: a flag at offset 80, a one-character price-list
          // code at 81, and single-digit price and value decimal counts at 180 and 181.
          settingsRec.PricesInclVat = QuarofenStr.Yes(str, 80);
          settingsRec.LianikiPriceCode = QuarofenStr.SubStr(str, 81, 1);
          settingsRec.PriceDecimalDigits = Cv.ToInteger(QuarofenStr.SubStr(str, 180, 1));
          settingsRec.ValueDecimalDigits = Cv.ToInteger(QuarofenStr.SubStr(str, 181, 1));

          // Ten characters at offset 200 of MYF_DATA are converted to the last-transaction date.
          settingsRec.LastMyfTxnDate = Cv.ToDateTime(QuarofenStr.SubStr(Cv.ToString(sysdataRec[("MYF_DATA")]), 200, 10));

          // MarkupAfterPurchase is set only when a company is open and a user-company record
          // exists for the current user. It is true when the character at offset 6 of Flags is
          // "1". Otherwise it keeps the value Create gave it.
          if (database.Environment.Company != null)
          {
            UserCmpRec userCmpRec = database.Environment.RootTables.UserCmps.LoadRec(database.Environment.User.UserName, database.Environment.Company.Id);
            if (userCmpRec != null)
            {
              settingsRec.MarkupAfterPurchase = QuarofenStr.SubStr(userCmpRec.Flags, 6, 1) == "1";
            }
          }

          settingsRec.Insert();

        }
      }



    }

  }
}
