/*
 * Turns strings, dates, decimals and integers into text, with one method per type.
 */
using System;

namespace EvriRio.DAL.DbCriteria
{
    public interface IValueFormatter
    {
        string FormatString(string str);
        string FormatDate(DateTime date);
        string FormatDecimal(decimal dec);
        string FormatInteger(int integer);
    }
}
