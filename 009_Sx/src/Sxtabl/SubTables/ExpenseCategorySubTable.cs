namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class ExpenseCategorySubTable
        : SubTable
    {
        
        public ExpenseCategorySubTable(TableWithSubtables owner)
            : base(owner, Pin.ExpenseCategories, "CEX", "Κατηγορίες εξόδων")
        {
            // Same parameter slots as revenue categories, so both can be read by one routine.
            this.Pars.Add(new GenericYesNoPar(1, "Εγγυοδοσία", "Είδος εγγυοδοσίας"));
            this.Pars.Add(new GenericYesNoPar(2, "Παρακράτηση", "Είδος παρακράτησης"));
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>ExpenseCategoryRec</b>.
        ///</summary>
        public override object Create()
        {
            return new ExpenseCategoryRec(this.Owner);
        }
    }
}
