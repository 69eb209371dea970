/*
 * Restore scopes with Greek UiInfo captions: everything, root-area tables only, one company's
 * files, one company year, or one year from a specific database.
 */
namespace EvriRio.Backup
{
    public enum RestoreType
    {
        [UiInfo("Πλήρες")]
        Full,

        [UiInfo("Πίνακες ριζικής περιοχής μόνο")]
        RootArea,

        [UiInfo("Συγκεκριμένη εταιρία, όλα τα αρχεία")]
        SpecificCompany,

        [UiInfo("Μία εταιρία, ένα έτος χρήσης")]
        SpecificYear,

        [UiInfo("Ενα έτος χρήσης, συγκεκριμένη βάση δεδομένων")]
        SpecificDatabase,
    }
}
