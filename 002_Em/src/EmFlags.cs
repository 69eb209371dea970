/*
 * Named options numbered consecutively from None at zero; the values are not powers of two, so
 * they cannot be combined as bits.
 */
namespace Em
{
    public enum EmFlags
    {
        None,
        DirectPrint,
        CheckStock,
        CheckLimit,
        CheckProfit,
        Serial,
        UsingBarCodeScanner,
        NavigateToDiscount,
        ShowDisc2Columns,
        ShowRefColumns,
        ShowLotColumns,
        CheckOrderedStock,
        ShowComments,
        ShowDimensionsColumns,
        CheckInvoiceLimit,
        ShowDiscAmountColumn,
        ShowFpaAmountColumn,
        ShowWarehouseColumn
    }
}
