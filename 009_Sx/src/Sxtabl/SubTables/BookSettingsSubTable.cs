namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class BookSettingsSubTable
        : SubTable
    {
        
        /// <summary>
        /// Hidden book settings record; Create returns a TheorTotalsRec rather than a
        /// BookSettingsRec.
        /// </summary>
        public BookSettingsSubTable(TableWithSubtables owner)
            : base(owner, Pin.BookSettings, "CFG", "Ρυθμίσεις βιβλίου Εσόδων-Εξόδων")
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
