/*
 * Numeric codes that identify each Sxtabl subtable; the subtables pass them to their base
 * constructor.
 */
namespace Sx.Sxtabl
{
    
    
    public enum Pin : int
    {
        
        None = 0,
        
        RevenueTypes = 1,
        
        ExpenseTypes = 2,
        
        RevenueCategories = 3,
        
        ExpenseCategories = 4,
        
        Jobs = 5,
        
        FpaCategories = 6,
        
        CashRegisters = 7,
        
        TheorTotals = 8,
        
        BookSettings = 9,
        
        LockDate = 10,
    }
}
