namespace Management
{
    /// <summary>
    /// Texts the screens of the program share. Normal is the label of an ordinary (twelve-month)
    /// year, against "Δεύτερο μέρος μιας υπερδωδεκάμηνης χρήσης" in MainForm.doRecompGl.
    /// </summary>
    internal static class GeneralTexts
    {
        public const string Normal = "Κανονική χρήση";
    }
}
