/*
 * Proposes the next code for a code field from a partly typed prefix. Only input ending in '?',
 * '*' or '=' triggers a lookup. In that case the marker is dropped and a MAX query reads the
 * highest existing code that starts with the prefix and passes the optional filter. The part after
 * the prefix is then incremented character by character with carry. Any other input comes back
 * only upper-cased.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.Strategies
{
    public class NextCodeStrategy
    {
        #region Constructors

        public NextCodeStrategy(Table table, string fieldName, string enteredText, string filter = null)
        {
            this.table = table;
            this.fieldName = fieldName;
            this.enteredText = enteredText;
            this.filter = filter;
        } // NextCodeStrategy

        #endregion

        #region Members

        private Table table;
        private string fieldName;
        private string enteredText;
        private string filter;
 
        #endregion


        #region Providers

        /// <summary>
        /// Examples for a field of length 6: 'AB?' with no match gives 'AB0001'; with 'AB0009' as
        /// the highest match it gives 'AB0010'; with 'AB99' the suffix overflows to '100', giving
        /// 'AB100'.
        /// </summary>
        public string GetNextCode()
        {
            enteredText = enteredText.ToUpper();
            if (enteredText.EndsWith("?")  ||
                enteredText.EndsWith("*")  ||
                enteredText.EndsWith("=") )
            {
                enteredText = enteredText.Substring(0, enteredText.Length - 1); // remove the trailing "?", "*" or "=".
            }
            else
            {
                return enteredText;
            }
            
            Field codeField = this.table.Fields[this.fieldName];
            // Throws when the named field is missing, since its length is needed for the zero
            // padding.
            if (codeField == null) throw new Exception("Field \"" + fieldName + "\" not found");
            int fieldLength = codeField.Len;

            // περιορίζουμε στ εγγραφές που ξεκινάνε από το μέρος του κώδικα που πληκτρολογήθηκε
            // και περιορίζουμε ακόμα περαιτέρω με το φιλτρο.
            List <string> conditions = new List<string>();
            conditions.Add("`" + fieldName + "` LIKE " + table.Database.Driver.EscapeLike(enteredText, false, true, false)); // pre_me_wild
            if (filter != null && filter.Length > 0) conditions.Add(filter);
            string filterStr = SqlSyntax.And(conditions);
            
            string sql = 
                "SELECT MAX(`" + fieldName + "`) AS `" + fieldName + "` " +
                "FROM `" + table.Name + "` " +
                "WHERE " + filterStr;
            ModelList list = new ModelList();
            table.Database.Driver.ExecuteQuery(sql, ModelBase.DefaultFactory, list);

            // An empty result set or an empty value leads to the first-code branch.
            string lastCode = (list.Count == 0) ? null : Cv.ToString(list[0][fieldName]);
            if (lastCode == null || lastCode.Length == 0)
            {
                return enteredText + "1".PadLeft(fieldLength - enteredText.Length, '0');
            }
            else if (lastCode.Length > enteredText.Length)
            {
                string codeFragment = lastCode.Substring(enteredText.Length);
                bool overflow;
                
                string incrementedfragment = incrementCodeFragment(codeFragment, out overflow);
                if (overflow)
                {
                    incrementedfragment = "1" + string.Empty.PadRight(codeFragment.Length, '0');
                }
                
                return enteredText + incrementedfragment;
            }
            else
            {
                // The highest match is no longer than the prefix, so there is no suffix to
                // increment.
                return enteredText;
            }
        }

        /// <summary>
        /// Increments from the rightmost character for as long as the carry lasts. If the carry
        /// passes the leftmost character, overflow is set and the fragment is returned unchanged.
        /// Example: 'A9Z' gives 'B0A'.
        /// </summary>
        string incrementCodeFragment(string fragment, out bool overflow)
        {
            string result = string.Empty;

            bool carry = true;

            for (int n = fragment.Length - 1; n >= 0; n--)
            {
                char c = fragment[n];
                if (carry) c = incrementCharacter(c, out carry);
                result = c.ToString() + result;
            }

            overflow = carry;
            if (overflow)
            {
                return fragment;
            }
            else
            {
                return result;
            }
        }


        /// <summary>
        /// Digits, Latin A to Z and the 24 Greek capitals each wrap within their own set and raise
        /// a carry. Input is upper-cased first. Any other character is kept and passes the carry
        /// left, so 'A-9' becomes 'B-0'.
        /// </summary>
        char incrementCharacter(char c, out bool carry)
        {
            c = char.ToUpper(c);

            if (c >= '0' && c < '9')
            {
                carry = false;
                return (char) (c+1);
            }
            if (c == '9')
            {
                carry = true;
                return '0';
            }
            
            if (c >= 'A' && c < 'Z')
            {
                carry = false;
                return (char)(c + 1);
            }
            if (c == 'Z')
            {
                carry = true;
                return 'A';
            }

            if (c >= 'Α' && c < 'Ω')
            {
                string greekLetters = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ";
                carry = false;
                int pos = greekLetters.IndexOf(c);
                return greekLetters[pos+1];
            }

            if (c == 'Ω')
            {
                carry = true;
                return 'Α';
            }

            carry = true;
            return c;
        }

        #endregion

    } // class
} // namespace
