namespace Em
{
  using EvriRio;

  /// <summary>
  /// Τύποι ειδών αποθήκης
  /// </summary>
  /// Κωδικοί τύπων ειδών
  /// H ειδική σημείωση στην τιμή "" είναι επειδή αν είναι κενό η τιμή στη βάση δεδομένών τόσο προσδίδει τον τύπο Κανονικό
  public enum ItemType
  {
    /// <summary>
    /// The empty code is the Normal type, so an empty value maps to an ordinary stock item.
    /// </summary>
    [UiInfo("", "Είδος αποθήκης")]
    Normal,
    [UiInfo("service", "Υπηρεσία")]
    Service,
    [UiInfo("epibar", "Επιβάρυνση")]
    Epivar,
    [UiInfo("parakratisi", "Παρακράτηση")]
    Parakratisi,
    [UiInfo("kratisi", "Κράτηση")]
    Kratisi,
    [UiInfo("keno", "Είδος εγγυοδοσίας")]
    Eggyodosia,
    [UiInfo("fpa", "Είδος Φ.Π.Α.")]
    FPA,
    [UiInfo("aux", "Βοηθητικό")]
    Auxiliary,
  }
}
