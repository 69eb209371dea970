using System;

namespace Em
{
    /// <summary>
    /// The person field differs by side: incomes keep CUSTNO and payments VENDNO, so the lines,
    /// the search key and the form read either through PersonCode.
    /// </summary>
    public partial class IncomePaymentBaseRec
    {
        public virtual string PersonCode { get { return String.Empty; } set { } }
    }
}
