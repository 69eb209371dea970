/*
 * Holds one analysis measure: its code, caption, SQL aggregate expression and number of decimal
 * digits.
 */
using System;

namespace Em.OLAP
  {
  public class ValueType
    {
    public string Code;
    public string Caption;
    public string SqlFunction;
    public int DecimalDigits;

    public ValueType(string code, string caption, string sqlFunction, int decimalDigits)
      {
      Code = code;
      Caption = caption;
      SqlFunction = sqlFunction;
      DecimalDigits = decimalDigits;
      }
    }
  }
