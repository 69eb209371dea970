namespace Em
{
    using System.ComponentModel;

    /// <summary>
    /// Τι τύπους ετικετών υποστηρίζει η εφαρμογή
    /// </summary>
    public enum LabelsDomain
    {
        /// <summary>
        /// Είδη αποθήκης
        /// </summary>
        [Description("Είδη Αποθήκης")]
        Items,

        /// <summary>
        /// Πελάτες
        /// </summary>
        [Description("Πελάτες")]
        Customers,

        /// <summary>
        /// Προμηθευτές
        /// </summary>
        [Description("Προμηθευτές")]
        Vendors,

        /// <summary>
        /// Παρτίδες ειδών αποθήκης
        /// </summary>
        [Description("Παρτίδες Ειδών Αποθήκης")]
        ItemLots,

        /// <summary>
        /// Σειριακοί αριθμοί ειδών αποθήκης
        /// </summary>
        [Description("Σειριακοί Αριθμοί Ειδών Αποθήκης")]
        ItemsSerialNumbers,

        /// <summary>
        /// Διαστάσεις ειδών αποθήκης
        /// </summary>
        [Description("Διαστάσεις Ειδών Αποθήκης")]
        ItemsDimensions
    }
}
