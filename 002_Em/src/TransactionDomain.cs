namespace Em
{
    using System.ComponentModel;

    /// <summary>
    /// Τι τύποι κινήσεων υποστηρίζονται από την εφαρμογή
    /// </summary>
    public enum TransactionDomain
    {
        /// <summary>
        /// Τύποι κινήσεων πωλήσεων
        /// </summary>
        [Description("Πωλήσεις")]
        Sales,

        /// <summary>
        /// Τύποι κινήσεων αγορών
        /// </summary>
        [Description("Αγορές")]
        Purchases,

        /// <summary>
        /// Τύποι κινήσεων εισπράξεων
        /// </summary>
        [Description("Εισπράξεις")]
        Incomes,

        /// <summary>
        /// Τύποι κινήσεων πληρωμών
        /// </summary>
        [Description("Πληρωμές")]
        Payments,

        /// <summary>
        /// Τύποι κινήσεων διακίνησης
        /// </summary>
        [Description("Διακίνιση")]
        Diakinisi,

        /// <summary>
        /// Τύποι κινήσεων παραγωγής
        /// </summary>
        [Description("Παραγωγή")]
        Paragogi,

        /// <summary>
        /// Τύποι κινήσεων εισαγωγών
        /// </summary>
        [Description("Εισαγωγές")]
        Imports,

        /// <summary>
        /// Τύποι κινήσεων εξαγωγών
        /// </summary>
        [Description("Εξαγωγές")]
        Exports,

        /// <summary>
        /// Τύποι κινήσεων διορθώσεων
        /// </summary>
        [Description("Διορθώσεις")]
        Corrections,

        /// <summary>
        /// Τύποι κινήσεων αξιογράφων
        /// </summary>
        [Description("Κινήσεις αξιογράφων")]
        AxiogrTransactions,

        /// <summary>
        /// Τύποι οικονομικών κινήσεων
        /// </summary>
        [Description("Οικονομικές κινήσεις")]
        EconomicTransactions,

        /// <summary>
        /// Δελτία εργασίας
        /// </summary>
        [Description("Δελτία εργασίας")]
        WorkNotes
    }
}
