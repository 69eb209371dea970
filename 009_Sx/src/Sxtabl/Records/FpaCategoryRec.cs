/*
 * Record type that FpaCategorySubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class FpaCategoryRec
        : SxtablRec
    {
        
        public FpaCategoryRec(Table table)
            : base(table)
        {
        }
    }
}
