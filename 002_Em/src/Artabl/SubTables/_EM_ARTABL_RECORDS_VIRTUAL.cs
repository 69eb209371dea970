/*
 * Defines the parameter layout of several sub-tables and the record classes that decode what those
 * sub-tables store. Each SubTable constructor registers parameter editors, and each editor is tied
 * to a numbered slot. Its Create method returns the matching record wrapper, bound to the owning
 * table. The record classes read the same slots back through strField("PA_PARnn"), PaParNN or
 * PaParGet(n). Most getters cut fixed character positions out of one slot with QuarofenStr, so a
 * getter's offsets must stay in step with the layout stored in that slot. A few records also write
 * values back: series counters, country fields and VAT year-to-date sums.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.Windows.Forms;
using EvriRio.SubTables;
using EvriRio.SubTables.Pars;
using Em.Artabl.Records;

namespace Em.Artabl.SubTables
{
    /// <summary>
    /// Sub-table registered under pin code PVL. Its records get the parameter editors added below,
    /// and Create wraps each row in a SalesTypeArtablRec.
    /// </summary>
    public class SalesTypeSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public SalesTypeSubTable(TableWithSubtables owner) : base(owner, Pin.SaleTypes, "PVL", "Παραστατικά πωλήσεων") { 
            // The first argument of each parameter is the slot it edits, and the order of the Add
            // calls sets the order in which they are listed. Slot 13 is therefore added first, and
            // slots 1 to 7 follow the numbering block. The records in this document confirm this
            // reading, for example WorkNoteTypeArtablRec reads slots 1, 2 and 4, which are exactly
            // the slots its sub-table registers.
            Pars.Add(new EmAbbrSeriesPar(13));
            Pars.Add(new EmRelatedNumberingPar(14));
            Pars.Add(new SeparatorPar());
            // Slots 1 to 6 share one generic item editor and differ only in label and flags. Only
            // slots 2 and 3 pass true as the second flag.
            Pars.Add(new EmGenericItemPar(1, "Απογραφή", true, false)); 
            Pars.Add(new EmGenericItemPar(2, "Προσφορά", true, true));
            Pars.Add(new EmGenericItemPar(3, "Παραγγελία", true, true)); 
            Pars.Add(new EmGenericItemPar(4, "Δελτία αποστολής", true, false)); 
            Pars.Add(new EmGenericItemPar(5, "Λιανική", true, false));
            Pars.Add(new EmGenericItemPar(6, "Χονδρική", true, false)); 
            // Slot 7 uses its own item editor class instead of the generic one used for slots 1 to
            // 6.
            Pars.Add(new EmItemIoPar(7, "Εξαγωγή"));
            Pars.Add(new SeparatorPar());
            // Slot 8 is followed by slot 16, so the listed order again departs from the slot
            // order.
            Pars.Add(new EmCustIoPar(8, true));
            Pars.Add(new MyfInfoPar(16, "Μηνιαίες Συγκ/κές"));
            Pars.Add(new SeparatorPar());
            // Both the conversion and print form editors receive the sub-table's own pin code.
            // They share it with the WNT sub-table below, which passes "WNT" to the same editor
            // classes.
            Pars.Add(new ConversionPar(9, "PVL"));
            Pars.Add(new SeparatorPar());
            Pars.Add(new PrintFormPar(10, "PVL"));

            // Slot 17 is listed right after the print form slot, grouped with it before the next
            // separator.
            Pars.Add(new ModificationAllowedPar(17, "Μεταβολή εκτυπωμένου", true));
            Pars.Add(new SeparatorPar());

            // The bridge block uses slots 11 and 15. Slot 15 is a plain text editor using the same
            // constructor shape as the warehouse fields.
            Pars.Add(new GlBridgeArthroPar(11, "Αρθρο Γέφυρας Γ.Λ.")); 
            Pars.Add(new GenericEditPar(15, "Κωδ. Γέφυρας Γ.Λ.", 15)); 

            // Slot 18 is the highest slot this sub-table registers. It is added last, with no
            // separator before it.
            Pars.Add(new IntrastatTransactionTypePar(18));

        } //SalesTypeSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new SalesTypeArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class SalesTypeSubTable

    //========================================================================
    public class ShippingSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public ShippingSubTable(TableWithSubtables owner) : base(owner, Pin.ShippingMeans, "SHP", "Μεταφορικά μέσα") {
            // Shipping means carry a single parameter, in slot 1.
            Pars.Add(new IntrastatTransferTypePar(1));
        } //ShippingSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new ShippingArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class ShippingSubTable

    //========================================================================
    public class SkkSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public SkkSubTable(TableWithSubtables owner) : base(owner, Pin.SyntelestesKatharouKerdous, "SKK", "Συντελεστές καθαρού κέρδους") {
            // One numeric parameter in slot 1. Its two trailing integers are passed to
            // GenericNumberPar unchanged.
            Pars.Add(new GenericNumberPar(1, "Συντελεστής %", 5, 2));
        } //SkkSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new SkkArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class SkkSubTable

    //========================================================================
    public class TechnicianSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public TechnicianSubTable(TableWithSubtables owner) : base(owner, Pin.Technicians, "TEC", "Τεχνικοί - Συνεργεία") {
        } //TechnicianSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new TechnicianArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class TechnicianSubTable

    //========================================================================
    public class TerritorySubTable : SubTable
    {
        //--------------------------------------------------------------------
        public TerritorySubTable(TableWithSubtables owner) : base(owner, Pin.Territories, "TER", "Περιοχές") {
        } //TerritorySubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new TerritoryArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class TerritorySubTable

    //========================================================================
    public class TheorTotalsSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public TheorTotalsSubTable(TableWithSubtables owner) : base(owner, Pin.TheorTotals, "PGX", "Σύνολα θεωρημένων εκτυπώσεων") { Hidden = true; } 
        //--------------------------------------------------------------------
        public override object Create() { return new TheorTotalsRec(Owner); } 
        //--------------------------------------------------------------------
    } //class TheorTotalsSubTable

    //========================================================================
    public class WarehouseSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public WarehouseSubTable(TableWithSubtables owner) : base(owner, Pin.Warehouses, "XVR", "Αποθηκευτικοί χώροι") {
            // Warehouse records use plain text editors in slots 1 to 10, listed in slot order. The
            // separators only group the address, tax and contact fields.
            Pars.Add(new GenericEditPar(1, "Διεύθυνση 1", 20)); 
            Pars.Add(new GenericEditPar(2, "Διεύθυνση 2", 20));
            Pars.Add(new GenericEditPar(3, "Περιοχή", 20)); 
            Pars.Add(new GenericEditPar(4, "Πόλη", 20)); 
            Pars.Add(new GenericEditPar(5, "Τ.Κ.", 5));
            Pars.Add(new SeparatorPar());
            Pars.Add(new GenericEditPar(6, "Α.Φ.Μ.", 10)); 
            Pars.Add(new GenericEditPar(7, "Δ.Ο.Υ.", 20));
            Pars.Add(new SeparatorPar());
            Pars.Add(new GenericEditPar(8, "Τηλέφωνο 1", 15));
            Pars.Add(new GenericEditPar(9, "Τηλέφωνο 2", 15));
            Pars.Add(new GenericEditPar(10, "Υπεύθυνος", 20));
        } //WarehouseSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new WarehouseArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class WarehouseSubTable

    //========================================================================
    public class WorkNoteTypeSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public WorkNoteTypeSubTable(TableWithSubtables owner) : base(owner, Pin.WorkNoteTypes, "WNT", "Δελτία εργασιών") {
            // Slots 1, 2 and 4 match what WorkNoteTypeArtablRec reads: abbreviation and series,
            // conversion info, and print form info. That record also reads slot 3, which has no
            // editor registered here.
            Pars.Add(new EmAbbrSeriesPar(1));
            Pars.Add(new ConversionPar(2, "WNT"));
            Pars.Add(new PrintFormPar(4, "WNT"));
        } //WorkNoteTypeSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new WorkNoteTypeArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class WorkNoteTypeSubTable

    //========================================================================
    public class VendorGroupSubTable : SubTable
    {
        //--------------------------------------------------------------------
        public VendorGroupSubTable(TableWithSubtables owner) : base(owner, Pin.VendorGroups, "GRV", "Ομάδες προμηθευτών") {
        } //VendorGroupSubTable()
        //--------------------------------------------------------------------
        public override object Create() { return new VendorGroupArtablRec(Owner); } 
        //--------------------------------------------------------------------
    } //class VendorGroupSubTable

} //namespace Em.Artabl.SubTables

namespace Em.Artabl.Records
{
    //========================================================================================
    public class FHMArttablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public FHMArttablRec(Table table) : base(table)
        {
        } //FHMArttablRec()
        //----------------------------------------------------------------------------------
    } //class FHMArttablRec

    //========================================================================================
    class ItemDimensionColorGroupArtablRec : ItemDimensionGroupBaseRec
    {
        /// <summary>
        /// The three dimension group records differ only in the PinCode they set. Code filtering
        /// and membership tests come from ItemDimensionGroupBaseRec.
        /// </summary>
        public ItemDimensionColorGroupArtablRec(Table table)
            : base(table)
        {
            // PinCode is assigned after the base constructor has run, so it replaces whatever
            // value the base set.
            PinCode = "CLG";
        } //ItemDimensionColorGroupArtablRec()
    } //class ItemDimensionColorGroupArtablRec

    //========================================================================================
    class ItemDimensionSizeGroupArtablRec : ItemDimensionGroupBaseRec
    {
        //----------------------------------------------------------------------------------
        public ItemDimensionSizeGroupArtablRec(Table table)
            : base(table) { 
            // Size groups are tagged SZG, the same way colour groups are tagged CLG.
            PinCode = "SZG"; 
        } //ItemDimensionSizeGroupArtablRec()
        //----------------------------------------------------------------------------------
    } //class ItemDimensionSizeGroupArtablRec

    //========================================================================================
    class ItemDimension3dGroupArtablRec : ItemDimensionGroupBaseRec
    {
        //----------------------------------------------------------------------------------
        public ItemDimension3dGroupArtablRec(Table table) : base(table) { 
            // Groups of the third dimension are tagged 3DG.
            PinCode = "3DG"; 
        } //ItemDimension3dGroupArtablRec()

    } //class ItemDimension3dGroupArtablRec

    //========================================================================================
    class ItemDimension3dArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public ItemDimension3dArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class ItemDimension3dArtablRec

    //========================================================================================
    class ItemDimensionSizeArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public ItemDimensionSizeArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class ItemDimensionSizeArtablRec

    //========================================================================================
    class ItemDimensionColorArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public ItemDimensionColorArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class ItemDimensionColorArtablRec

    //========================================================================================
    public class JournalArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public JournalArtablRec(EvriRio.Table table, string pinCode)
            : base(table)
        {
            // The caller supplies the pin code, so one record class serves every journal pin that
            // is created with it.
            PinCode = pinCode;
        } //JournalArtablRec()
        //----------------------------------------------------------------------------------
        public string[] GetCodes()
        {
            // Collects the codes held in slots 1 to 30. Each slot contributes only its first four
            // characters, trimmed, and blank slots are skipped. The result keeps slot order and
            // may contain the same code twice. Example: slots holding "AB  x", "" and "C" give
            // ["AB", "C"].
            List<string> result = new List<string>();
            for (int i = 1; i <= 30; i++)
            {
                string parValue = EvriRio.QuarofenStr.SubStr(PaParGet(i), 0, 4).Trim();
                if (parValue.Length > 0)
                {
                    result.Add(parValue);
                }
            }
            // Copies the list into an exact-size array. When every slot is blank the array is
            // empty.
            var res0 = new string[result.Count];
            result.CopyTo(res0);
            return res0;
        } //GetCodes()
        //----------------------------------------------------------------------------------
        public bool CodeIncluded(string code)
        {
            // Uses the same four-character, trimmed view of each slot as GetCodes. A match needs a
            // trimmed code of at most four characters: "AB " or "ABCDE" can never equal any slot.
            // An empty code returns true at the first blank slot.
            for (int i = 1; i <= 30; i++)
            {
                if (EvriRio.QuarofenStr.SubStr(PaParGet(i), 0, 4).Trim() == code)
                {
                    return true;
                }
            }
            return false;
        } //CodeIncluded()
        //----------------------------------------------------------------------------------
        public string GetSqlFilter(string fieldName)
        {
            // Builds one equality test per code from GetCodes and joins them with SqlSyntax.Or.
            // Example: codes A1 and B2 with fieldName JRN give JRN = (A1 formatted) and JRN = (B2
            // formatted). When no slot holds a code, Or receives an empty list.
            string[] codes = this.GetCodes();
            List<string> result = new List<string>();
            foreach (string s in codes)
            {
                // Only the code passes through the driver's FormatString. fieldName is
                // concatenated as given, so the caller must pass a column name the SQL can use
                // directly.
                result.Add(fieldName + " = " + table.Database.Driver.FormatString(s.Trim()));
            }
            return EvriRio.SqlSyntax.Or(result);
        } //GetSqlFilter()
    } //class JournalArtablRec

    //========================================================================================
    class SeriesNumberingArtablRec : ArtablRec
    {
        //--------------------------------------------------------------------
        public SeriesNumberingArtablRec(Table table, string pinCode) : base(table)
        {
            // As in JournalArtablRec, the caller chooses the pin code that this numbering record
            // is stored under.
            PinCode = pinCode;
        } //SeriesNumberingArtablRec()
        //--------------------------------------------------------------------
        public int GetNum(int seira)
        {
            // Series 0 keeps its counter in the description field, and series 1 to 15 keep theirs
            // in the parameter slot with the same number. Any other series throws. Example:
            // GetNum(3) converts slot 3, and GetNum(16) throws.
            if (seira == 0)
                return EvriRio.Cv.ToInteger(PaDescr);
            else if (seira >= 1 && seira <= 15)
                return EvriRio.Cv.ToInteger(PaParGet(seira));
            else
                throw new Exception("Cannot handle seira " + seira.ToString());
        } //GetNum()
        //--------------------------------------------------------------------
        public void SetNum(int seira, int number)
        {
            // Writes the number as text into the same place GetNum reads, so SetNum followed by
            // GetNum for the same series returns the stored number. It throws for the same
            // out-of-range series as GetNum.
            if (seira == 0)
                PaDescr = number.ToString();
            else if (seira >= 1 && seira <= 15)
                PaParSet(seira, number.ToString());
            else
                throw new Exception("Cannot handle seira " + seira.ToString());
        } //SetNum()
        //--------------------------------------------------------------------

    } //class SeriesNumberingArtablRec

    //========================================================================================
    class SalesManAltTotalsArtablRec : ArtablRec
    {
        //--------------------------------------------------------------------
        public SalesManAltTotalsArtablRec(Table table) : base(table) { }
        //--------------------------------------------------------------------
        public void ResetYearToDateAdders()
        {
            // Clears slots 3..14, one per month, where SaleRec posts January to December.
            for (int i = 0; i < 12; i++)
                PaParSet(i + 3, string.Empty);
        } //ResetYearToDateAdders()
    } //class SalesManAltTotalsArtablRec

    //========================================================================================
    class TheorTotalsRec : ArtablRec
    {
        /// <summary>
        /// Record type created by the hidden TheorTotalsSubTable. It adds nothing to ArtablRec.
        /// </summary>
        public TheorTotalsRec(Table table)
            : base(table)
        {
        } //TheorTotalsRec()
    } //class TheorTotalsRec

    //========================================================================================
    public class CashRegArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public CashRegArtablRec(Table table) : base(table)
        {
        } //CashRegArtablRec()
        //----------------------------------------------------------------------------------
        public string TaxisNetNumber
        {
            // Returns slot 1 as stored, without trimming or cutting it to a fixed width.
            get { return strField("PA_PAR01"); }
        }
        //----------------------------------------------------------------------------------

    } //class CashRegArtablRec

    //========================================================================================
    public class CountryArtablRec : ArtablRec
    {
        public CountryArtablRec(Table table)
            : base(table)
        {
        } //CountryArtablRec()
        //----------------------------------------------------------------------------------
        public string InstrastatCountryCode
        {
            // Slot 1 packs two fields: a two-character country code at offsets 0 and 1, and a flag
            // at offset 3. The getter trims, so a one-letter code comes back without its padding.
            get { return EvriRio.QuarofenStr.SubStr(PaPar01, 0, 2).Trim(); }
            // PadRight(2) makes a short code fill both positions, so writing "G" stores "G " and
            // clears the old second character. Offset 3 is not touched.
            set { PaPar01 = EvriRio.QuarofenStr.SetSubStr(PaPar01, value.PadRight(2), 0, 2); }
        }
        //----------------------------------------------------------------------------------
        public bool InsideEU
        {
            // Reads the flag at offset 3 through Yes. The setter below writes it.
            get { return EvriRio.QuarofenStr.Yes(PaPar01, 3); }
            // Stores N for true and O for false at offset 3, leaving the country code positions as
            // they were.
            set { PaPar01 = EvriRio.QuarofenStr.SetSubStr(PaPar01, value ? "N" : "O", 3, 1); }
        }
      //----------------------------------------------------------------------------------

    } //class CountryArtablRec

    //========================================================================================
    public class CorrectionTypeArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public CorrectionTypeArtablRec(Table table)
            : base(table)
        {
        } //CorrectionTypeArtablRec()
        //----------------------------------------------------------------------------------
        public bool IsApografi
        {
            // Slot 1 as a whole decides the flag through Yes, not a single offset.
            get { return EvriRio.QuarofenStr.Yes(strField("PA_PAR01")); }
        }
        //----------------------------------------------------------------------------------
        public string WarehousePostingInfo
        {
            // Slot 2 holds the warehouse posting layout. The five properties below each read one
            // character of it at the even offsets 0, 2, 4, 6 and 8.
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
        public bool WarehousePostingOutbound
        {
            // Outbound when the character at offset 0 is O in upper or lower case, in Latin or
            // Greek letters. Any other character, including a blank, means not outbound.
            get { return EvriRio.QuarofenStr.CharClass(WarehousePostingInfo, 0, "OoΟο"); }
        }
        //----------------------------------------------------------------------------------
        public int WarehousePostingSign
        {
            // The posting sign comes from offset 2.
            get { return EvriRio.QuarofenStr.Sign(WarehousePostingInfo, 2); }
        }
        //----------------------------------------------------------------------------------
        public bool WarehousePostingUpdateQty
        {
            // The quantity update flag is at offset 4.
            get { return EvriRio.QuarofenStr.Yes(WarehousePostingInfo, 4); }
        }
        //----------------------------------------------------------------------------------
        public bool WarehousePostingUpdateValue
        {
            // The value update flag is at offset 6.
            get { return EvriRio.QuarofenStr.Yes(WarehousePostingInfo, 6); }
        }
        //----------------------------------------------------------------------------------
        public bool WarehousePostingShowOnKartella
        {
            // The flag at offset 8 completes the five-field layout of slot 2.
            get { return EvriRio.QuarofenStr.Yes(WarehousePostingInfo, 8); }
        }
        //----------------------------------------------------------------------------------
        public string PrintFormInfo
        {
            // Slot 4 is returned whole, for the print form handling to interpret.
            get { return strField("PA_PAR04"); }
        }
        //----------------------------------------------------------------------------------
        public string Abbreviation
        {
            // Slot 3 holds the abbreviation at offsets 0 to 3 and the suggested series at offsets
            // 4 and 5. Example: "INV 07" gives "INV" here.
            get { return EvriRio.QuarofenStr.SubStr(PaPar03, 0, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public int SuggestedSeries
        {
            // Converts the two characters at offsets 4 and 5. Example: "INV 07" gives 7.
            get { return EvriRio.Cv.ToInteger(EvriRio.QuarofenStr.SubStr(PaPar03, 4, 2)); }
        }
        //----------------------------------------------------------------------------------
    } //class CorrectionTypeArtablRec

    //========================================================================================
    public class InstallationCategoryArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public InstallationCategoryArtablRec(Table table) : base(table)
        {
        } //InstallationCategoryArtablRec()
        //----------------------------------------------------------------------------------
        public string PrintFormInfo
        {
            // Installation categories keep their print form info in slot 1, unlike the other
            // records here, which use slot 4 or 5.
            get { return PaPar01; }
        }
        //----------------------------------------------------------------------------------
            
    } //class InstallationCategoryArtablRec

    //========================================================================================
    public class WorkNoteTypeArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public WorkNoteTypeArtablRec(Table table) : base(table)
        {
        } //WorkNoteTypeArtablRec()
        //----------------------------------------------------------------------------------
        public string Abbreviation
        {
            // Slot 1 uses the same abbreviation-plus-series layout as CorrectionTypeArtablRec's
            // slot 3: abbreviation at offsets 0 to 3, series at 4 and 5.
            get { return EvriRio.QuarofenStr.SubStr(PaPar01, 0, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public int SuggestedSeries
        {
            // Reads the two-character series after the four-character abbreviation in slot 1.
            get { return EvriRio.Cv.ToInteger(EvriRio.QuarofenStr.SubStr(PaPar01, 4, 2)); }
        }
        //----------------------------------------------------------------------------------
        public string ConversionInfo
        {
            // Slot 2 is the one WorkNoteTypeSubTable edits with ConversionPar(2, "WNT").
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
        public string SalesConversions
        {
            // Slot 3 is read here, but WorkNoteTypeSubTable adds no editor for it.
            get { return strField("PA_PAR03"); }
        }
        //----------------------------------------------------------------------------------
        public string PrintFormInfo
        {
            // Slot 4 is the one WorkNoteTypeSubTable edits with PrintFormPar(4, "WNT").
            get { return strField("PA_PAR04"); }
        }
        //----------------------------------------------------------------------------------

    } //class WorkNoteTypeArtablRec

    //========================================================================================
    public class TechnicianArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public TechnicianArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class TechnicianArtablRec

    //========================================================================================
    class AntiprosoposArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public AntiprosoposArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class AntiprosoposArtablRec

    //========================================================================================
    class AxiogrStatusArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public AxiogrStatusArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public bool IsInHands
        {
            // Slot 1 holds six flag characters at offsets 0 to 5, one per property. Each is true
            // only for N or n in Latin letters, or Ν or ν in Greek. The field is read again on
            // every property access.
            get { return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 0, "NnΝν"); }
        }
        //----------------------------------------------------------------------------------
        public bool IsDelayed
        {
            // Offset 1 of slot 1.
            get { return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 1, "NnΝν"); }
        }
        //----------------------------------------------------------------------------------
        public bool IsStamped
        {
            // Offset 2 of slot 1.
            get { return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 2, "NnΝν"); }
        }
        //----------------------------------------------------------------------------------
        public bool IsPayed
        {
            // Offset 3 of slot 1.
            get { return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 3, "NnΝν"); }
        }
        //----------------------------------------------------------------------------------
        public bool IncludeInLixiario
        {
            // Offset 4 of slot 1.
            get { return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 4, "NnΝν"); }
        }
        //----------------------------------------------------------------------------------
        public bool IsPending
        {
            get
            {
                // Offset 5 is the last flag in slot 1.
                return EvriRio.QuarofenStr.CharClass(strField("PA_PAR01"), 5, "NnΝν");
            }
        }
        //----------------------------------------------------------------------------------
        public string BridgeCode
        {
            // Slot 2 is returned untrimmed.
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
    } //class AxiogrStatusArtablRec

    //========================================================================================
    public class AxiogrTxnTypeArtablRec : ArtablRec
    {
        public AxiogrTxnTypeArtablRec(Table table)
            : base(table)
        {
        } //AxiogrTxnTypeArtablRec()
        /// <summary>
        /// The whole of slot 1 is tested through Yes.
        /// </summary>
        public bool IsApografi
        {
            get { return QuarofenStr.Yes(strField("PA_PAR01")); }
        }
        /// <summary>
        /// The whole of slot 2 is tested the same way as slot 1.
        /// </summary>
        public bool IsOrder
        {
            get { return QuarofenStr.Yes(strField("PA_PAR02")); }
        }
        /// <summary>
        /// Slot 3 carries two four-character status codes: receivables at offsets 0 to 3 and
        /// payables at 5 to 8. Offset 4 is not read.
        /// </summary>
        public string AxiogrStatusReceivables
        {
            get { return QuarofenStr.SubStr(strField("PA_PAR03"), 0, 4).Trim(); }
        }
        /// <summary>
        /// Reads the second code in slot 3, starting after the unread offset 4.
        /// </summary>
        public string AxiogrStatusPayables
        {
            get { return QuarofenStr.SubStr(strField("PA_PAR03"), 5, 4).Trim(); }
        }
        /// <summary>
        /// Slots 4, 5 and 6 are returned whole: print form info, bridge article and bridge code.
        /// </summary>
        public string PrintFormInfo
        {
            get { return strField("PA_PAR04"); }
        }
        public string BridgeArthro
        {
            get { return strField("PA_PAR05"); }
        }
        public string BridgeCode
        {
            get { return strField("PA_PAR06"); }
        }
        /// <summary>
        /// Slot 7 is the account posting layout. Offset 0 marks a debit, offset 2 holds the sign,
        /// offset 4 the update flag, and offsets 6 to 18 the default account code.
        /// </summary>
        public string AccountPosting
        {
            get { return strField("PA_PAR07"); }
        }
        public bool AccountPostingIsXreosi
        {
            // True when offset 0 is X or x in Latin letters, or Χ or χ in Greek. Anything else,
            // blank included, is false.
            get { return QuarofenStr.CharClass(AccountPosting, 0, "XxΧχ"); }
        }
        //------------------------------------------------------------------------
        public int AccountPostingSign
        {
            // Uses the three-argument Sign overload at offset 2. EconomicTxnArtablRec makes the
            // same call, while the warehouse posting signs use the two-argument form.
            get { return QuarofenStr.Sign(AccountPosting, 2, 1); }
        }
        //------------------------------------------------------------------------
        public bool AccountPostingUpdate
        {
            get { return QuarofenStr.Yes(AccountPosting, 4); }
        }
        //------------------------------------------------------------------------
        public string AccountPostingDefaultCode
        {
            // Takes the 13 characters starting at offset 6 and trims them.
            get { return EvriRio.QuarofenStr.SubStr(AccountPosting, 6, 13).Trim(); }
        }
        /// <summary>
        /// Slot 8 keeps the abbreviation at offsets 0 to 3 and the series at 4 and 5.
        /// </summary>
        public string Abbreviation
        {
            get { return QuarofenStr.SubStr(PaPar08, 0, 4).Trim(); }
        }
        public int SuggestedSeries
        {
            get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar08, 4, 2)); }
        }
        /// <summary>
        /// Slot 9 holds the GSIS code at offsets 0 to 3 and the series at 5 to 8, the same layout
        /// as EconomicTxnArtablRec's slot 6.
        /// </summary>
        public string GsisInfo
        {
            get { return strField("PA_PAR09"); }
        }
        public string GsisInvCode
        {
            get { return QuarofenStr.SubStr(GsisInfo, 0, 4).Trim(); }
        }
        public string GsisSeira
        {
            get { return QuarofenStr.SubStr(GsisInfo, 5, 4).Trim(); }
        }
    } //class AxiogrTxnTypeArtablRec

    //========================================================================================
    class AxiogrTypeArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public AxiogrTypeArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public bool IsReceivable
        {
            // Receivable when slot 1 is classed as E or e in Latin letters, or Ε or ε in Greek.
            // This uses the CharClass overload without an offset.
            get { return QuarofenStr.CharClass(strField("PA_PAR01"), "EeΕε"); }
        }
        //----------------------------------------------------------------------------------
        public bool IsPayable
        {
            // Defined as the negation, so any slot value CharClass does not accept counts as
            // payable. There is no third state.
            get { return !IsReceivable; }
        }
        //----------------------------------------------------------------------------------
        public string BridgeCode
        {
            // Slot 2 is returned untrimmed.
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
    } //class AxiogrTypeArtablRec

    //========================================================================================
    class BankArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public BankArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public string BridgeCode
        {
            // Banks keep their bridge code in slot 1, unlike the status and type records, which
            // use slot 2.
            get { return strField("PA_PAR01"); }
        }
        //----------------------------------------------------------------------------------
    } //class BankArtablRec

    //========================================================================================
    class ItemDimensionGroupBaseRec : ArtablRec
    {
        public ItemDimensionGroupBaseRec(Table table) : base(table) { }

        /// <summary>
        /// Turns every non-empty slot from 1 to 30 into a PA_CODE = (quoted value) condition and
        /// joins them with SqlSyntax.Or. Unlike JournalArtablRec, the whole slot value is used: it
        /// is neither cut to four characters nor trimmed.
        /// </summary>
        public string GetPaCodeFilter()
        {
            List<string> result = new List<string>();
            for (int i = 1; i <= 30; i++)
            {
                string parValue = PaParGet(i);
                // Only a zero-length slot is skipped. A slot holding only spaces still produces a
                // condition.
                if (parValue.Length != 0)
                {
                    result.Add("PA_CODE = " + table.Database.Driver.FormatString(parValue));
                }
            }
            return EvriRio.SqlSyntax.Or(result);
        } //GetPaCodeFilter()

        /// <summary>
        /// Tests in memory the same set of slots that GetPaCodeFilter turns into SQL. It uses
        /// string.Equals, an ordinal, case-sensitive comparison of the whole slot. Because empty
        /// slots are skipped, an empty code always returns false.
        /// </summary>
        public bool ContainsPaCode(string code)
        {
            for (int i = 1; i <= 30; i++)
            {
                var parValue = PaParGet(i); if (parValue.Length > 0 && parValue.Equals(code)) return true;
            }
            return false;
        } //ContainsPaCode()
    } //class ItemDimensionGroupBaseRec : ArtablRec

    //========================================================================================
    class CustomerGroupArtablRec : ArtablRec
    {
        public CustomerGroupArtablRec(Table table) : base(table) { }
    } //class CustomerGroupArtablRec

    //========================================================================================
    public class DiakinisiTypeArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public DiakinisiTypeArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public bool IsApografi
        {
            // The whole of slot 1 is tested through Yes.
            get { return QuarofenStr.Yes(strField("PA_PAR01")); }
        }
        //----------------------------------------------------------------------------------
        public string Warehouse1PostingInfo
        {
            // Slots 2 and 3 share the warehouse posting layout, one slot per warehouse. The
            // properties below read offsets 0, 2, 4, 6 and 8 of each.
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
        public string Warehouse2PostingInfo
        {
            get { return strField("PA_PAR03"); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse1PostingOutbound
        {
            // Outbound for O or o in Latin letters, or Ο or ο in Greek, at offset 0 of slot 2.
            get { return QuarofenStr.CharClass(Warehouse1PostingInfo, 0, "OoΟο"); }
        }
        //----------------------------------------------------------------------------------
        public int Warehouse1PostingSign
        {
            // Sign from offset 2 of slot 2.
            get { return QuarofenStr.Sign(Warehouse1PostingInfo, 2); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse1PostingUpdateQty
        {
            // Offsets 4, 6 and 8 of slot 2 hold the quantity, value and card flags in turn.
            get { return QuarofenStr.Yes(Warehouse1PostingInfo, 4); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse1PostingUpdateValue
        {
            get { return QuarofenStr.Yes(Warehouse1PostingInfo, 6); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse1PostingShowOnKartella
        {
            get { return QuarofenStr.Yes(Warehouse1PostingInfo, 8); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse2PostingOutbound
        {
            // The same test as for the first warehouse, applied to slot 3.
            get { return QuarofenStr.CharClass(Warehouse2PostingInfo, 0, "OoΟο"); }
        }
        //----------------------------------------------------------------------------------
        public int Warehouse2PostingSign
        {
            // Sign from offset 2 of slot 3.
            get { return QuarofenStr.Sign(Warehouse2PostingInfo, 2); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse2PostingUpdateQty
        {
            // Offsets 4, 6 and 8 of slot 3 mirror the first warehouse's flags.
            get { return QuarofenStr.Yes(Warehouse2PostingInfo, 4); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse2PostingUpdateValue
        {
            get { return QuarofenStr.Yes(Warehouse2PostingInfo, 6); }
        }
        //----------------------------------------------------------------------------------
        public bool Warehouse2PostingShowOnKartella
        {
            get { return QuarofenStr.Yes(Warehouse2PostingInfo, 8); }
        }
        //----------------------------------------------------------------------------------
        public string ConversionInfo
        {
            // Slots 4, 5 and 6 are returned whole: conversion, print form and related numbering.
            get { return strField("PA_PAR04"); }
        }
        //----------------------------------------------------------------------------------
        public string PrintFormInfo
        {
            get { return strField("PA_PAR05"); }
        }
        //----------------------------------------------------------------------------------
        public string RelatedNumbering
        {
            get { return strField("PA_PAR06"); }
        }
        //----------------------------------------------------------------------------------
        public string Abbreviation
        {
            // Slot 7 is shared. The first four characters hold the abbreviation and the next two
            // the series, and GsisInfo reads the rest of the same slot.
            get { return QuarofenStr.SubStr(PaPar07, 0, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public int SuggestedSeries
        {
            // Converts offsets 4 and 5 of slot 7.
            get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar07, 4, 2)); }
        }
        //----------------------------------------------------------------------------------
        public string GsisInfo
        {
            // Parameter 7 as its abbreviation editor stores it: the GSIS code at offsets 6-9 and
            // the series at 10-13. Parameter 8 holds the modification flag.
            get { return strField("PA_PAR07"); }
        }
        //----------------------------------------------------------------------------------
        public string GsisInvCode
        {
            // Takes four characters from offset 6 and trims them.
            get { return QuarofenStr.SubStr(GsisInfo, 6, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public string GsisSeira
        {
            // Takes four characters from offset 10 and trims them.
            get { return QuarofenStr.SubStr(GsisInfo, 10, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public string ModificationAllowed
        {
            // Only the first character of slot 8 matters. The three properties below classify that
            // single character.
            get { return QuarofenStr.SubStr(PaParGet(8), 0, 1); }
        }
        //----------------------------------------------------------------------------------
        public bool ModificationAllowed_Always
        {
            // Uses Yes on the one-character value.
            get { return QuarofenStr.Yes(ModificationAllowed); }
        }
        //----------------------------------------------------------------------------------
        public bool ModificationAllowed_UserRight
        {
            // True for D or d in Latin letters, or Δ or δ in Greek.
            get { return QuarofenStr.CharClass(ModificationAllowed, "ΔδDd"); }
        }
        //----------------------------------------------------------------------------------
        public bool ModificationAllowed_Never
        {
            // True for O or o in Latin letters, or Ο or ο in Greek. This set does not overlap the
            // user-right letters.
            get { return QuarofenStr.CharClass(ModificationAllowed, "OoΟο"); }
        }
        //----------------------------------------------------------------------------------
    } //class DiakinisiTypeArtablRec

    //========================================================================================
    public class DromologiaArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public DromologiaArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
    } //class DromologiaArtablRec

    //========================================================================================
    public class EconomicTxnArtablRec : ArtablRec
    {
        //----------------------------------------------------------------------------------
        public EconomicTxnArtablRec(Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public string AccountPostingInfo
        {
            // Slot 1 has the same account posting layout as AxiogrTxnTypeArtablRec's slot 7: debit
            // marker at offset 0, sign at 2, update flag at 4, default account from offset 6.
            get { return strField("PA_PAR01"); }
        }
        //----------------------------------------------------------------------------------
        public bool AccountPostingIsXreosi
        {
            get { return QuarofenStr.CharClass(AccountPostingInfo, 0, "XxΧχ"); }
        }
        //------------------------------------------------------------------------
        public int AccountPostingSign
        {
            // The same three-argument Sign call at offset 2 as in AxiogrTxnTypeArtablRec.
            get { return QuarofenStr.Sign(AccountPostingInfo, 2, 1); }
        }
        //------------------------------------------------------------------------
        public bool AccountPostingUpdate
        {
            get { return QuarofenStr.Yes(AccountPostingInfo, 4); }
        }
        //------------------------------------------------------------------------
        public string AccountDefaultAccount
        {
            // Returned without Trim, unlike AccountPostingDefaultCode. Any spaces within the 13
            // characters are kept.
            get { return QuarofenStr.SubStr(AccountPostingInfo, 6, 13); }
        }
        //----------------------------------------------------------------------------------
        public string BridgeArthro
        {
            // Slots 2 and 3 are returned whole: bridge article and print form info.
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
        public string PrintFormInfo
        {
            get { return strField("PA_PAR03"); }
        }
        //----------------------------------------------------------------------------------
        public string Abbreviation
        {
            // Slot 4 keeps the abbreviation at offsets 0 to 3 and the series at 4 and 5.
            get { return QuarofenStr.SubStr(PaPar04, 0, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public int SuggestedSeries
        {
            get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar04, 4, 2)); }
        }
        //----------------------------------------------------------------------------------
        public string BridgeCode
        {
            // Slot 5 is returned untrimmed.
            get { return strField("PA_PAR05"); }
        }
        //----------------------------------------------------------------------------------
        public string GsisInfo
        {
            // Slot 6 holds the GSIS code at offsets 0 to 3 and the series at 5 to 8.
            get { return strField("PA_PAR06"); }
        }
        //----------------------------------------------------------------------------------
        public string GsisInvCode
        {
            get { return QuarofenStr.SubStr(GsisInfo, 0, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
        public string GsisSeira
        {
            get { return QuarofenStr.SubStr(GsisInfo, 5, 4).Trim(); }
        }
        //----------------------------------------------------------------------------------
    } //class EconomicTxnArtablRec

    //========================================================================================
    class FeatureArtablRec : ArtablRec
    {
        public FeatureArtablRec(Table table) : base(table) { }
    } //class FeatureArtablRec

    //========================================================================================
    public class FpaArtablRec : ArtablRec
    {
        public FpaArtablRec(EvriRio.Table table) : base(table) { }
        //----------------------------------------------------------------------------------
        public decimal Percentage
        {
            // Slot 1 is read as a decimal through decField, not through the string helpers used
            // for the totals below.
            get { return decField("PA_PAR01"); }
        }
        //----------------------------------------------------------------------------------
        public string BridgeCode
        {
            get { return strField("PA_PAR02"); }
        }
        //----------------------------------------------------------------------------------
        public string GsisInfo
        {
            get { return strField("PA_PAR03"); }
        }
        //----------------------------------------------------------------------------------
        public int GsisCategory
        {
            // Only the first character of slot 3 is converted, so the category is a single digit.
            get { return Cv.ToInteger(QuarofenStr.SubStr(GsisInfo, 0, 1)); }
        }
        //----------------------------------------------------------------------------------
        public decimal SalesCleanValue
        {
            // Slots 10 to 13 hold running sales and purchase sums. Each setter stores its value as
            // text through Cv.ToString with two decimals, and each getter converts it back to
            // decimal.
            get { return EvriRio.Cv.ToDecimal(PaPar10); }
            set { PaPar10 = EvriRio.Cv.ToString(value, 2); }
        }
        //----------------------------------------------------------------------------------
        public decimal SalesFpaValue
        {
            get { return Cv.ToDecimal(PaPar11); }
            set { PaPar11 = Cv.ToString(value, 2); }
        }
        //----------------------------------------------------------------------------------
        public decimal PurchasesCleanValue
        {
            get { return Cv.ToDecimal(PaPar12); }
            set { PaPar12 = Cv.ToString(value, 2); }
        }
        //----------------------------------------------------------------------------------
        public decimal PurchasesFpaValue
        {
            get { return Cv.ToDecimal(PaPar13); }
            set { PaPar13 = Cv.ToString(value, 2); }
        }
        //----------------------------------------------------------------------------------
        public void ResetYearToDateAdders()

        {
            // Zeroes all four running sums in slots 10 to 13, each stored through the same
            // two-decimal formatting as its setter. Slots 1 to 3 keep their values.
            SalesCleanValue = decimal.Zero; SalesFpaValue = decimal.Zero;
            PurchasesCleanValue = decimal.Zero; PurchasesFpaValue = decimal.Zero;
        } //ResetYearToDateAdders()
    } //class FpaArtablRec
} //namespace Em.Artabl.Records
