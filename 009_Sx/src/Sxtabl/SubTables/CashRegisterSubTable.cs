namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class CashRegisterSubTable
        : SubTable
    {
        
        public CashRegisterSubTable(TableWithSubtables owner)
            : base(owner, Pin.CashRegisters, "REG", "Ταμειακές μηχανές")
        {
            // Parameter 1 holds the register's TaxisNet number, up to 20 characters.
            this.Pars.Add(new GenericEditPar(1, "Αριθ. TaxisNet", 20));
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>CashRegisterRec</b>.
        ///</summary>
        public override object Create()
        {
            return new CashRegisterRec(this.Owner);
        }
    }
}
