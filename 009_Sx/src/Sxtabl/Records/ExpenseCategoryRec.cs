/*
 * Record type that ExpenseCategorySubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class ExpenseCategoryRec
        : SxtablRec
    {
        
        public ExpenseCategoryRec(Table table)
            : base(table)
        {
        }
    }
}
