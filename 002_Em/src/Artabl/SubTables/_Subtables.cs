/*
 * Declares the concrete sub-tables of one owning table. Each class hands the base constructor its
 * owner, a Pin value, a three-character code and a Greek title, then adds that sub-table's
 * parameter descriptors to Pars. Create is a factory that returns a new record of the matching
 * ArtablRec type, built with the same owner, so code that only sees a SubTable can still make the
 * right record. The integer first argument of a parameter is its slot number and does not follow
 * the order of the Add calls. SeparatorPar takes no slot. SeriesNumberingSubTable and
 * JournalSubTable get pin, code and title from their caller instead of fixing them.
 */
using Em.Artabl.Records;
using EvriRio;
using EvriRio.SubTables.Pars;
using System;
using System.Windows.Forms;
namespace Em.Artabl.SubTables
{
  /// <summary>
  /// Bank sub-table under code BNK, with one edit parameter in slot 1 for the general-ledger bridge
  /// code.
  /// </summary>
  public class BankSubTable : SubTable
  {
    public BankSubTable(TableWithSubtables owner)
      : base(owner, Pin.Banks, "BNK", "Τράπεζες")
    {
      this.Pars.Add(new GenericEditPar(1, "Κωδ. Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      // Each call builds a new record and passes it the sub-table's Owner, not the sub-table
      // itself; the other Create methods in this file follow the same pattern.
      return new BankArtablRec(this.Owner);
    }
  } // BankSubTable
  /// <summary>
  /// Cash register sub-table under code REG, with one edit parameter in slot 1 for the register's
  /// TAXISnet number.
  /// </summary>
  public class CashRegSubTable : SubTable
  {
    public CashRegSubTable(TableWithSubtables owner)
      : base(owner, Pin.CashRegisters, "REG", "Ταμειακές μηχανές")
    {
      this.Pars.Add(new GenericEditPar(1, "Αριθμός TAXISnet", 15));
    }
    public override object Create()
    {
      return new CashRegArtablRec(this.Owner);
    }
  } // CashRegSubTable
  /// <summary>
  /// Adds no parameters of its own; Create is its only addition to the base class.
  /// </summary>
  public class FHMSubTable : SubTable
  {
    public FHMSubTable(TableWithSubtables owner)
      : base(owner, Pin.FHMAvail, "FHM", "Φορολογικοί Μηχανισμοί")
    {
    }
    public override object Create()
    {
      return new FHMArttablRec(this.Owner);
    }
  } // FHMSubTable
  /// <summary>
  /// Builds a list of 30 short edit entries: slot 1 is labelled with the group title and slots 2 to
  /// 30 with an indent marker, so the column reads as one titled group.
  /// </summary>
  public class ItemDimensionColorGroupSubTable : SubTable
  {
    /// <summary>
    /// Only read during construction, to label the first entry and to size the indent of the
    /// others.
    /// </summary>
    private string entryTitle;
    public ItemDimensionColorGroupSubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemColorGroups, "CLG", "Χρωματολόγια")
    {
      entryTitle = "Χρώμα";
      // The indent is half the title length in spaces, using integer division, followed by ">>".
      // For "Χρώμα" (5 characters), 5 / 2 = 2, which gives "  >>".
      string indentString = new String(' ', entryTitle.Length / 2) + ">>";
      // Index i runs from 0 to 29 and becomes slot i + 1, so the slots are 1 to 30 with no gap.
      // Every slot gets the same third argument, 4.
      for (int i = 0; i < 30; i++)
      {
        // Only i == 0 carries the title. Every later entry reuses the same indent string, which is
        // built once before the loop.
        string entryString = i == 0 ? entryTitle : indentString;
        this.Pars.Add(new GenericEditPar(i + 1, entryString, 4));
      }
    }
    public override object Create()
    {
      return new ItemDimensionColorGroupArtablRec(this.Owner);
    }
  } // ItemDimensionColorGroupSubTable
  /// <summary>
  /// Same 30-slot layout as the colour group, registered under code SZG with the size title.
  /// </summary>
  public class ItemDimensionSizeGroupSubTable : SubTable
  {
    private string entryTitle;
    public ItemDimensionSizeGroupSubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemSizeGroups, "SZG", "Μεγεθολόγια")
    {
      entryTitle = "Μέγεθος";
      // "Μέγεθος" has 7 characters, so 7 / 2 = 3 spaces come before ">>".
      string indentString = new String(' ', entryTitle.Length / 2) + ">>";
      for (int i = 0; i < 30; i++)
      {
        string entryString = i == 0 ? entryTitle : indentString;
        this.Pars.Add(new GenericEditPar(i + 1, entryString, 4));
      }
    }
    public override object Create()
    {
      return new ItemDimensionSizeGroupArtablRec(this.Owner);
    }
  } // ItemDimensionSizeGroupSubTable
  /// <summary>
  /// Same 30-slot layout again, under code 3DG, for the third dimension.
  /// </summary>
  public class ItemDimension3dGroupSubTable : SubTable
  {
    private string entryTitle;
    public ItemDimension3dGroupSubTable(TableWithSubtables owner)
      : base(owner, Pin.Item3dDimGroups, "3DG", "Διαστασολόγια 3")
    {
      entryTitle = "Διάστ. 3";
      // "Διάστ. 3" counts its dot, space and digit, which makes 8 characters, so the indent is 4
      // spaces.
      string indentString = new String(' ', entryTitle.Length / 2) + ">>";
      for (int i = 0; i < 30; i++)
      {
        string entryString = i == 0 ? entryTitle : indentString;
        this.Pars.Add(new GenericEditPar(i + 1, entryString, 4));
      }
    }
    public override object Create()
    {
      return new ItemDimension3dGroupArtablRec(this.Owner);
    }
  } // ItemDimension3dGroupSubTable
  /// <summary>
  /// Entry sub-table for sizes under code SZE. Unlike the group tables it adds no parameters.
  /// </summary>
  public class ItemDimensionSizeEntrySubTable : SubTable
  {
    public ItemDimensionSizeEntrySubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemSizes, "SZE", "Μεγέθη")
    {
    }
    public override object Create()
    {
      return new ItemDimensionSizeArtablRec(this.Owner);
    }
  } // ItemDimensionSizeEntrySubTable
  /// <summary>
  /// Entry sub-table for colours under code CLE, with no parameters of its own.
  /// </summary>
  public class ItemDimensionColorEntrySubTable : SubTable
  {
    public ItemDimensionColorEntrySubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemColors, "CLE", "Χρώματα")
    {
    }
    public override object Create()
    {
      return new ItemDimensionColorArtablRec(this.Owner);
    }
  } // ItemDimensionColorEntrySubTable
  /// <summary>
  /// Entry sub-table for the third dimension under code 3DE, with no parameters of its own.
  /// </summary>
  public class ItemDimension3dEntrySubTable : SubTable
  {
    public ItemDimension3dEntrySubTable(TableWithSubtables owner)
      : base(owner, Pin.Item3dDim, "3DE", "Διάσταση 3")
    {
    }
    public override object Create()
    {
      return new ItemDimension3dArtablRec(this.Owner);
    }
  } // ItemDimension3dEntrySubTable
  /// <summary>
  /// Sub-table for alternative salesman totals under code SL1, with no parameters. Its constructor
  /// marks it hidden.
  /// </summary>
  public class SalesManAltTotalsSubTable : SubTable
  {
    public SalesManAltTotalsSubTable(TableWithSubtables owner)
      : base(owner, Pin.SalesmenAltTotals, "SL1", "Πωλητές, σύνολα")
    {
      // Assigned after the base constructor has run, so this value replaces any Hidden value the
      // base set.
      this.Hidden = true;
    }
    public override object Create()
    {
      return new SalesManAltTotalsArtablRec(this.Owner);
    }
  } // SalesManAltTotalsSubTable
  public class SeriesNumberingSubTable : SubTable
  {
    /// <summary>
    /// The caller supplies pin, code and title, so the same class can be built for different codes.
    /// Every instance is marked hidden.
    /// </summary>
    public SeriesNumberingSubTable(TableWithSubtables owner, Enum pin, string code, string title)
      : base(owner, pin, code, title)
    {
      this.Hidden = true;
    }
    public override object Create()
    {
      // Unlike most Create methods here, this one also passes the sub-table's Code, so the new
      // record is tied to the code this instance carries.
      return new SeriesNumberingArtablRec(this.Owner, this.Code);
    }
  } // SeriesNumberingSubTable
  /// <summary>
  /// Derives from GenericJournalSubTable rather than SubTable and forwards all eight arguments
  /// unchanged. Its only own behaviour is the record type that Create returns.
  /// </summary>
  public class JournalSubTable : EvriRio.SubTables.GenericJournalSubTable
  {
    public JournalSubTable(TableWithSubtables owner, Enum pinValue,
      string code, string title, int howMany,
      string invoiceCode, string invoiceTitle, string invoiceCodeFilter)
      : base(owner, pinValue, code, title, howMany, invoiceCode, invoiceTitle, invoiceCodeFilter)
    {
    }
    public override object Create()
    {
      // Like the series numbering table, it passes Code along with Owner to the record.
      return new JournalArtablRec(this.Owner, Code);
    }
  } // JournalSubTable
  /// <summary>
  /// Correction documents under code COR. In Add order: abbreviation and series (slot 3), inventory
  /// yes/no (slot 1), store (slot 2), print form (slot 4), with separators between them.
  /// </summary>
  public class CorrectionTypeSubTable : SubTable
  {
    public CorrectionTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.CorrectionTypes, "COR", "Παραστατικά διορθώσεων")
    {
      this.Pars.Add(new EmAbbrSeriesPar(3));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GenericYesNoPar(1, "Απογραφή", "Να ενημερώνεται η απογραφή των ειδών"));
      this.Pars.Add(new ItemsIoPar(2, "Αποθήκη"));
      this.Pars.Add(new SeparatorPar());
      // This string and the "COR" given to the base constructor are separate literals, so a change
      // to the code has to be made in both places.
      this.Pars.Add(new PrintFormPar(4, "COR"));
    }
    public override object Create()
    {
      return new CorrectionTypeArtablRec(this.Owner);
    }
  } // CorrectionTypeSubTable
  /// <summary>
  /// Country sub-table under code CNT, with one Intrastat information parameter in slot 1.
  /// </summary>
  public class CountrySubTable : SubTable
  {
    public CountrySubTable(TableWithSubtables owner)
      : base(owner, Pin.Countries, "CNT", "Χώρες")
    {
      this.Pars.Add(new IntrastatCountryInfoPar(1));
    }
    public override object Create()
    {
      return new CountryArtablRec(this.Owner);
    }
  } // CountrySubTable
  public class CustomerGroupSubTable : SubTable
  {
    public CustomerGroupSubTable(TableWithSubtables owner)
      : base(owner, Pin.CustomerGroups, "GRC", "Ομάδες πελατών")
    {
    }
    public override object Create()
    {
      return new CustomerGroupArtablRec(this.Owner);
    }
  } // CustomerGroupSubTable
  /// <summary>
  /// Movement documents under code DIA. Slots in Add order: 7, 6, 1, 2, 3, 4, 5, 8. Slots 2 and 3
  /// are two store choices, one for the current store and one for the counterparty store.
  /// </summary>
  public class DiakinisiTypeSubTable : SubTable
  {
    public DiakinisiTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.DiakinisiTypes, "DIA", "Παραστατικά διακίνησης")
    {
      this.Pars.Add(new EmAbbrSeriesPar(7));
      this.Pars.Add(new EmRelatedNumberingPar(6));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GenericYesNoPar(1, "Απογραφή", "Να ενημερώνεται η απογραφή των ειδών"));
      this.Pars.Add(new ItemsIoPar(2, "Τρέχων Αποθ. Χώρος"));
      this.Pars.Add(new ItemsIoPar(3, "Συμβαλλόμενος Α.Χ."));
      this.Pars.Add(new SeparatorPar());
      // Conversion and print form parameters both get "DIA", matching the code passed to the base
      // constructor.
      this.Pars.Add(new ConversionPar(4, "DIA"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(5, "DIA"));
      // Passes false as the last argument, where PurchTypeSubTable passes true.
      this.Pars.Add(new ModificationAllowedPar(8, "Μεταβολή εκτυπωμένου", false));
    }
    public override object Create()
    {
      return new DiakinisiTypeArtablRec(this.Owner);
    }
  } // DiakinisiTypeSubTable
  public class DromologiaSubTable : SubTable
  {
    public DromologiaSubTable(TableWithSubtables owner)
      : base(owner, Pin.Dromologia, "DRM", "Δρομολόγια")
    {
    }
    public override object Create()
    {
      return new DromologiaArtablRec(this.Owner);
    }
  } // DromologiaSubTable
  /// <summary>
  /// Economic transaction documents under code ECO. Slots in Add order: 4, 1, 3, 2, 5. The bridge
  /// entry (slot 2) and the bridge code (slot 5) come last.
  /// </summary>
  public class EconomicTxnSubTable : SubTable
  {
    public EconomicTxnSubTable(TableWithSubtables owner)
      : base(owner, Pin.EcoTxnTypes, "ECO", "Παραστατικά οικονομικών κινήσεων")
    {
      this.Pars.Add(new EmAbbrSeriesPar(4));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new AccountUpdatingPar(1));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(3, "ECO"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GlBridgeArthroPar(2, "Αρθρο Γέφυρας Γ.Λ."));
      this.Pars.Add(new GenericEditPar(5, "Κωδικός Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new EconomicTxnArtablRec(this.Owner);
    }
  } // EconomicTxnSubTable
  public class FeatureSubTable : SubTable
  {
    public FeatureSubTable(TableWithSubtables owner)
      : base(owner, Pin.Features, "FTR", "Χαρακτηρισμοί")
    {
    }
    public override object Create()
    {
      return new FeatureArtablRec(this.Owner);
    }
  } // FeatureSubTable
  /// <summary>
  /// VAT categories under code FPA: a numeric rate in slot 1, a bridge code in slot 2 and a numeric
  /// "eline" value in slot 3.
  /// </summary>
  public class FpaSubTable : SubTable
  {
    public FpaSubTable(TableWithSubtables owner)
      : base(owner, Pin.FpaCategories, "FPA", "Κατηγορίες Φ.Π.Α.")
    {
      this.Pars.Add(new GenericNumberPar(1, "Συντελεστής", 5, 2));
      this.Pars.Add(new GenericEditPar(2, "Κωδικός Γέφυρας Γ.Λ.", 15));
      // The same GenericNumberPar type as the rate, but with arguments 1 and 0 instead of 5 and 2.
      this.Pars.Add(new GenericNumberPar(3, "eline", 1, 0));
    }
    public override object Create()
    {
      return new FpaArtablRec(this.Owner);
    }
  } // FpaSubTable
  /// <summary>
  /// Income documents under code EIS. Slots in Add order: 4, 1, 6, 7, 3, 2, 8. PaymentTypeSubTable
  /// uses the same layout.
  /// </summary>
  public class IncomeTypeSubTable : SubTable
  {
    public IncomeTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.IncomeTypes, "EIS", "Παραστατικά εισπράξεων")
    {
      this.Pars.Add(new EmAbbrSeriesPar(4));
      this.Pars.Add(new SeparatorPar());
      // true here, while the payment table passes false to the same parameter type; this is the
      // only argument that differs between the two layouts apart from the print code.
      this.Pars.Add(new EmPersonIncPayPar(1, true));
      this.Pars.Add(new TxnAxiogrStatusPar(6));
      this.Pars.Add(new AccountUpdatingPar(7));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(3, "EIS"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GlBridgeArthroPar(2, "Αρθρο Γέφυρας Γ.Λ."));
      this.Pars.Add(new GenericEditPar(8, "Κωδικός Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new IncomeTypeArtablRec(this.Owner);
    }
  } // IncomeTypeSubTable
  /// <summary>
  /// Installation types under code NST, with only a print form in slot 1 bound to that same code.
  /// </summary>
  public class InstallationCategorySubTable : SubTable
  {
    public InstallationCategorySubTable(TableWithSubtables owner)
      : base(owner, Pin.InstallationCategories, "NST", "Τύποι εγκαταστάσεων")
    {
      this.Pars.Add(new PrintFormPar(1, "NST"));
    }
    public override object Create()
    {
      return new InstallationCategoryArtablRec(this.Owner);
    }
  } // InstallationCategorySubTable
  /// <summary>
  /// Item categories under code CAT, with a bridge code in slot 1.
  /// </summary>
  public class ItemCategorySubTable : SubTable
  {
    public ItemCategorySubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemCategories, "CAT", "Κατηγορίες ειδών")
    {
      this.Pars.Add(new GenericEditPar(1, "Κωδικός Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new ItemCategoryArtablRec(this.Owner);
    }
  } // ItemCategorySubTable
  /// <summary>
  /// Item classes under code CLA, with nine numeric discount parameters in slots 1 to 9. Each is
  /// built with the same arguments, 5 and 2.
  /// </summary>
  public class ItemClassSubTable : SubTable
  {
    public ItemClassSubTable(TableWithSubtables owner)
      : base(owner, Pin.ItemClasses, "CLA", "Ομάδες ειδών")
    {
      this.Pars.Add(new GenericNumberPar(1, "% εκπτωσης 1", 5, 2));
      this.Pars.Add(new GenericNumberPar(2, "% εκπτωσης 2", 5, 2));
      this.Pars.Add(new GenericNumberPar(3, "% εκπτωσης 3", 5, 2));
      this.Pars.Add(new GenericNumberPar(4, "% εκπτωσης 4", 5, 2));
      this.Pars.Add(new GenericNumberPar(5, "% εκπτωσης 5", 5, 2));
      this.Pars.Add(new GenericNumberPar(6, "% εκπτωσης 6", 5, 2));
      this.Pars.Add(new GenericNumberPar(7, "% εκπτωσης 7", 5, 2));
      this.Pars.Add(new GenericNumberPar(8, "% εκπτωσης 8", 5, 2));
      this.Pars.Add(new GenericNumberPar(9, "% εκπτωσης 9", 5, 2));
    }
    public override object Create()
    {
      return new ItemClassArtablRec(this.Owner);
    }
  } // ItemClassSubTable
  /// <summary>
  /// Professions under code JOB, with no parameters of its own.
  /// </summary>
  public class JobSubTable : SubTable
  {
    public JobSubTable(TableWithSubtables owner)
      : base(owner, Pin.Jobs, "JOB", "Επαγγέλματα")
    {
    }
    public override object Create()
    {
      return new JobArtablRec(this.Owner);
    }
  } // JobSubTable
  /// <summary>
  /// Measurement units under code MES, with one abbreviation edit in slot 1 and a third argument of
  /// 3.
  /// </summary>
  public class MeasurementUnitSubTable : SubTable
  {
    public MeasurementUnitSubTable(TableWithSubtables owner)
      : base(owner, Pin.MeasurementUnits, "MES", "Μονάδες μέτρησης")
    {
      this.Pars.Add(new GenericEditPar(1, "Συντομογραφία", 3));
    }
    public override object Create()
    {
      return new MeasurementUnitArtablRec(this.Owner);
    }
  } // MeasurementUnitSubTable
  /// <summary>
  /// Production documents under code PAR, with the same slot order as the movement table. Slots 2
  /// and 3 are store choices, one for the product and one for its components.
  /// </summary>
  public class ParagogiTypeSubTable : SubTable
  {
    public ParagogiTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.ParagogiTypes, "PAR", "Παραστατικά παραγωγής")
    {
      this.Pars.Add(new EmAbbrSeriesPar(7));
      this.Pars.Add(new EmRelatedNumberingPar(6));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GenericYesNoPar(1, "Απογραφή", "Να ενημερώνεται η απογραφή των ειδών"));
      this.Pars.Add(new ItemsIoPar(2, "Προϊόν"));
      this.Pars.Add(new ItemsIoPar(3, "Συστατικά"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new ConversionPar(4, "PAR"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(5, "PAR"));
      this.Pars.Add(new ModificationAllowedPar(8, "Μεταβολή εκτυπωμένου", false));
    }
    public override object Create()
    {
      return new ParagogiTypeArtablRec(this.Owner);
    }
  } // ParagogiTypeSubTable
  /// <summary>
  /// Payment terms under code TRM, with one yes/no in slot 1 for automatic settlement.
  /// </summary>
  public class PaymentTermSubTable : SubTable
  {
    public PaymentTermSubTable(TableWithSubtables owner)
      : base(owner, Pin.PaymentTerms, "TRM", "Τρόποι πληρωμής")
    {
      this.Pars.Add(new GenericYesNoPar(1, "Αυτόματη εξόφληση",
        "Αν ένα παραστατικό θα πρέπει να παράξει ένα παραστατικό εξόφλησης"));
    }
    public override object Create()
    {
      return new PaymentTermArtablRec(this.Owner);
    }
  } // PaymentTermSubTable
  /// <summary>
  /// Payment documents under code PLR, laid out like the income table with slots 4, 1, 6, 7, 3, 2,
  /// 8.
  /// </summary>
  public class PaymentTypeSubTable : SubTable
  {
    public PaymentTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.PaymentTypes, "PLR", "Παραστατικά πληρωμών")
    {
      this.Pars.Add(new EmAbbrSeriesPar(4));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new EmPersonIncPayPar(1, false));
      this.Pars.Add(new TxnAxiogrStatusPar(6));
      this.Pars.Add(new AccountUpdatingPar(7));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(3, "PLR"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GlBridgeArthroPar(2, "Αρθρο Γέφυρας Γ.Λ."));
      this.Pars.Add(new GenericEditPar(8, "Κωδικός Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new PaymentTypeArtablRec(this.Owner);
    }
  } // PaymentTypeSubTable
  /// <summary>
  /// Agencies under code PRA, with two edit parameters for address and notes, each with a third
  /// argument of 30.
  /// </summary>
  public class PraktoreioSubTable : SubTable
  {
    public PraktoreioSubTable(TableWithSubtables owner)
      : base(owner, Pin.Praktoreia, "PRA", "Πρακτορεία")
    {
      this.Pars.Add(new GenericEditPar(1, "Διεύθυνση", 30));
      this.Pars.Add(new GenericEditPar(2, "Σημειώσεις", 30));
    }
    public override object Create()
    {
      return new PraktoreioArtablRec(this.Owner);
    }
  } // PraktoreioSubTable
  /// <summary>
  /// Purchase documents under code AGR, the longest layout here. Slots in Add order: 13, 14, 1 to
  /// 7, 8, 16, 9, 10, 17, 11, 15, 18. No parameter uses slot 12.
  /// </summary>
  public class PurchTypeSubTable : SubTable
  {
    public PurchTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.PurchTypes, "AGR", "Παραστατικά αγορών")
    {
      this.Pars.Add(new EmAbbrSeriesPar(13));
      this.Pars.Add(new EmRelatedNumberingPar(14));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new EmGenericItemPar(1, "Απογραφή", false, false));
      // The last EmGenericItemPar argument is true only for slot 2 (offer) and slot 3 (order). The
      // other four generic item flags pass false.
      this.Pars.Add(new EmGenericItemPar(2, "Προσφορά", false, true));
      this.Pars.Add(new EmGenericItemPar(3, "Παραγγελία", false, true));
      this.Pars.Add(new EmGenericItemPar(4, "Δελτία αποστολής", false, false));
      this.Pars.Add(new EmGenericItemPar(5, "Λιανική", false, false));
      this.Pars.Add(new EmGenericItemPar(6, "Χονδρική", false, false));
      this.Pars.Add(new EmItemIoPar(7, "Εξαγωγή"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new EmCustIoPar(8, false));
      this.Pars.Add(new MyfInfoPar(16, "Μηνιαίες Συγκ/κές"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new ConversionPar(9, "AGR"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(10, "AGR"));
      // Passes true as the last argument, unlike the movement and production tables, which pass
      // false.
      this.Pars.Add(new ModificationAllowedPar(17, "Μεταβολή εκτυπωμένου", true));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GlBridgeArthroPar(11, "Αρθρο Γέφυρας Γ.Λ."));
      this.Pars.Add(new GenericEditPar(15, "Κωδ. Γέφυρας Γ.Λ.", 15));
      this.Pars.Add(new IntrastatTransactionTypePar(18));
    }
    public override object Create()
    {
      return new PurchTypeArtablRec(this.Owner);
    }
  } // PurchTypeSubTable
  /// <summary>
  /// Salesmen under code SLM: a numeric commission rate in slot 1 and an automation parameter in
  /// slot 2.
  /// </summary>
  public class SalesManSubTable : SubTable
  {
    public SalesManSubTable(TableWithSubtables owner)
      : base(owner, Pin.Salesmen, "SLM", "Πωλητές")
    {
      this.Pars.Add(new GenericNumberPar(1, "Ποσοστό προμήθειας", 6, 2));
      this.Pars.Add(new SalesManAutomationPar(2));
    }
    public override object Create()
    {
      return new SalesManArtablRec(this.Owner);
    }
  } // SalesManSubTable
  /// <summary>
  /// Representatives under code ANT, with no parameters of its own.
  /// </summary>
  public class AntiprosopoiSubTable : SubTable
  {
    public AntiprosopoiSubTable(TableWithSubtables owner)
      : base(owner, Pin.Antiprosopoi, "ANT", "Αντιπρόσωποι")
    {
    }
    public override object Create()
    {
      return new AntiprosoposArtablRec(this.Owner);
    }
  } // AntiprosopoiSubTable
  /// <summary>
  /// Receivable or payable type, and the bridge code of the general ledger.
  /// </summary>
  public class AxiogrTypeSubTable : SubTable
  {
    /// <summary>
    /// Registered under code AXT. The type choice goes in slot 1 and the bridge edit in slot 2.
    /// </summary>
    public AxiogrTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.AxiogrTypes, "AXT", "Τύποι αξιογράφων")
    {
      this.Pars.Add(new AxiogrTypePar(1));
      this.Pars.Add(new GenericEditPar(2, "Κωδ. Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new AxiogrTypeArtablRec(this.Owner);
    }
  } // AxiogrTypeSubTable
  /// <summary>
  /// The six yes/no flags of a status (in hands, delayed, stamped, paid, lixiario, pending), and
  /// the bridge code of the general ledger.
  /// </summary>
  public class AxiogrStatusSubTable : SubTable
  {
    /// <summary>
    /// Registered under code AXS. The status flag parameter goes in slot 1 and the bridge edit in
    /// slot 2.
    /// </summary>
    public AxiogrStatusSubTable(TableWithSubtables owner)
      : base(owner, Pin.AxiogrStatuses, "AXS", "Καταστάσεις αξιογράφων")
    {
      this.Pars.Add(new AxiogrStatusPar(1));
      this.Pars.Add(new GenericEditPar(2, "Κωδ. Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new AxiogrStatusArtablRec(this.Owner);
    }
  } // AxiogrStatusSubTable
  /// <summary>
  /// Settings laid out as AxiogrTxnTypeArtablRec reads them: 1 inventory, 2 order, 3 statuses, 4
  /// print form, 5 and 6 bridge, 7 account posting, 8 abbreviation and series.
  /// </summary>
  public class AxiogrTxnTypeSubTable : SubTable
  {
    public AxiogrTxnTypeSubTable(TableWithSubtables owner)
      : base(owner, Pin.AxiogrTxnTypes, "ATT", "Παραστατικά κινήσεων αξιογράφων")
    {
      // Added first, so the abbreviation and series field heads the list even though slot 8 is the
      // highest slot used.
      this.Pars.Add(new EmAbbrSeriesPar(8));
      this.Pars.Add(new SeparatorPar());
      // The same yes/no type the item documents use for inventory, but here the help text refers
      // to securities rather than items.
      this.Pars.Add(new GenericYesNoPar(1, "Απογραφή", "Να ενημερώνεται η απογραφή των αξιογράφων"));
      this.Pars.Add(new GenericYesNoPar(2, "Παραγγελία", "Αν το παραστατικό είναι παραγγελία"));
      this.Pars.Add(new TxnAxiogrStatusPar(3));
      this.Pars.Add(new AccountUpdatingPar(7));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new PrintFormPar(4, "ATT"));
      this.Pars.Add(new SeparatorPar());
      this.Pars.Add(new GlBridgeArthroPar(5, "Αρθρο Γέφυρας Γ.Λ."));
      this.Pars.Add(new GenericEditPar(6, "Κωδ. Γέφυρας Γ.Λ.", 15));
    }
    public override object Create()
    {
      return new AxiogrTxnTypeArtablRec(this.Owner);
    }
  } // AxiogrTxnTypeSubTable
} // Em.Artabl.SubTables
