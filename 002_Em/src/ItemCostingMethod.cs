namespace Em
{
    using System.ComponentModel;

    /// <summary>
    /// Μέθοδος αποτίμησης κόστους των ειδών αποθήκης
    /// </summary>
    public enum ItemCostingMethod
    {
        /// <summary>
        /// Το κόστος είναι η τιμή της τελευταίας ανά μονάδα
        /// </summary>
        [Description("Τελευταία")]
        Last,

        /// <summary>
        /// Το κόστος υπολογίζεται με τον αλγόριθμο της μέσης τιμής
        /// </summary>
        [Description("Μέση")]
        Avg,

        /// <summary>
        /// Το κόστος υπολογίζεται με τον αλγόριθμο FIFO
        /// </summary>
        [Description("FIFO")]
        Fifo,

        /// <summary>
        /// Το κόστος θα είναι η τιμή πώλησης 1.
        /// </summary>
        [Description("Τιμή πώλησης")]
        Price1
    }
}
