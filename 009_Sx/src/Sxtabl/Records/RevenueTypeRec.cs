/*
 * Record type that RevenueTypeSubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class RevenueTypeRec
        : SxtablRec
    {
        
        public RevenueTypeRec(Table table)
            : base(table)
        {
        }
    }
}
