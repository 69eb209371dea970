/*
 * Defines the dimensions and value measures offered for sales or purchase analysis and turns them
 * into drop-down options. The constructor fills both lists once. When forSales is set,
 * person-related captions name customers; otherwise they name vendors. Each dimension pairs a
 * caption with a field name, and each value pairs a code and caption with an SQL aggregate
 * expression and its decimal digits.
 */
using System;
using System.Collections.Generic;
using EvriRio;

namespace Em.OLAP
  {
  class Manager
    {
    private EmDatabase database;
    private bool forSales;

    List<DimensionType> dimensionTypes = new List<DimensionType>();
    List<ValueType> valueTypes = new List<ValueType>();

    public Manager(EmDatabase database, bool forSales)
      {
      this.database = database;
      this.forSales = forSales;
      init();
      }

    private void init()
      {
      // Both texts only change captions; field names such as PERSON_CODE are the same for sales
      // and purchases.
      string tableName = forSales ? "Πελάτες" : "Προμηθευτές";
      string tableType = forSales ? "πελατών" : "προμηθευτών";

      // List order is kept, so it sets the order in which the drop-downs show the dimensions.
      dimensionTypes.Add(new DimensionType("Ετη", "DATE_YEAR", false, false));
      dimensionTypes.Add(new DimensionType("Τρίμηνα", "DATE_QUARTER", true, false));
      dimensionTypes.Add(new DimensionType("Μήνες", "DATE_MONTH", true, false));
      dimensionTypes.Add(new DimensionType("Εβδομάδες", "DATE_WEEK", true, false));
      dimensionTypes.Add(new DimensionType("Ημέρα εβδομάδας", "DATE_DOW", true, false));
      dimensionTypes.Add(new DimensionType("Ημερομηνίες", "DATE_DATE", false, false));

      dimensionTypes.Add(new DimensionType(tableName, "PERSON_CODE", true, true));
      dimensionTypes.Add(new DimensionType("Κωδικοί ομαδοποίησης " + tableType, "PERSON_COMMON_CODE", false, false));
      dimensionTypes.Add(new DimensionType("Τ.Κ. " + tableType, "PERSON_ZIP", false, false));
      dimensionTypes.Add(new DimensionType("Επαγγέλματα " + tableType, "PERSON_JOB", true, true));
      dimensionTypes.Add(new DimensionType("Περιοχές " + tableType, "PERSON_TERR", true, true));
      dimensionTypes.Add(new DimensionType("Δρομολόγια " + tableType, "PERSON_DROM", true, true));
      dimensionTypes.Add(new DimensionType("Πωλητές " + tableType, "PERSON_SALESMN", true, true));
      dimensionTypes.Add(new DimensionType("Χαρακτηρισμοί " + tableType, "PERSON_FEATURE", true, true));
      dimensionTypes.Add(new DimensionType("Πρακτορεία " + tableType, "PERSON_PRAKTOREIO", true, true));
      dimensionTypes.Add(new DimensionType("Ομάδες " + tableType, "PERSON_GROUP", true, true));

      dimensionTypes.Add(new DimensionType("Είδη", "ITEM_CODE", true, true));
      dimensionTypes.Add(new DimensionType("Κωδικοί ομαδοποίησης ειδών", "ITEM_COMMON_CODE", false, false));
      dimensionTypes.Add(new DimensionType("Ομάδες ειδών", "ITEM_GROUP", true, true));
      dimensionTypes.Add(new DimensionType("Κατηγορίες ειδών", "ITEM_CATEGORY", true, true));
      dimensionTypes.Add(new DimensionType("Προμηθευτές ειδών", "ITEM_SUPPLIER", true, true));

      dimensionTypes.Add(new DimensionType("Τύπος παραστατικού", "INVCODE", true, true));
      dimensionTypes.Add(new DimensionType("Λιανική/Χονδρική", "LIAN_XONDR", false, false));
      dimensionTypes.Add(new DimensionType("Ζώνη τιμών", "PRICECODE", true, true));
      dimensionTypes.Add(new DimensionType("Δρομολόγιο", "DROM", true, true));
      dimensionTypes.Add(new DimensionType("Μεταφορικό μέσον", "SHIPVIA", true, true));
      dimensionTypes.Add(new DimensionType("Πρακτορείο", "PRAKTOREIO", true, true));
      dimensionTypes.Add(new DimensionType("Πωλητής", "SALESMN", true, true));

      // Each measure is an SQL aggregate expression over a column. The value sum and mean unit
      // price keep 2 decimals; quantities and the count keep none.
      valueTypes.Add(new ValueType("cleanValueSum", "Αθροισμα καθαρής αξίας", "SUM(CLEAN_VALUE)", 2));
      valueTypes.Add(new ValueType("qtySum", "Αθροισμα ποσότητας", "SUM(QTY)", 0));
      valueTypes.Add(new ValueType("qtyMean", "Μ.Ο. ποσότητας", "AVG(QTY)", 0));
      valueTypes.Add(new ValueType("unitValueMean", "Μ.Ο. τιμής μονάδος", "AVG(UNIT_PRICE)", 2));
      valueTypes.Add(new ValueType("count", "Πλήθος εγγραφών", "COUNT(*)", 0));

      }

    /// <summary>
    /// Callers get the live lists, so changes made through them affect later option lists.
    /// </summary>
    public List<DimensionType> DimensionTypes
      {
      get { return dimensionTypes; }
      }
    public List<ValueType> ValueTypes
      {
      get { return valueTypes; }
      }

    /// <summary>
    /// Keys are field names and texts are captions. With allowEmptyOption, an option with an empty
    /// key and empty text comes first.
    /// </summary>
    public QuarofenDropDownListOptions GetDimensionsOptions(bool allowEmptyOption)
      {
      QuarofenDropDownListOptions result = new QuarofenDropDownListOptions();

      if(allowEmptyOption == true)
        result.Add(string.Empty, string.Empty);

      foreach(DimensionType dt in dimensionTypes)
        result.Add(dt.FieldName, dt.Caption);

      return result;
      }

    /// <summary>
    /// Keys are the value codes, e.g. "qtySum", so a selected option maps back to its ValueType by
    /// Code.
    /// </summary>
    public QuarofenDropDownListOptions GetValuesOptions()
      {
      QuarofenDropDownListOptions result = new QuarofenDropDownListOptions();

      foreach(ValueType vt in valueTypes)
        result.Add(vt.Code, vt.Caption);

      return result;
      }
    }
  }
