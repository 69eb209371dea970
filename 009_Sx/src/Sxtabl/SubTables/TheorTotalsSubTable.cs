namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class TheorTotalsSubTable
        : SubTable
    {
        
        /// <summary>
        /// Hidden subtable holding page numbers under code "00" and carried totals under each
        /// report's own code.
        /// </summary>
        public TheorTotalsSubTable(TableWithSubtables owner)
            : base(owner, Pin.TheorTotals, "PGE", "Σύνολα θεωρημένων εκτυπώσεων")
        {
            this.Hidden = true;
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>TheorTotalsRec</b>.
        ///</summary>
        public override object Create()
        {
            return new TheorTotalsRec(this.Owner);
        }
    }
}
