/*
 * Record type that LockDateSubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class LockDateRec
        : SxtablRec
    {
        
        public LockDateRec(Table table)
            : base(table)
        {
        }
    }
}
