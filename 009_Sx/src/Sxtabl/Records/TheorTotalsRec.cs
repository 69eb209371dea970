/*
 * Record type that the TheorTotals and BookSettings subtables create; it adds nothing to
 * SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class TheorTotalsRec
        : SxtablRec
    {
        
        public TheorTotalsRec(Table table)
            : base(table)
        {
        }
    }
}
