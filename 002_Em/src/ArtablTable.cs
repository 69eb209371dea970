/*
 * Defines the "artabl" parameter table, where many small code lists share one database table: each
 * row is tagged by a three-character PIN_CODE, keyed by PIN_CODE plus PA_CODE, and carries thirty
 * string columns PA_PAR01 to PA_PAR30. The constructor declares the columns, key, lookup grid and
 * the relations through which item, customer, vendor and document tables point at PA_CODE.
 * initSubTables then creates one subtable object per code list, registers it in subTables and
 * indexes it by Code and PinValue; the properties and the two menu builders expose those objects.
 * After each structure migration, onAfterStructureMigration runs three data fix-ups in order: flag
 * defaults for EIS and PLR rows, the version-54 'Ω' prefixing and character shifting, and seeding
 * of countries when the CNT list is empty.
 */
using System;
using System.Collections.Generic;
using Em.Artabl.SubTables;
using System.Windows.Forms;
using EvriRio;
using Em.Artabl;
using Em.Artabl.Records;
using EvriRio.Menus;

namespace Em
{
    /// <summary>
    /// Rows of every code list live in this one table and are told apart by PIN_CODE; each subtable
    /// field below stands for one such list. The fields are assigned only in initSubTables and read
    /// through the properties at the end of the class, so they stay null until initSubTables has
    /// run.
    /// </summary>
    public class ArtablTable : TableWithSubtables
    {
        // βοηθητικοί πίνακες

        // γενικά
        WarehouseSubTable warehouses;
        FpaSubTable fpaCategories;
        
        // πελάτες/προμηθευτές
        JobSubTable jobs;
        PaymentTermSubTable paymentTerms;
        PraktoreioSubTable praktoreia;
        SalesManSubTable salesmen;
        SalesManAltTotalsSubTable salesmenAltTotals;
        AntiprosopoiSubTable antiprosopoi;
        TechnicianSubTable technicians;

        // γενικά
        DromologiaSubTable dromologia;
        FHMSubTable fhm;
        FeatureSubTable features;
        ShippingSubTable shippingMeans;
        TerritorySubTable territories;
        CountrySubTable countries;
        CustomerGroupSubTable customerGroups;
        VendorGroupSubTable vendorGroups;
        BankSubTable banks;
        AxiogrTypeSubTable axiogrTypes;
        AxiogrStatusSubTable axiogrStatuses;
        InstallationCategorySubTable installationCategories;
        CashRegSubTable cashRegisters;
        

        // αποθήκη
        MeasurementUnitSubTable measurementUnits;
        ItemCategorySubTable itemCategories;
        ItemClassSubTable itemClasses;
        SkkSubTable syntelestesKatharouKerdous;
        ItemDimensionColorEntrySubTable itemColors;
        ItemDimensionColorGroupSubTable itemColorGroups;
        ItemDimensionSizeEntrySubTable itemSizes;
        ItemDimensionSizeGroupSubTable itemSizeGroups;
        ItemDimension3dEntrySubTable item3dDim;
        ItemDimension3dGroupSubTable item3dDimGroups;

        // Παραστατικά
        SalesTypeSubTable saleTypes;            // Πωλήσεων
        /// <summary>
        /// Each document kind gets a type subtable, a numbering-series subtable and a journal
        /// subtable. The series and journal fields share their classes, so they are told apart only
        /// by the Pin value and code each receives in initSubTables.
        /// </summary>
        SeriesNumberingSubTable saleNumSeries;  // Σειρών πωλήσεων
        JournalSubTable saleJournals;           // Ημερολογίων πωλήσεων

        PurchTypeSubTable purchTypes;           // Αγορών
        SeriesNumberingSubTable purchNumSeries; // Σειρών αγορών
        JournalSubTable purchJournals;          // Ημερολογίων αγορών

        IncomeTypeSubTable incomeTypes;           // Εισπράξεων
        SeriesNumberingSubTable incomeNumSeries;  // Σειρών εισπράξεων
        JournalSubTable incomeJournals;           // Ημερολογίων εισπράξεων

        PaymentTypeSubTable paymentTypes;           // Πληρωμών
        SeriesNumberingSubTable paymentNumSeries;   // Σειρών πληρωμών
        JournalSubTable paymentJournals;            // Ημερολογίων πληρωμών

        DiakinisiTypeSubTable diakinisiTypes;           // Διακίνησης
        SeriesNumberingSubTable diakinisiNumSeries;     // Σειρών διακίνησης
        JournalSubTable diakinisiJournals;              // Ημερολογίων διακίνησης

        /// <summary>
        /// Import and export have journals but no type or series subtable of their own; in
        /// initSubTables they cover the purchase (AGR) and sale (PVL) codes whose PA_CODE sorts
        /// above 'Ω'.
        /// </summary>
        JournalSubTable importJournals;         // Ημερολογίων εισαγωγής
        JournalSubTable exportJournals;         // Ημερολογίων εξαγωγής

        ParagogiTypeSubTable paragogiTypes;           // Παραγωγής
        SeriesNumberingSubTable paragogiNumSeries;    // Σειρών παραγωγής
        JournalSubTable paragogiJournals;             // Ημερολογίων παραγωγής

        CorrectionTypeSubTable correctionTypes;           // Διομόθωσης
        SeriesNumberingSubTable correctionNumSeries;      // Σειρών διόρθωσης
        JournalSubTable correctionJournals;               // Ημερολογίων διόρθωσης

        AxiogrTxnTypeSubTable axiogrTxnTypes;           // Τύπων κίνησης αξιογράφων
        SeriesNumberingSubTable axiogrTxnNumSeries;     // Σειρών κίνησης αξιογράφων
        JournalSubTable axiogrTxnJournals;              // Ημερολογίων κίνησης αξιογράφων

        EconomicTxnSubTable ecoTxnTypes;           // Τύπων οικονομικών παραστατικών
        SeriesNumberingSubTable ecoTxnNumSeries;   // Σειρών οικονομικών παραστατικών
        JournalSubTable ecoTxnJournals;            // Ημερολογίων οικονομικών παραστατικών

        WorkNoteTypeSubTable workNoteTypes;         // Τύπων δελτίων εργασίας
        SeriesNumberingSubTable workNoteNumSeries;  // Σειρών δελτίων εργασιών
        JournalSubTable workNoteJournals;           // Ημερολογίων δελτίων εργασιών

        TheorTotalsSubTable theorTotals;


        /// <summary>
        /// Declares schema and metadata only: no rows are read or written here, and the subtable
        /// objects are created later in initSubTables.
        /// </summary>
        public ArtablTable(DatabaseWithTables database)
            : base(database)
        {
            name = "artabl";
            caption = "Πίνακες παραμέτρων";
            // PIN_CODE (3 characters) selects the list a row belongs to, PA_CODE (4 characters) is
            // the code inside that list, and PA_DESCR is its description. Three-letter strings
            // used by the migrations below, such as 'PVL', 'HIP' or 'CNT', are matched against
            // PIN_CODE.
            fields.Add("PIN_CODE", "Πίνακας", FieldType.String, 3);
            fields.Add("PA_CODE", "Κωδικός παραμέτρου", FieldType.String, 4);
            fields.Add("PA_DESCR", "Περιγραφή", FieldType.String, 100);
            // Adds PA_PAR01 to PA_PAR30, thirty 100-character string columns that the migrations
            // below treat differently per PIN_CODE. The two-digit padding matters: for x = 7,
            // PadLeft gives "07" and the column is PA_PAR07. The migration loop,
            // InsertTwoBlankSpaces and RemoveTwoExtraSpaces build column names the same way, so
            // they must keep the same padding.
            for (int x = 1; x <= 30; x++)
            {
                string param_suffix = x.ToString().PadLeft(2, '0');
                fields.Add("PA_PAR" + param_suffix, "Παράμετρος " + param_suffix, FieldType.String, 100);
            }
            // Unique key over (PIN_CODE, PA_CODE). The same PA_CODE may appear in several lists
            // but only once per list. migrateCountries only inserts when the CNT list is empty, so
            // its inserts cannot clash with this key.
            indexes.Add("pk", new String[] { "PIN_CODE", "PA_CODE" }, true);

            // Records are captioned by PA_DESCR. The lookup grid shows code and description, with
            // the numbers 3 and 35 passed straight to QuarofenGridColumn. Lookups sort by
            // PIN_CODE, then PA_CODE, so entries of one list stay together.
            captionFieldNames = new String[] { "PA_DESCR" };
            lookupColumns.Add(new QuarofenGridColumn("PA_CODE", "Κωδικός", 3));
            lookupColumns.Add(new QuarofenGridColumn("PA_DESCR", "Περιγραφή", 35));
            lookupOrder = "PIN_CODE,PA_CODE";

            // Each Relation gets another table, a relation name, a caption, an empty string, this
            // table's PA_CODE and a column of the other table, pairing that column with PA_CODE.
            // Relation names combine a per-table prefix (items_, custs_, vends_, armast_ and so
            // on) with a three-letter suffix, so names stay distinct across tables. Only PA_CODE
            // is named on this side; PIN_CODE is not part of any relation.
            relations.Add(new Relation("arinvt", "items_cls", "Είδη (Ομάδα)", "", "PA_CODE", "CLASS"));
            relations.Add(new Relation("arinvt", "items_cat", "Είδη (Κατηγορία)", "", "PA_CODE", "CATEGORY"));
            relations.Add(new Relation("arinvt", "items_mes", "Είδη (Μον. Μετρ.)", "", "PA_CODE", "UNITMS"));
            relations.Add(new Relation("arinvt", "items_skx", "Είδη (Σ.Κ.Κ.Χονδ.)", "", "PA_CODE", "SKK_XONDR"));
            relations.Add(new Relation("arinvt", "items_skl", "Είδη (Σ.Κ.Κ.Λιαν.)", "", "PA_CODE", "SKK_LIAN"));
            relations.Add(new Relation("arinvt", "items_clg", "Είδη (Χρωματολόγιο)", "", "PA_CODE", "DIM_COLOR_GROUP"));
            relations.Add(new Relation("arinvt", "items_szg", "Είδη (Μεγεθολόγιο)", "", "PA_CODE", "DIM_SIZE_GROUP"));
            relations.Add(new Relation("arinvt", "items_3dg", "Είδη (Διαστασολόγιο 3)", "", "PA_CODE", "DIM_3D_GROUP"));

            // Customer columns JOB, PTERMS, TERR, SALESMN, DROM, FEATURE and PRAKTOREIO are
            // linked; several of these column names recur in the vendor and document relations
            // that follow.
            relations.Add(new Relation("arcust", "custs_job", "Πελάτες (Επάγγελμα)", "", "PA_CODE", "JOB"));
            relations.Add(new Relation("arcust", "custs_trm", "Πελάτες (Τρ. Πληρ.)", "", "PA_CODE", "PTERMS"));
            relations.Add(new Relation("arcust", "custs_ter", "Πελάτες (Περιοχή)", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("arcust", "custs_slm", "Πελάτες (Πωλητές)", "", "PA_CODE", "SALESMN"));
            relations.Add(new Relation("arcust", "custs_drm", "Πελάτες (Δρομολ.)", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("arcust", "custs_ftr", "Πελάτες (Χαρακτηρ.)", "", "PA_CODE", "FEATURE"));
            relations.Add(new Relation("arcust", "custs_pra", "Πελάτες (Πρακτορείο)", "", "PA_CODE", "PRAKTOREIO"));

            // Vendors link the same kinds of columns as customers, except that ANTIPR takes the
            // place of SALESMN and there is no PRAKTOREIO link.
            relations.Add(new Relation("apvend", "vends_job", "Προμηθ. (Επάγγελμα)", "", "PA_CODE", "JOB"));
            relations.Add(new Relation("apvend", "vends_trm", "Προμηθ. (Τρ. Πληρ.)", "", "PA_CODE", "PTERMS"));
            relations.Add(new Relation("apvend", "vends_ter", "Προμηθ. (Περιοχή)", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("apvend", "vends_slm", "Προμηθ. (Αντιπρ.)", "", "PA_CODE", "ANTIPR"));
            relations.Add(new Relation("apvend", "vends_drm", "Προμηθ. (Δρομολ.)", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("apvend", "vends_ftr", "Προμηθ. (Χαρακτηρ.)", "", "PA_CODE", "FEATURE"));

            // Document headers and their line tables come in pairs (armast/artran, apmast/aptran,
            // diamast/diatran, parmast/partran). In each pair, INVCODE links the document code.
            relations.Add(new Relation("armast", "armast_pvl", "Πωλήσεις, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("armast", "armast_slm", "Πωλήσεις, Πωλητής", "", "PA_CODE", "SALESMN"));
            relations.Add(new Relation("armast", "armast_ter", "Πωλήσεις, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("armast", "armast_drm", "Πωλήσεις, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("armast", "armast_pra", "Πωλήσεις, Πρακτορείο", "", "PA_CODE", "PRAKTOREIO"));
            relations.Add(new Relation("armast", "armast_shp", "Πωλήσεις, Μεταφ.μέσο", "", "PA_CODE", "SHIPVIA"));
            relations.Add(new Relation("armast", "armast_trm", "Πωλήσεις, Τρόπος πληρωμής", "", "PA_CODE", "PTERMS"));
            relations.Add(new Relation("armast", "armast_poc", "Πωλήσεις, Κωδ.Σχετ.Παρ/κού", "", "PA_CODE", "PO_CODE"));

            // Line tables also link item-level columns such as CLASS, CATEGORY and APXVROS and the
            // dimension columns DIM_COLOR, DIM_SIZE and DIM_3D, which header tables mostly do not
            // carry.
            relations.Add(new Relation("artran", "artran_pvl", "Γραμμές πωλήσεων, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("artran", "artran_slm", "Γραμμές πωλήσεων, Πωλητής", "", "PA_CODE", "SALESMN"));
            relations.Add(new Relation("artran", "artran_ter", "Γραμμές πωλήσεων, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("artran", "artran_drm", "Γραμμές πωλήσεων, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("artran", "artran_apx", "Γραμμές πωλήσεων, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("artran", "artran_cla", "Γραμμές πωλήσεων, Ομάδα είδους", "", "PA_CODE", "CLASS"));
            relations.Add(new Relation("artran", "artran_cat", "Γραμμές πωλήσεων, Κατηγορία είδους", "", "PA_CODE", "CATEGORY"));
            relations.Add(new Relation("artran", "artran_cle", "Γραμμές πωλήσεων, Χρώμα", "", "PA_CODE", "DIM_COLOR"));
            relations.Add(new Relation("artran", "artran_sze", "Γραμμές πωλήσεων, Μεγεθος", "", "PA_CODE", "DIM_SIZE"));
            relations.Add(new Relation("artran", "artran_3de", "Γραμμές πωλήσεων, Διαστ.3", "", "PA_CODE", "DIM_3D"));

            relations.Add(new Relation("apmast", "apmast_agr", "Αγορές, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("apmast", "apmast_slm", "Αγορές, Πωλητής", "", "PA_CODE", "SALESMN"));
            relations.Add(new Relation("apmast", "apmast_ter", "Αγορές, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("apmast", "apmast_drm", "Αγορές, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("apmast", "apmast_pra", "Αγορές, Πρακτορείο", "", "PA_CODE", "PRAKTOREIO"));
            relations.Add(new Relation("apmast", "apmast_shp", "Αγορές, Μεταφ.μέσο", "", "PA_CODE", "SHIPVIA"));
            relations.Add(new Relation("apmast", "apmast_trm", "Αγορές, Τρόπος πληρωμής", "", "PA_CODE", "PTERMS"));
            relations.Add(new Relation("apmast", "apmast_poc", "Αγορές, Κωδ.Σχετ.Παρ/κού", "", "PA_CODE", "PO_CODE"));

            relations.Add(new Relation("aptran", "aptran_agr", "Γραμμές αγορών, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("aptran", "aptran_slm", "Γραμμές αγορών, Πωλητής", "", "PA_CODE", "SALESMN"));
            relations.Add(new Relation("aptran", "aptran_ter", "Γραμμές αγορών, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("aptran", "aptran_drm", "Γραμμές αγορών, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("aptran", "aptran_apx", "Γραμμές αγορών, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("aptran", "aptran_cla", "Γραμμές αγορών, Ομάδα είδους", "", "PA_CODE", "CLASS"));
            relations.Add(new Relation("aptran", "aptran_cat", "Γραμμές αγορών, Κατηγορία είδους", "", "PA_CODE", "CATEGORY"));
            relations.Add(new Relation("aptran", "aptran_cle", "Γραμμές αγορών, Χρώμα", "", "PA_CODE", "DIM_COLOR"));
            relations.Add(new Relation("aptran", "aptran_sze", "Γραμμές αγορών, Μεγεθος", "", "PA_CODE", "DIM_SIZE"));
            relations.Add(new Relation("aptran", "aptran_3de", "Γραμμές αγορών, Διαστ.3", "", "PA_CODE", "DIM_3D"));

            // Movement headers and lines link both APXVROS and DIAKAPX to PA_CODE, each under its
            // own relation name.
            relations.Add(new Relation("diamast", "diamast_dia", "Διακίνηση, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("diamast", "diamast_ter", "Διακίνηση, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("diamast", "diamast_drm", "Διακίνηση, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("diamast", "diamast_shp", "Διακίνηση, Μεταφ.μέσο", "", "PA_CODE", "SHIPVIA"));
            relations.Add(new Relation("diamast", "diamast_poc", "Διακίνηση, Κωδ.Σχετ.Παρ/κού", "", "PA_CODE", "PO_CODE"));
            relations.Add(new Relation("diamast", "diamast_apx", "Διακίνηση, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("diamast", "diamast_dap", "Διακίνηση, Συμβαλλ.αποθ.χώρος", "", "PA_CODE", "DIAKAPX"));

            relations.Add(new Relation("diatran", "diatran_dia", "Γραμμές διακίνησης, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("diatran", "diatran_ter", "Γραμμές διακίνησης, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("diatran", "diatran_drm", "Γραμμές διακίνησης, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("diatran", "diatran_cla", "Γραμμές διακίνησης, Ομάδα είδους", "", "PA_CODE", "CLASS"));
            relations.Add(new Relation("diatran", "diatran_apx", "Γραμμές διακίνησης, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("diatran", "diatran_dap", "Γραμμές διακίνησης, Συμβαλλ.αποθ.χώρος", "", "PA_CODE", "DIAKAPX"));
            relations.Add(new Relation("diatran", "diatran_cle", "Γραμμές διακίνησης, Χρώμα", "", "PA_CODE", "DIM_COLOR"));
            relations.Add(new Relation("diatran", "diatran_sze", "Γραμμές διακίνησης, Μεγεθος", "", "PA_CODE", "DIM_SIZE"));
            relations.Add(new Relation("diatran", "diatran_3de", "Γραμμές διακίνησης, Διαστ.3", "", "PA_CODE", "DIM_3D"));

            // Production headers link their dimensions under PAR_DIM_COLOR, PAR_DIM_SIZE and
            // PAR_DIM_3D, while production lines use DIM_COLOR, DIM_SIZE and DIM_3D like the other
            // line tables.
            relations.Add(new Relation("parmast", "parmast_par", "Παραγωγή, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("parmast", "parmast_ter", "Παραγωγή, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("parmast", "parmast_drm", "Παραγωγή, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("parmast", "parmast_shp", "Παραγωγή, Μεταφ.μέσο", "", "PA_CODE", "SHIPVIA"));
            relations.Add(new Relation("parmast", "parmast_poc", "Παραγωγή, Κωδ.Σχετ.Παρ/κού", "", "PA_CODE", "PO_CODE"));
            relations.Add(new Relation("parmast", "parmast_apx", "Παραγωγή, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("parmast", "parmast_cle", "Παραγωγή, Χρώμα", "", "PA_CODE", "PAR_DIM_COLOR"));
            relations.Add(new Relation("parmast", "parmast_sze", "Παραγωγή, Μεγεθος", "", "PA_CODE", "PAR_DIM_SIZE"));
            relations.Add(new Relation("parmast", "parmast_3de", "Παραγωγή, Διαστ.3", "", "PA_CODE", "PAR_DIM_3D"));

            relations.Add(new Relation("partran", "partran_par", "Γραμμές παραγωγής, Παρ/κό", "", "PA_CODE", "INVCODE"));
            relations.Add(new Relation("partran", "partran_ter", "Γραμμές παραγωγής, Περιοχή", "", "PA_CODE", "TERR"));
            relations.Add(new Relation("partran", "partran_drm", "Γραμμές παραγωγής, Δρομολόγιο", "", "PA_CODE", "DROM"));
            relations.Add(new Relation("partran", "partran_cla", "Γραμμές παραγωγής, Ομάδα είδους", "", "PA_CODE", "CLASS"));
            relations.Add(new Relation("partran", "partran_apx", "Γραμμές παραγωγής, Αποθ.χώρος", "", "PA_CODE", "APXVROS"));
            relations.Add(new Relation("partran", "partran_cle", "Γραμμές παραγωγής, Χρώμα", "", "PA_CODE", "DIM_COLOR"));
            relations.Add(new Relation("partran", "partran_sze", "Γραμμές παραγωγής, Μεγεθος", "", "PA_CODE", "DIM_SIZE"));
            relations.Add(new Relation("partran", "partran_3de", "Γραμμές παραγωγής, Διαστ.3", "", "PA_CODE", "DIM_3D"));


        }




        /// <summary>
        /// Factory for new records of this table: any row, whatever its PIN_CODE, is created as an
        /// ArtablRec bound to this table. insertCountry uses Countries.Create instead, which it
        /// casts to CountryArtablRec.
        /// </summary>
        public override object Create()
        {
            return new ArtablRec(this);
        }


        /// <summary>
        /// The base migration runs first, then the three data steps in a fixed order, on every
        /// migration. Each step guards itself: migrateIncPayCheck only fills blank characters,
        /// migrateImportExportInvCodes acts only when the upgrade crosses into version 54, and
        /// migrateCountries acts only when no CNT row exists.
        /// </summary>
        protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
        {
            base.onAfterStructureMigration(existingVersion, targetVersion);
            migrateIncPayCheck();
            // Gets both versions because it acts only on an upgrade from 53 or older to 54 or
            // newer.
            migrateImportExportInvCodes(existingVersion, targetVersion);
            migrateCountries(existingVersion, targetVersion);
        }


        /// <summary>
        /// Εξασφαλίζει χαρακτήρα ισότητας στον κωδικό της πληρωμής ή της εισπράξης
        /// </summary>
        private void migrateIncPayCheck()
        {
            // LoadMany fills the list with rows matching the SQL condition, here all rows of the
            // EIS list. Each row that needs the change is saved by its own Update call rather than
            // by one mass update.
            List<ArtablRec> list = new List<ArtablRec>();
            LoadMany("PIN_CODE = 'EIS'", null, null, list, 0);
            foreach (ArtablRec rec in list)
            {
                // A blank character at position 2 of PA_PAR01, as QuarofenStr counts it, is set to
                // "N". Rows that already hold a value there are left as they are, so running this
                // again changes nothing more.
                if (QuarofenStr.SubStr(rec.PaPar01, 2, 1).Trim().Length == 0)
                {
                    rec.PaPar01 = QuarofenStr.SetSubStr(rec.PaPar01, "N", 2, 1);
                    rec.Update();
                }
            }

            // Same check and change for the rows of the PLR list.
            LoadMany("PIN_CODE = 'PLR'", null, null, list, 0);
            foreach (ArtablRec rec in list)
            {
                if (QuarofenStr.SubStr(rec.PaPar01, 2, 1).Trim().Length == 0)
                {
                    rec.PaPar01 = QuarofenStr.SetSubStr(rec.PaPar01, "N", 2, 1);
                    rec.Update();
                }
            }
        }



        // αναζητήσεις κωδικών εισαγωγής/εξαγωγής και ημερολοίων (εισαγωγών/εξαγωγών) με ή χωρίς ελληνικό αλφάβητο - προ v54
        private void migrateImportExportInvCodes(int existingVersion, int targetVersion)
        {
            // Runs only for a database moving from version 53 or older to 54 or newer. For
            // example, 50→54 and 53→60 continue, while 54→55 and 50→53 return at once.
            if (existingVersion > 53)
                return;
            if (targetVersion < 54)
                return;

            // αν υπάρχουν πλέον κωδικοί εισαγωγής/εξαγωγής με ελληνικό χαρακτήρα, 
            // προφανώς το πρόγραμμα το είχε τρέξει μια φορά, οπότε δεν θέλει γίνει κάτι άλλο.
            if (Count("PIN_CODE = 'PVL' AND PA_CODE LIKE '%Ω51'") > 0)
                return;
            
            // Every change below runs in one driver transaction. Either all mass updates are
            // committed together, or on any exception all are rolled back and the exception goes
            // to the caller. The LIKE check above matches the result of this step: a PVL code '51'
            // becomes 'Ω51' below.
            database.Driver.BeginTransaction();
            // The first MassUpdate puts 'Ω' in front of every PA_CODE above '50' in the PVL, AGR,
            // SIN and SOT lists. It uses the driver's concatenation expression, so the SQL suits
            // the database in use. The test compares strings: '51', '60' and '500' qualify, while
            // '50' and '10' do not. In initSubTables, import and export journals select codes with
            // PA_CODE > 'Ω' and sale and purchase journals with PA_CODE < 'Ω'.
            try
            {
                // Κωδ. Παρ.
                MassUpdate("PA_CODE = " + database.Driver.GenerateConcatenationExpression(new string[] { "'Ω'", "PA_CODE" }),
                    "PA_CODE > '50' AND (PIN_CODE = 'PVL' OR PIN_CODE = 'AGR' OR PIN_CODE = 'SIN' OR PIN_CODE = 'SOT')");

                // Παρ.
                for (int i = 1; i <= 30; i++)
                {
                    // In the HIA (import journals) and HIP (export journals) lists, each PA_PARnn
                    // column that is not '' gets the same 'Ω' prefix, one MassUpdate per column;
                    // for example, a PA_PAR03 value 'A51' becomes 'ΩA51'.
                    String paparN = "PA_PAR" + i.ToString().PadLeft(2, '0');
                    MassUpdate(paparN + " = " + database.Driver.GenerateConcatenationExpression(new string[] { "'Ω'", paparN }),
                        "(PIN_CODE = 'HIP' OR PIN_CODE = 'HIA') AND " + paparN + " <> ''");
                }
                
                // ενσωμάτωση δύο κενών χαρακτήρων που λείπουν από κάποια
                InsertTwoBlankSpaces(14, 2, new string[] { "PVL", "AGR" }); // Παρ.14
                // These calls build on each other: each works on the value left by the earlier
                // ones, so a later position counts the spaces already added. For PVL and AGR,
                // PA_PAR09 gets spaces at 2, then 8, then 14, so 'ABCDEFGHIJKL' becomes 'AB
                // CDEFGHIJKL', then 'AB  CDEF  GHIJKL', then 'AB  CDEF  GHIJ  KL'. Reordering or
                // repeating calls for the same column and PIN_CODE changes the result.
                InsertTwoBlankSpaces(6, 2, new string[] { "DIA", "PAR" }); // Παρ.6
                InsertTwoBlankSpaces(8, 12, new string[] { "PVL", "AGR" }); // Παρ.8
                InsertTwoBlankSpaces(9, 2, new string[] { "PVL", "AGR" }); // Παρ.9
                InsertTwoBlankSpaces(4, 2, new string[] { "PAR", "DIA" }); // Παρ.4
                InsertTwoBlankSpaces(2, 2, new string[] { "WNT" }); // Παρ.2
                InsertTwoBlankSpaces(9, 8, new string[] { "PVL", "AGR" }); // Παρ.9
                InsertTwoBlankSpaces(4, 8, new string[] { "PAR", "DIA" }); // Παρ.4
                InsertTwoBlankSpaces(2, 8, new string[] { "WNT" }); // Παρ.2
                InsertTwoBlankSpaces(9, 14, new string[] { "PVL", "AGR" }); // Παρ.9
                InsertTwoBlankSpaces(4, 14, new string[] { "PAR", "DIA" }); // Παρ.4
                InsertTwoBlankSpaces(2, 14, new string[] { "WNT" }); // Παρ.2
                InsertTwoBlankSpaces(10, 2, new string[] { "PVL", "AGR" }); // Παρ.10
                InsertTwoBlankSpaces(5, 2, new string[] { "PAR", "DIA" }); // Παρ.5
                // EIS, PLR and ECO share PA_PAR03 here, while ATT and COR share PA_PAR04. Calls
                // for different PIN_CODE sets never touch the same rows, even when they name the
                // same column.
                InsertTwoBlankSpaces(3, 2, new string[] { "EIS", "PLR", "ECO" }); // Παρ.3
                InsertTwoBlankSpaces(4, 2, new string[] { "ATT", "COR" }); // Παρ.4
                InsertTwoBlankSpaces(4, 2, new string[] { "WNT" }); // Παρ.4
                InsertTwoBlankSpaces(1, 2, new string[] { "NST" }); // Παρ.1
                InsertTwoBlankSpaces(2, 2, new string[] { "SLM" }); // Παρ.2
                // PA_PAR06 of EIS and PLR gets spaces at 2 and then at 7 of the widened value:
                // 'ABCDEFGH' becomes 'AB  CDEFGH' and then 'AB  CDE  FGH'.
                InsertTwoBlankSpaces(6, 2, new string[] { "EIS", "PLR" }); // Παρ.6
                InsertTwoBlankSpaces(3, 2, new string[] { "ATT" }); // Παρ.3
                InsertTwoBlankSpaces(6, 7, new string[] { "EIS", "PLR" }); // Παρ.6
                InsertTwoBlankSpaces(3, 7, new string[] { "ATT" }); // Παρ.3

                database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Rolling back before rethrowing undoes every mass update above, so the lists are
                // left as they were before this step began.
                database.Driver.RollbackTransaction();
                throw ex;
            }
        }



        /// <summary>
        /// Inserts two spaces into one PA_PARnn column at a zero-based offset, in every row whose
        /// PIN_CODE is in pinCodes, with one MassUpdate. SQL SUBSTR counts from 1, so SUBSTR(col,
        /// 1, p) keeps the first p characters and SUBSTR(col, p + 1) keeps the rest. For p = 2 and
        /// 'ABCDEF', the new value is 'AB' + '  ' + 'CDEF' = 'AB  CDEF'. Nothing checks the current
        /// content, so a second call with the same arguments adds two more spaces.
        /// </summary>
        public void InsertTwoBlankSpaces(int paparNo_oneBased, int position_zeroBased, string[] pinCodes)
        {
            // The two counts use different bases: paparNo_oneBased = 14 selects PA_PAR14, while
            // position_zeroBased counts characters from 0.
            string paparN = "PA_PAR" + paparNo_oneBased.ToString().PadLeft(2, '0');
            string mustInsert = database.Driver.GenerateConcatenationExpression(new string[] { 
                "SUBSTR(" + paparN + ", 1, " + position_zeroBased.ToString() + ")",
                "'  '",
                "SUBSTR(" + paparN + ", " + (position_zeroBased + 1).ToString() + ")"
            });

            // Builds one equality per code. A null code becomes '', and single quotes are doubled
            // so the code stays inside its SQL literal. The conditions are joined with OR, so
            // {"PVL", "AGR"} gives PIN_CODE = 'PVL' OR PIN_CODE = 'AGR'.
            List<string> pinconditions = new List<string>();
            foreach (string pincode in pinCodes)
                pinconditions.Add("PIN_CODE = '" + (pincode ?? "").Replace("'", "''") + "'");
            // The SET expression reads the column's old value, so each row is rewritten from its
            // own content in a single statement.
            MassUpdate(paparN + " = " + mustInsert, string.Join(" OR ", pinconditions.ToArray()));
        }



        /// <summary>
        /// Inverse of InsertTwoBlankSpaces: removes the two characters at the zero-based offset by
        /// keeping SUBSTR(col, 1, p) and everything from one-based position p + 3. It only changes
        /// rows whose two characters there are both spaces. For p = 2, 'AB  CDEF' becomes 'AB' +
        /// 'CDEF', while 'ABCDEF' is left alone. pinCodes is a params array, so codes can be listed
        /// directly in the call.
        /// </summary>
        public void RemoveTwoExtraSpaces(int paparNo_oneBased, int position_zeroBased, params string[] pinCodes)
        {
            string paparN = "PA_PAR" + paparNo_oneBased.ToString().PadLeft(2, '0');
            string newValue = database.Driver.GenerateConcatenationExpression(new string[] { 
                "SUBSTR(" + paparN + ", 1, " + position_zeroBased.ToString() + ")",
                "SUBSTR(" + paparN + ", " + (position_zeroBased + 3).ToString() + ")"
            });

            List<string> pinconditions = new List<string>();
            foreach (string pincode in pinCodes)
                pinconditions.Add("PIN_CODE = '" + (pincode ?? "").Replace("'", "''") + "'");

            // The OR list is wrapped in parentheses because it is joined to the space test with
            // AND; without them, AND would bind more tightly and the space test would apply only
            // to the last PIN_CODE.
            string where = "(" + string.Join(" OR ", pinconditions.ToArray()) + ") AND SUBSTR(" + paparN + ", " + (position_zeroBased + 1).ToString() + ", 2) = '  '";

            MassUpdate(paparN + " = " + newValue, where);
        }
        

        /// <summary>
        /// Προσθέτει, εάν δεν υπάρχουν, τις χώρες της ΕΕ με κωδικούς ανάλογους του vies και της eurostat.
        /// </summary>
        private void migrateCountries(int existingVersion, int targetVersion)
        {
            // Seeds countries only when the CNT list has no rows at all. If even one country
            // exists, none of the defaults is added. Once seeded, later migrations return here
            // without inserting anything.
            if (Count("PIN_CODE = 'CNT'") > 0)
                return;

            // default countries in EU
            insertCountry("AT", "Αυστρία", true);
            insertCountry("BE", "Βέλγιο", true);
            insertCountry("BG", "Βουλγαρία", true);
            insertCountry("FR", "Γαλλία", true);
            insertCountry("DE", "Γερμανία", true);
            insertCountry("DK", "∆ανία", true);
            insertCountry("GR", "Ελλάδα", true);
            insertCountry("EE", "Εσθονία", true);
            insertCountry("GB", "Ηνωμένο Βασίλειο", true);
            insertCountry("IE", "Ιρλανδία", true);
            insertCountry("ES", "Ισπανία", true);
            insertCountry("IT", "Ιταλία", true);
            insertCountry("NL", "Κάτω Χώρες(Ολλανδία)", true);
            insertCountry("CY", "Κύπρος", true);
            insertCountry("LV", "Λετονία", true);
            insertCountry("LT", "Λιθουανία", true);
            insertCountry("LU", "Λουξεμβούργο", true);
            insertCountry("MT", "Μάλτα", true);
            insertCountry("HU", "Ουγγαρία", true);
            insertCountry("PL", "Πολωνία", true);
            insertCountry("PT", "Πορτογαλία", true);
            insertCountry("RO", "Ρουμανία", true);
            insertCountry("SK", "Σλοβακία", true);
            insertCountry("SI", "Σλοβενία", true);
            insertCountry("SE", "Σουηδία", true);
            insertCountry("CZ", "Τσέχικη ∆ημοκρατία", true);
            insertCountry("FI", "Φινλανδία ", true);

        }


        /// <summary>
        /// Creates the record through the Countries subtable, so it is a CountryArtablRec, and
        /// takes PinCode from that subtable's Code so the row lands in the country list. The
        /// two-letter code goes into both PA_CODE and InstrastatCountryCode, so 'GR' is stored as
        /// PA_CODE 'GR' with Intrastat code 'GR'. This relies on initSubTables having set
        /// countries.
        /// </summary>
        private void insertCountry(string code, string title, bool insideEU)
        {
            CountryArtablRec record = (CountryArtablRec)Countries.Create();
            record.PinCode = Countries.Code;
            record.PaCode = code;
            record.PaDescr = title;
            record.InstrastatCountryCode = code;
            record.InsideEU = insideEU;
            record.Insert();
        }
        


        /// <summary>
        /// Creates every subtable with this table as owner, adds each one to subTables and builds
        /// two lookup maps from that list. Series and journal subtables share their classes and
        /// differ only by constructor arguments: a Pin value, a three-letter code and a title.
        /// Journals also get a number (30 for sales and purchases, 15 for the rest), a second code
        /// such as 'PVL' or 'EIS', the caption "Παρ/κά" and a PA_CODE filter.
        /// </summary>
        protected override void initSubTables()
        {
            warehouses = new WarehouseSubTable(this);
            fpaCategories = new FpaSubTable(this);
            jobs = new JobSubTable(this);
            paymentTerms = new PaymentTermSubTable(this);
            praktoreia = new PraktoreioSubTable(this);
            salesmen = new SalesManSubTable(this);
            salesmenAltTotals = new SalesManAltTotalsSubTable(this);
            antiprosopoi = new AntiprosopoiSubTable(this);
            technicians = new TechnicianSubTable(this);
            dromologia = new DromologiaSubTable(this);
            features = new FeatureSubTable(this);
            shippingMeans = new ShippingSubTable(this);
            territories = new TerritorySubTable(this);
            countries = new CountrySubTable(this);
            customerGroups = new CustomerGroupSubTable(this);
            vendorGroups = new VendorGroupSubTable(this);
            banks = new BankSubTable(this);
            axiogrTypes = new AxiogrTypeSubTable(this);
            axiogrStatuses = new AxiogrStatusSubTable(this);
            installationCategories = new InstallationCategorySubTable(this);
            cashRegisters = new CashRegSubTable(this);

            measurementUnits = new MeasurementUnitSubTable(this);
            itemCategories = new ItemCategorySubTable(this);
            itemClasses = new ItemClassSubTable(this);
            syntelestesKatharouKerdous = new SkkSubTable(this);
            itemColors = new ItemDimensionColorEntrySubTable(this);
            itemColorGroups = new ItemDimensionColorGroupSubTable(this);
            itemSizes = new ItemDimensionSizeEntrySubTable(this);
            itemSizeGroups = new ItemDimensionSizeGroupSubTable(this);
            item3dDim = new ItemDimension3dEntrySubTable(this);
            item3dDimGroups = new ItemDimension3dGroupSubTable(this);

            saleTypes = new SalesTypeSubTable(this);
            // Numbering series of each document kind get their own three-letter code (SIN for
            // sales, SOT for purchases and so on); the SIN and SOT lists are among those whose
            // codes the version-54 migration prefixes with 'Ω'.
            saleNumSeries = new SeriesNumberingSubTable(this, Pin.SaleNumSeries, "SIN", "Σειρές παραστατικών πωλήσεων");
            // Sale and purchase journals keep only PA_CODE < 'Ω', which leaves out codes that were
            // given the 'Ω' prefix, such as 'Ω51'.
            saleJournals = new JournalSubTable(this, Pin.SaleJournals, "HMP", "Ημερολόγια πωλήσεων", 30, "PVL", "Παρ/κά", "PA_CODE < 'Ω'");

            purchTypes = new PurchTypeSubTable(this);
            purchNumSeries = new SeriesNumberingSubTable(this, Pin.PurchNumSeries, "SOT", "Σειρές παραστατικών αγορών");
            purchJournals = new JournalSubTable(this, Pin.PurchJournals, "HMA", "Ημερολόγια αγορών", 30, "AGR", "Παρ/κά", "PA_CODE < 'Ω'");
            
            incomeTypes = new IncomeTypeSubTable(this);
            incomeNumSeries = new SeriesNumberingSubTable(this, Pin.IncomeNumSeries, "EI1", "Σειρές παραστατικών εισπράξεων");
            // Income, payment and the other journals pass an empty filter string, so no PA_CODE
            // condition is added for them.
            incomeJournals = new JournalSubTable(this, Pin.IncomeJournals, "HES", "Ημερολόγια εισπράξεων", 15, "EIS", "Παρ/κά", "");

            paymentTypes = new PaymentTypeSubTable(this);
            paymentNumSeries = new SeriesNumberingSubTable(this, Pin.PaymentNumSeries, "PL1", "Σειρές παραστατικών πληρωμών");
            paymentJournals = new JournalSubTable(this, Pin.PaymentJournals, "HEJ", "Ημερολόγια πληρωμών", 15, "PLR", "Παρ/κά", "");

            diakinisiTypes = new DiakinisiTypeSubTable(this);
            diakinisiNumSeries = new SeriesNumberingSubTable(this, Pin.DiakinisiNumSeries, "SDI", "Σειρές παραστατικών διακίνησης");
            diakinisiJournals = new JournalSubTable(this, Pin.DiakinisiJournals, "HDI", "Ημερολόγια διακίνησης", 15, "DIA", "Παρ/κά", "");

            // Import journals (HIA) work over AGR and export journals (HIP) over PVL, keeping only
            // PA_CODE > 'Ω'. 'Ω51' passes because it extends 'Ω' and so sorts after it.
            importJournals = new JournalSubTable(this, Pin.ImportJournals, "HIA", "Ημερολόγια εισαγωγών", 15, "AGR", "Παρ/κά", "PA_CODE > 'Ω'");
            exportJournals = new JournalSubTable(this, Pin.ExportJournals, "HIP", "Ημερολόγια εξαγωγών", 15, "PVL", "Παρ/κά", "PA_CODE > 'Ω'");

            paragogiTypes = new ParagogiTypeSubTable(this);
            paragogiNumSeries = new SeriesNumberingSubTable(this, Pin.ParagogiNumSeries, "SPA", "Σειρές παραστατικών παραγωγής");
            paragogiJournals = new JournalSubTable(this, Pin.ParagogiJournals, "HPA", "Ημερολόγια παραγωγής", 15, "PAR", "Παρ/κά", "");

            correctionTypes = new CorrectionTypeSubTable(this);
            correctionNumSeries = new SeriesNumberingSubTable(this, Pin.CorrectionNumSeries, "CO1", "Σειρές παραστατικών διόρθωσης");
            correctionJournals = new JournalSubTable(this, Pin.CorrectionJournals, "HCO", "Ημερολόγια διορθώσεων", 15, "COR", "Παρ/κά", "");

            axiogrTxnTypes = new AxiogrTxnTypeSubTable(this);
            axiogrTxnNumSeries = new SeriesNumberingSubTable(this, Pin.AxiogrTxnNumSeries, "ATS", "Σειρές παραστατικών αξιογράφων");
            axiogrTxnJournals = new JournalSubTable(this, Pin.AxiogrTxnJournals, "HAT", "Ημερολόγια κινήσεων αξιογράφων", 15, "ATT", "Παρ/κά", "");
            
            ecoTxnTypes = new EconomicTxnSubTable(this);
            ecoTxnNumSeries = new SeriesNumberingSubTable(this, Pin.EcoTxnNumSeries, "EC1", "Σειρές οικονομικών παραστατικών");
            ecoTxnJournals = new JournalSubTable(this, Pin.EcoTxnJournals, "HEC", "Ημερολόγια οικονομικών κινήσεων", 15, "ECO", "Παρ/κά", "");

            workNoteTypes = new WorkNoteTypeSubTable(this);
            workNoteNumSeries = new SeriesNumberingSubTable(this, Pin.WorkNoteNumSeries, "WN1", "Σειρές δελτίων εργασιών");
            workNoteJournals = new JournalSubTable(this, Pin.WorkNoteJournals, "HWN", "Ημερολόγια δελτίων εργασίας", 15, "WNT", "Παρ/κά", "");

            theorTotals = new TheorTotalsSubTable(this);


            // Subtables are registered in this order, and the loop below and anything else that
            // walks subTables sees them in the same order.
            subTables.Add(warehouses);
            subTables.Add(fpaCategories);
            subTables.Add(jobs);
            subTables.Add(paymentTerms);
            subTables.Add(praktoreia);
            subTables.Add(salesmen);
            subTables.Add(salesmenAltTotals);
            subTables.Add(antiprosopoi);
            subTables.Add(technicians);
            subTables.Add(dromologia);
            subTables.Add(features);
            subTables.Add(shippingMeans);
            subTables.Add(territories);
            subTables.Add(countries);
            subTables.Add(customerGroups);
            subTables.Add(vendorGroups);
            subTables.Add(banks);
            subTables.Add(axiogrTypes);
            subTables.Add(axiogrStatuses);
            subTables.Add(installationCategories);
            subTables.Add(cashRegisters);
            subTables.Add(measurementUnits);
            subTables.Add(itemCategories);
            subTables.Add(itemClasses);
            subTables.Add(syntelestesKatharouKerdous);
            subTables.Add(itemColors);
            subTables.Add(itemColorGroups);
            subTables.Add(itemSizes);
            subTables.Add(itemSizeGroups);
            subTables.Add(item3dDim);
            subTables.Add(item3dDimGroups);
            subTables.Add(saleTypes);
            subTables.Add(purchTypes);
            subTables.Add(incomeTypes);
            subTables.Add(paymentTypes);
            subTables.Add(diakinisiTypes);
            subTables.Add(paragogiTypes);
            subTables.Add(correctionTypes);
            subTables.Add(axiogrTxnTypes);
            subTables.Add(ecoTxnTypes);
            subTables.Add(workNoteTypes);
            subTables.Add(saleNumSeries);
            subTables.Add(purchNumSeries);
            subTables.Add(incomeNumSeries);
            subTables.Add(paymentNumSeries);
            subTables.Add(diakinisiNumSeries);
            subTables.Add(paragogiNumSeries);
            subTables.Add(correctionNumSeries);
            subTables.Add(axiogrTxnNumSeries);
            subTables.Add(ecoTxnNumSeries);
            subTables.Add(workNoteNumSeries);
            subTables.Add(saleJournals);
            subTables.Add(purchJournals);
            subTables.Add(incomeJournals);
            subTables.Add(paymentJournals);
            subTables.Add(diakinisiJournals);
            subTables.Add(paragogiJournals);
            subTables.Add(importJournals);
            subTables.Add(exportJournals);
            subTables.Add(correctionJournals);
            subTables.Add(axiogrTxnJournals);
            subTables.Add(ecoTxnJournals);
            subTables.Add(workNoteJournals);
            subTables.Add(theorTotals);

            // Both maps are filled with indexer assignment, so a repeated Code or PinValue does
            // not throw; the subtable added later replaces the earlier one under that key.
            foreach (SubTable subTable in subTables)
            {
                subTablesByCode[subTable.Code] = subTable;
                subTablesByPinValue[subTable.PinValue] = subTable;
            }

        }


        /// <summary>
        /// Builds EvriRio menu entries grouped as in the parameter screens. Each leaf carries its
        /// subtable code in Tag for the shared click handler.
        /// </summary>
        public void GenerateMenuEntries(MenuEntry parent, MenuEntryClickHandler click)
        {
            // γενικά
            MenuEntry entry = new MenuEntry("Γενικά");
            // One entry variable is reused per group, and each group is attached to parent only
            // after its leaves are added. The groups therefore appear in the order shown here.
            // Only the subtables named get a leaf; numbering-series subtables, for example, appear
            // in neither menu.
            addMenuEntry(entry, click, FpaCategories);
            addMenuEntry(entry, click, Territories);
            addMenuEntry(entry, click, Countries);
            addMenuEntry(entry, click, ShippingMeans);
            addMenuEntry(entry, click, Dromologia);
            parent.Entries.Add(entry);

            // πελάτες/προμηθευτές
            entry = new MenuEntry("Πελάτες / Προμηθευτές");
            addMenuEntry(entry, click, Jobs);
            addMenuEntry(entry, click, PaymentTerms);
            addMenuEntry(entry, click, Praktoreia);
            addMenuEntry(entry, click, Salesmen);
            addMenuEntry(entry, click, Antiprosopoi);
            addMenuEntry(entry, click, CustomerGroups);
            addMenuEntry(entry, click, VendorGroups);
            addMenuEntry(entry, click, Technicians);
            addMenuEntry(entry, click, Features);
            addMenuEntry(entry, click, InstallationCategories);
            parent.Entries.Add(entry);

            // αποθήκη
            entry = new MenuEntry("Αποθήκη");
            addMenuEntry(entry, click, MeasurementUnits);
            addMenuEntry(entry, click, ItemCategories);
            addMenuEntry(entry, click, ItemClasses);
            addMenuEntry(entry, click, SyntelestesKatharouKerdous);
            addMenuEntry(entry, click, ItemColors);
            addMenuEntry(entry, click, ItemColorGroups);
            addMenuEntry(entry, click, ItemSizes);
            addMenuEntry(entry, click, ItemSizeGroups);
            addMenuEntry(entry, click, Item3dDim);
            addMenuEntry(entry, click, Item3dDimGroups);
            parent.Entries.Add(entry);

            // οικονομικά και τραπεζικά
            entry = new MenuEntry("Οικονομικά");
            addMenuEntry(entry, click, Banks);
            addMenuEntry(entry, click, AxiogrTypes);
            addMenuEntry(entry, click, AxiogrStatuses);
            addMenuEntry(entry, click, CashRegisters);
            parent.Entries.Add(entry);

            // παραστατικά
            entry = new MenuEntry("Παραστατικά");
            addMenuEntry(entry, click, SaleTypes);
            addMenuEntry(entry, click, PurchTypes);
            addMenuEntry(entry, click, IncomeTypes);
            addMenuEntry(entry, click, PaymentTypes);
            addMenuEntry(entry, click, DiakinisiTypes);
            addMenuEntry(entry, click, ParagogiTypes);
            addMenuEntry(entry, click, CorrectionTypes);
            addMenuEntry(entry, click, AxiogrTxnTypes);
            addMenuEntry(entry, click, EcoTxnTypes);
            addMenuEntry(entry, click, WorkNoteTypes);
            parent.Entries.Add(entry);

            // ημερολόγια
            entry = new MenuEntry("Ημερολόγια");
            addMenuEntry(entry, click, SaleJournals);
            addMenuEntry(entry, click, PurchJournals);
            addMenuEntry(entry, click, IncomeJournals);
            addMenuEntry(entry, click, PaymentJournals);
            addMenuEntry(entry, click, DiakinisiJournals);
            addMenuEntry(entry, click, ParagogiJournals);
            addMenuEntry(entry, click, ImportJournals);
            addMenuEntry(entry, click, ExportJournals);
            addMenuEntry(entry, click, CorrectionJournals);
            addMenuEntry(entry, click, AxiogrTxnJournals);
            addMenuEntry(entry, click, EcoTxnJournals);
            addMenuEntry(entry, click, WorkNoteJournals);
            parent.Entries.Add(entry);

        }

        /// <summary>
        /// The leaf's text is the subtable's Title, and its Tag is the subtable's Code, the same
        /// key initSubTables uses in subTablesByCode. The handler is attached with +=, so calling
        /// the builder twice on the same parent adds a second set of leaves.
        /// </summary>
        private void addMenuEntry(MenuEntry parent, MenuEntryClickHandler handler, SubTable subtable)
        {
            MenuEntry entry = new MenuEntry(subtable.Title);
            entry.Tag = subtable.Code;
            entry.ClickHandler += handler;
            parent.Entries.Add(entry);
        }



        /// <summary>
        /// Builds the same groups as System.Windows.Forms.MenuItem objects, with one EventHandler
        /// for every leaf. WinForms passes the clicked MenuItem as sender, so the handler can read
        /// its Tag. Unlike GenerateMenuEntries, the Γενικά group here starts with Warehouses.
        /// </summary>
        public void GenerateMenuItems(MenuItem parent, EventHandler click)
        {
            // γενικά
            MenuItem item = new MenuItem("Γενικά");
            addMenuItem(item, click, Warehouses);
            addMenuItem(item, click, FpaCategories);
            addMenuItem(item, click, Territories);
            addMenuItem(item, click, Countries);
            addMenuItem(item, click, ShippingMeans);
            addMenuItem(item, click, Dromologia);
            parent.MenuItems.Add(item);

            // πελάτες/προμηθευτές
            item = new MenuItem("Πελάτες / Προμηθευτές");
            addMenuItem(item, click, Jobs);
            addMenuItem(item, click, PaymentTerms);
            addMenuItem(item, click, Praktoreia);
            addMenuItem(item, click, Salesmen);
            addMenuItem(item, click, Antiprosopoi);
            addMenuItem(item, click, CustomerGroups);
            addMenuItem(item, click, VendorGroups);
            addMenuItem(item, click, Technicians);
            addMenuItem(item, click, Features);
            addMenuItem(item, click, InstallationCategories);
            parent.MenuItems.Add(item);

            // αποθήκη
            item = new MenuItem("Αποθήκη");
            addMenuItem(item, click, MeasurementUnits);
            addMenuItem(item, click, ItemCategories);
            addMenuItem(item, click, ItemClasses);
            addMenuItem(item, click, SyntelestesKatharouKerdous);
            addMenuItem(item, click, ItemColors);
            addMenuItem(item, click, ItemColorGroups);
            addMenuItem(item, click, ItemSizes);
            addMenuItem(item, click, ItemSizeGroups);
            addMenuItem(item, click, Item3dDim);
            addMenuItem(item, click, Item3dDimGroups);
            parent.MenuItems.Add(item);

            // οικονομικά και τραπεζικά
            item = new MenuItem("Οικονομικά");
            addMenuItem(item, click, Banks);
            addMenuItem(item, click, AxiogrTypes);
            addMenuItem(item, click, AxiogrStatuses);
            addMenuItem(item, click, CashRegisters);
            parent.MenuItems.Add(item);

            // παραστατικά
            item = new MenuItem("Παραστατικά");
            addMenuItem(item, click, SaleTypes);
            addMenuItem(item, click, PurchTypes);
            addMenuItem(item, click, IncomeTypes);
            addMenuItem(item, click, PaymentTypes);
            addMenuItem(item, click, DiakinisiTypes);
            addMenuItem(item, click, ParagogiTypes);
            addMenuItem(item, click, CorrectionTypes);
            addMenuItem(item, click, AxiogrTxnTypes);
            addMenuItem(item, click, EcoTxnTypes);
            addMenuItem(item, click, WorkNoteTypes);
            parent.MenuItems.Add(item);

            // ημερολόγια
            item = new MenuItem("Ημερολόγια");
            addMenuItem(item, click, SaleJournals);
            addMenuItem(item, click, PurchJournals);
            addMenuItem(item, click, IncomeJournals);
            addMenuItem(item, click, PaymentJournals);
            addMenuItem(item, click, DiakinisiJournals);
            addMenuItem(item, click, ParagogiJournals);
            addMenuItem(item, click, ImportJournals);
            addMenuItem(item, click, ExportJournals);
            addMenuItem(item, click, CorrectionJournals);
            addMenuItem(item, click, AxiogrTxnJournals);
            addMenuItem(item, click, EcoTxnJournals);
            addMenuItem(item, click, WorkNoteJournals);
            parent.MenuItems.Add(item);
        }


        /// <summary>
        /// Same role as addMenuEntry for Windows Forms: the text comes from Title, the Tag holds
        /// Code, and the shared handler is subscribed to Click.
        /// </summary>
        private void addMenuItem(MenuItem parent, EventHandler handler, SubTable subtable)
        {
            MenuItem item = new MenuItem(subtable.Title);
            item.Tag = subtable.Code;
            item.Click += handler;
            parent.MenuItems.Add(item);
        }





        /// <summary>
        /// Read-only accessors for the fields set in initSubTables; they return null if read before
        /// it has run. With no setters, the subtables of a table instance cannot be swapped from
        /// outside.
        /// </summary>
        public WarehouseSubTable Warehouses { get { return warehouses; } }
        public FpaSubTable FpaCategories { get { return fpaCategories; } }
        public JobSubTable Jobs { get { return jobs; } }
        public PaymentTermSubTable PaymentTerms { get { return paymentTerms; } }
        public PraktoreioSubTable Praktoreia { get { return praktoreia; } }
        public SalesManSubTable Salesmen { get { return salesmen; } }
        public SalesManAltTotalsSubTable SalesmenAltTotals { get { return salesmenAltTotals; } }
        public AntiprosopoiSubTable Antiprosopoi { get { return antiprosopoi; } }
        public TechnicianSubTable Technicians { get { return technicians; } }
        public DromologiaSubTable Dromologia { get { return dromologia; } }
        public FHMSubTable FHM { get { return fhm; } }
        public FeatureSubTable Features { get { return features; } }
        public ShippingSubTable ShippingMeans { get { return shippingMeans; } }
        public TerritorySubTable Territories { get { return territories; } }
        public CountrySubTable Countries { get { return countries; } }
        public CustomerGroupSubTable CustomerGroups { get { return customerGroups; } }
        public VendorGroupSubTable VendorGroups { get { return vendorGroups; } }
        public BankSubTable Banks { get { return banks; } }
        public AxiogrTypeSubTable AxiogrTypes { get { return axiogrTypes; } }
        public AxiogrStatusSubTable AxiogrStatuses { get { return axiogrStatuses; } }
        public InstallationCategorySubTable InstallationCategories { get { return installationCategories; } }
        public CashRegSubTable CashRegisters { get { return cashRegisters; } }
        public MeasurementUnitSubTable MeasurementUnits { get { return measurementUnits; } }
        public ItemCategorySubTable ItemCategories { get { return itemCategories; } }
        public ItemClassSubTable ItemClasses { get { return itemClasses; } }
        public SkkSubTable SyntelestesKatharouKerdous { get { return syntelestesKatharouKerdous; } }
        public ItemDimensionColorEntrySubTable ItemColors { get { return itemColors; } }
        public ItemDimensionColorGroupSubTable ItemColorGroups { get { return itemColorGroups; } }
        public ItemDimensionSizeEntrySubTable ItemSizes { get { return itemSizes; } }
        public ItemDimensionSizeGroupSubTable ItemSizeGroups { get { return itemSizeGroups; } }
        public ItemDimension3dEntrySubTable Item3dDim { get { return item3dDim; } }
        public ItemDimension3dGroupSubTable Item3dDimGroups { get { return item3dDimGroups; } }

        /// <summary>
        /// Each document kind exposes its type, numbering-series and journal subtables in that
        /// order; import and export expose journals only.
        /// </summary>
        public SalesTypeSubTable SaleTypes { get { return saleTypes; } }
        public SeriesNumberingSubTable SaleNumSeries { get { return saleNumSeries; } }
        public JournalSubTable SaleJournals { get { return saleJournals; } }

        public PurchTypeSubTable PurchTypes { get { return purchTypes; } }
        public SeriesNumberingSubTable PurchNumSeries { get { return purchNumSeries; } }
        public JournalSubTable PurchJournals { get { return purchJournals; } }

        public IncomeTypeSubTable IncomeTypes { get { return incomeTypes; } }
        public SeriesNumberingSubTable IncomeNumSeries { get { return incomeNumSeries; } }
        public JournalSubTable IncomeJournals { get { return incomeJournals; } }

        public PaymentTypeSubTable PaymentTypes { get { return paymentTypes; } }
        public SeriesNumberingSubTable PaymentNumSeries { get { return paymentNumSeries; } }
        public JournalSubTable PaymentJournals { get { return paymentJournals; } }

        public DiakinisiTypeSubTable DiakinisiTypes { get { return diakinisiTypes; } }
        public SeriesNumberingSubTable DiakinisiNumSeries { get { return diakinisiNumSeries; } }
        public JournalSubTable DiakinisiJournals { get { return diakinisiJournals; } }

        public JournalSubTable ImportJournals { get { return importJournals; } }
        public JournalSubTable ExportJournals { get { return exportJournals; } }

        public ParagogiTypeSubTable ParagogiTypes { get { return paragogiTypes; } }
        public SeriesNumberingSubTable ParagogiNumSeries { get { return paragogiNumSeries; } }
        public JournalSubTable ParagogiJournals { get { return paragogiJournals; } }

        public CorrectionTypeSubTable CorrectionTypes { get { return correctionTypes; } }
        public SeriesNumberingSubTable CorrectionNumSeries { get { return correctionNumSeries; } }
        public JournalSubTable CorrectionJournals { get { return correctionJournals; } }

        public AxiogrTxnTypeSubTable AxiogrTxnTypes { get { return axiogrTxnTypes; } }
        public SeriesNumberingSubTable AxiogrTxnNumSeries { get { return axiogrTxnNumSeries; } }
        public JournalSubTable AxiogrTxnJournals { get { return axiogrTxnJournals; } }

        public EconomicTxnSubTable EcoTxnTypes { get { return ecoTxnTypes; } }
        public SeriesNumberingSubTable EcoTxnNumSeries { get { return ecoTxnNumSeries; } }
        public JournalSubTable EcoTxnJournals { get { return ecoTxnJournals; } }

        public WorkNoteTypeSubTable WorkNoteTypes { get { return workNoteTypes; } }
        public SeriesNumberingSubTable WorkNoteNumSeries { get { return workNoteNumSeries; } }
        public JournalSubTable WorkNoteJournals { get { return workNoteJournals; } }
        public TheorTotalsSubTable TheorTotals { get { return theorTotals; } }
    }
}
