/*
 * Record type that JobSubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class JobRec
        : SxtablRec
    {
        
        public JobRec(Table table)
            : base(table)
        {
        }
    }
}
