/*
 * Record type that RevenueCategorySubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class RevenueCategoryRec
        : SxtablRec
    {
        
        public RevenueCategoryRec(Table table)
            : base(table)
        {
        }
    }
}
