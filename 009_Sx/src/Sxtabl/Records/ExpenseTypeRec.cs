/*
 * Record type that ExpenseTypeSubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class ExpenseTypeRec
        : SxtablRec
    {
        
        public ExpenseTypeRec(Table table)
            : base(table)
        {
        }
    }
}
