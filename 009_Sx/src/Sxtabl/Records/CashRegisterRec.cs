/*
 * Record type that CashRegisterSubTable.Create returns; it adds nothing to SxtablRec.
 */
namespace Sx.Sxtabl.Records
{
    using EvriRio;
    
    
    internal class CashRegisterRec
        : SxtablRec
    {
        
        public CashRegisterRec(Table table)
            : base(table)
        {
        }
    }
}
