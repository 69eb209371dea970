/*
 * Defines one physical table, "sxtabl", that holds many parameter lists, each row keyed by
 * PIN_CODE and PA_CODE. The lists are represented by ten sub-table objects built in initSubTables.
 * They are stored in private fields, added to the inherited subTables list, and registered in two
 * lookups by Code and by PinValue. GenerateMenuItems reads the sub-tables through their
 * properties, which stay null until initSubTables has run. For that reason, menu generation must
 * come after sub-table initialization, or addMenuItem fails reading Title from a null sub-table.
 * Create makes SxtablRec objects for the rows.
 */
namespace Sx
{
    using System;
    using EvriRio;
    using System.Windows.Forms;
    using Sx.Sxtabl.SubTables;

    public class SxtablTable : TableWithSubtables
    {
        /// <summary>
        /// These fields are assigned only in initSubTables. Before that call, the matching
        /// properties return null.
        /// </summary>
        private RevenueTypeSubTable revenueTypes;
        private ExpenseTypeSubTable expenseTypes;
        private RevenueCategorySubTable revenueCategories;
        private ExpenseCategorySubTable expenseCategories;
        private JobSubTable jobs;
        private FpaCategorySubTable fpaCategories;
        private CashRegisterSubTable cashRegisters;
        private TheorTotalsSubTable theorTotals;
        private BookSettingsSubTable bookSettings;
        private LockDateSubTable lockDate;

        public SxtablTable( DatabaseWithTables database )
            : base( database )
        {
            name = "sxtabl";
            caption = "Παράμετροι";
            fields.Add( "PIN_CODE", "Πίνακας", FieldType.String, 3 );
            fields.Add( "PA_CODE", "Κωδικός παραμέτρου", FieldType.String, 4 );
            fields.Add( "PA_DESCR", "Περιγραφή", FieldType.String, 100 );
            // Adds PA_PAR01 through PA_PAR15. The two-digit padding matches the names SxtablRec
            // builds in PaParGet and PaParSet.
            for( int i = 1; i <= 15; i++ )
            {
                string sNum = i.ToString().PadLeft( 2, '0' );
                fields.Add( "PA_PAR" + sNum, "Παράμετρος " + sNum, FieldType.String, 100 );
            }

            // The same PA_CODE may repeat under different PIN_CODE values, but only once within
            // one PIN_CODE.
            indexes.Add( "pk", new string[] { "PIN_CODE", "PA_CODE" }, true );//primary key

            captionFieldNames = new string[] { "PA_DESCR" };
            lookupColumns.Add( new QuarofenGridColumn( "PA_CODE", "Κωδικός", 4, -1, HorizontalAlignment.Left, null ) );
            lookupColumns.Add( new QuarofenGridColumn( "PA_DESCR", "Περιγραφή", 35, -1, HorizontalAlignment.Left, null ) );
            // Lookups group rows by PIN_CODE, then order them by code within each group.
            lookupOrder = "PIN_CODE, PA_CODE";
        }

        public override object Create()
        {
            return new SxtablRec( this );
        }

        /// <summary>
        /// Creates every sub-table with this table as owner, then registers each one. The order of
        /// the Add calls sets the order of the subTables list.
        /// </summary>
        protected override void initSubTables()
        {
            revenueTypes = new RevenueTypeSubTable( this );
            expenseTypes = new ExpenseTypeSubTable( this );
            revenueCategories = new RevenueCategorySubTable( this );
            expenseCategories = new ExpenseCategorySubTable( this );
            jobs = new JobSubTable( this );
            fpaCategories = new FpaCategorySubTable( this );
            cashRegisters = new CashRegisterSubTable( this );
            theorTotals = new TheorTotalsSubTable( this );
            bookSettings = new BookSettingsSubTable( this );
            lockDate = new LockDateSubTable( this );

            subTables.Add( revenueTypes );
            subTables.Add( expenseTypes );
            subTables.Add( revenueCategories );
            subTables.Add( expenseCategories );
            subTables.Add( jobs );
            subTables.Add( fpaCategories );
            subTables.Add( cashRegisters );
            subTables.Add( theorTotals );
            subTables.Add( bookSettings );
            subTables.Add( lockDate );

            // Each sub-table is registered under both its Code and its PinValue, so it can be
            // found from either key.
            foreach( SubTable subtable in subTables )
            {
                subTablesByCode[ subtable.Code ] = subtable;
                subTablesByPinValue[ subtable.PinValue ] = subtable;
            }
        }

        /// <summary>
        /// Adds menu entries for the first seven sub-tables only. TheorTotals, BookSettings and
        /// LockDate get no menu item. All items share the one click handler.
        /// </summary>
        public void GenerateMenuItems( MenuItem parent, EventHandler click )
        {
            addMenuItem( parent, click, RevenueTypes );
            addMenuItem( parent, click, ExpenseTypes );
            addMenuItem( parent, click, RevenueCategories );
            addMenuItem( parent, click, ExpenseCategories );
            addMenuItem( parent, click, Jobs );
            addMenuItem( parent, click, FpaCategories );
            addMenuItem( parent, click, CashRegisters );
        }

        /// <summary>
        /// The item's Tag holds the sub-table Code. A shared handler can therefore tell items apart
        /// by reading the Tag of the clicked item.
        /// </summary>
        private void addMenuItem( MenuItem parent, EventHandler handler, SubTable subtable )
        {
            MenuItem item = new MenuItem( subtable.Title );
            item.Tag = subtable.Code;
            item.Click += handler;
            parent.MenuItems.Add( item );
        }

        /// <summary>
        /// The first four properties are typed as the base SubTable, while the rest expose their
        /// concrete sub-table types.
        /// </summary>
        public SubTable RevenueTypes { get { return revenueTypes; } }
        public SubTable ExpenseTypes { get { return expenseTypes; } }
        public SubTable RevenueCategories { get { return revenueCategories; } }
        public SubTable ExpenseCategories { get { return expenseCategories; } }
        public JobSubTable Jobs { get { return jobs; } }
        public FpaCategorySubTable FpaCategories { get { return fpaCategories; } }
        public CashRegisterSubTable CashRegisters { get { return cashRegisters; } }
        public TheorTotalsSubTable TheorTotals { get { return theorTotals; } }
        public BookSettingsSubTable BookSettings { get { return bookSettings; } }
        public LockDateSubTable LockDate { get { return lockDate; } }
    }
}
