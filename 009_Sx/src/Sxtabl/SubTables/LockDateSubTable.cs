namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class LockDateSubTable
        : SubTable
    {
        
        /// <summary>
        /// Hidden holder of the lock date written after a stamped print.
        /// </summary>
        public LockDateSubTable(TableWithSubtables owner)
            : base(owner, Pin.LockDate, "DTE", "Ημερομηνία")
        {
            this.Hidden = true;
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>LockDateRec</b>.
        ///</summary>
        public override object Create()
        {
            return new LockDateRec(this.Owner);
        }
    }
}
