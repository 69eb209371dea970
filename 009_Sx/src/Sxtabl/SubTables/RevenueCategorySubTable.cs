namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class RevenueCategorySubTable
        : SubTable
    {
        
        public RevenueCategorySubTable(TableWithSubtables owner)
            : base(owner, Pin.RevenueCategories, "CES", "Κατηγορίες εσόδων")
        {
            // Parameters 1 and 2 are yes/no flags for guarantee and withholding, the same slots as
            // expense categories.
            this.Pars.Add(new GenericYesNoPar(1, "Εγγυοδοσία", "Είδος εγγυοδοσίας"));
            this.Pars.Add(new GenericYesNoPar(2, "Παρακράτηση", "Είδος παρακράτησης"));
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>RevenueCategoryRec</b>.
        ///</summary>
        public override object Create()
        {
            return new RevenueCategoryRec(this.Owner);
        }
    }
}
