/*
 * Declares the value kinds a custom field can hold and the areas it can belong to. Each member
 * carries a UiInfo attribute with a short uppercase code and a Greek caption.
 */
namespace Em
{
  using System;
	using EvriRio;

  /// <summary>
  /// String is member zero, so a default or uninitialized CustomFieldType reads as String.
  /// </summary>
  public enum CustomFieldType
  {
    [UiInfo("STR", "Αλφαριθμητικό")]
    String,
    [UiInfo("NUM", "Αριθμός")]
    Number,
    [UiInfo("DATE", "Ημερομηνία")]
    Date,
  }

  /// <summary>
  /// Members have no explicit values and are numbered in declaration order, so inserting one shifts
  /// every later value; Items, at zero, is the default.
  /// </summary>
  public enum CustomFieldDomain
  {
    [UiInfo("ITEMS", "Αποθήκη")]
    Items,
    [UiInfo("CUSTS", "Πελάτες")]
    Customers,
    [UiInfo("VENDS", "Προμηθευτές")]
    Vendors,
    [UiInfo("AXIOGRS", "Αξιόγραφα")]
    Axiogrs,
    [UiInfo("ACCOUNTS", "Λογαριασμοί")]
    Accounts,
    [UiInfo("RECIPES", "Συνταγές")]
    Recipes,
    [UiInfo("WARRANTIES", "Εγγυήσεις")]
    Warranties,
    [UiInfo("INSTALLATIONS", "Εγκαταστάσεις")]
    Installations,
    [UiInfo("SALES", "Πωλήσεις")]
    Sales,
    [UiInfo("PURCHS", "Αγορές")]
    Purchases,
    [UiInfo("INCOMES", "Εισπράξεις")]
    Incomes,
    [UiInfo("PAYMENTS", "Πληρωμές")]
    Payments,
    [UiInfo("DIAK", "Διακίνηση")]
    Diakinish,
    [UiInfo("PARAG", "Παραγωγή")]
    Paragogi,
    [UiInfo("CORRECTIONS", "Διορθώσεις")]
    Corrections,
    [UiInfo("AXTXNS", "Κινήσεις Αξιογράφων")]
    AxTxns,
    [UiInfo("ECOTXNS", "Οικονομικές κινήσεις")]
    EcoTxns,
    [UiInfo("WORKNOTES", "Δελτία εργασίας")]
    WorkNotes,
  }
}
