/*
 * Backup scopes, each with a Greek UiInfo caption: one fiscal year in full or for one area
 * (accounting, commercial, bridge), one company over all years, print forms and reports, or
 * everything.
 */
namespace EvriRio.Backup
{
    public enum BackupType
    {
        [UiInfo("Ένα έτος χρήσης")]
        OneYearFull,

        [UiInfo("Ένα έτος χρήσης, λογιστικά προγράμματα")]
        OneYearAccounting,

        [UiInfo("Ένα έτος χρήσης, εμπορική διαχείριση")]
        OneYearEmproriki,

        [UiInfo("Ένα έτος χρήσης, γέφυρα")]
        OneYearBridge,

        [UiInfo("Μια εταιρία, όλα τα έτη χρήσης")]
        OneCompanyFull, 

        [UiInfo("Φόρμες εκτύπωσης, reports")]
        RootArea, 

        [UiInfo("Πλήρες")]
        Full, 
    }
}
