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
        /// Returns null, so the stored column list holds no settings for this column.
        /// </summary>
        public FastText ToFastText()
        {
            return null;
        }
        /// <summary>
        /// Reads nothing, so every column loaded from CONTENT keeps its default values.
        /// </summary>
        public void FromFastText(FastText ft)
        {

        }
    }
}
