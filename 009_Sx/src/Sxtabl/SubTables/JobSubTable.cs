namespace Sx.Sxtabl.SubTables
{
    using EvriRio;
    using EvriRio.SubTables.Pars;
    using Sx.Sxtabl.Records;
    
    
    /// <summary>
    ///Table definition for <b>SxtablRec</b> records.
    ///</summary>
    public class JobSubTable
        : SubTable
    {
        
        /// <summary>
        /// List of professions with no extra parameters.
        /// </summary>
        public JobSubTable(TableWithSubtables owner)
            : base(owner, Pin.Jobs, "JOB", "Επαγγέλματα")
        {
        }
        
        /// <summary>
        ///Instantiates a new <b>SxtablRec</b> class instance whose type in this case is <b>JobRec</b>.
        ///</summary>
        public override object Create()
        {
            return new JobRec(this.Owner);
        }
    }
}
