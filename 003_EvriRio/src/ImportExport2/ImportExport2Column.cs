/*
 * Holds one column mapping of an import/export definition and converts it to and from a FastText
 * keyed record, which the owning record nests in its serialized column list.
 */
namespace EvriRio.ImportExport2
{
    public class ImportExport2Column
    {
        public string Table1FieldName;
        public string Table2FieldName;
        public string FixedValue;
        public string ExcelColName;
        public int Width;
        public int Decimals;
        public string DateFormat;

        /// <summary>
        /// Writes each field under a key equal to its name, and FromFastText reads the same keys,
        /// so renaming a key here without changing it there drops that value on reload.
        /// </summary>
        public FastText ToFastText()
        {
            FastText ft = new FastText();
            ft.Set("Table1FieldName", Table1FieldName);
            ft.Set("Table2FieldName", Table2FieldName);
            ft.Set("FixedValue", FixedValue);
            ft.Set("ExcelColName", ExcelColName);
            ft.Set("Width", Width);
            ft.Set("Decimals", Decimals);
            ft.Set("DateFormat", DateFormat);
            return ft;
        }

        public void FromFastText(FastText ft)
        {
            Table1FieldName = ft.Get("Table1FieldName", string.Empty);
            Table2FieldName = ft.Get("Table2FieldName", string.Empty);
            FixedValue = ft.Get("FixedValue", string.Empty);
            ExcelColName = ft.Get("ExcelColName", string.Empty);
            Width = ft.Get("Width", 0);
            Decimals = ft.Get("Decimals", 0);
            DateFormat = ft.Get("DateFormat", string.Empty);
        }
    }
}
