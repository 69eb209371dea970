/*
 * Holds one variable: a keyword, its caption, and a hint type, length and decimals.
 */
namespace PrintForms.Editor 
{
    public class Variable
    {
        public string Keyword;
        public string Caption;
        public EvriRio.FieldType HintType;
        public int HintLength, HintDecimals;

        /// <summary>
        /// Neither constructor sets the hint fields, so they keep their default values unless
        /// assigned.
        /// </summary>
        public Variable() { }

        public Variable(string keyword, string caption)
        {
            Keyword = keyword;
            Caption = caption;
        }
    }
}
