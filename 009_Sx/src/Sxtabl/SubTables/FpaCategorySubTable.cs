namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class FpaCategorySubTable
        : SubTable
    {
        
        public FpaCategorySubTable(TableWithSubtables owner)
            : base(owner, Pin.FpaCategories, "FPA", "Συντελεστές Φ.Π.Α.")
        {
            // Parameter 1 holds the rate as a percentage, six characters wide.
            this.Pars.Add(new GenericNumberPar(1, "Συντελεστής %", 6, -1));
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>FpaCategoryRec</b>.
        ///</summary>
        public override object Create()
        {
            return new FpaCategoryRec(this.Owner);
        }
    }
}
