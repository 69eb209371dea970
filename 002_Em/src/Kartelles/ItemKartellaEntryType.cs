/*
 * Names the nine kinds of item kartella entry, numbered from zero, with Sale as default.
 */
namespace Em.Kartelles {
  using EvriRio;

  public enum ItemKartellaEntryType
  {
    Sale,
    Purchase,
    Import,
    Export,
    DiakinisiFrom,
    DiakinisiTo,
    ProductionProduct,
    ProductionIngredient,
    Correction
  }
}
