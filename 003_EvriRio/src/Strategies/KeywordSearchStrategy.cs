/*
 * Turns a free-text search entry into a SQL WHERE condition and a matching column list for a table
 * shown in a grid. The constructor splits the text on spaces into tokens. Each token is parsed
 * into an optional field name, comparator, wildcard stars and empty marker. Both strings are then
 * built once and cached for the two getters. A token without a field name is tried against every
 * visible column that maps to a table field, and against a KB_NEUTRAL_SEARCH field if the table
 * has one, with the results ORed; a field-qualified token targets only its field. All token
 * conditions and any permanent filter are ANDed together.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.Strategies
{
    public class KeywordSearchStrategy
    {
        #region Constructor

        /// <summary>
        /// The search text must be parsed before the condition is built, because getCondition reads
        /// searchTokens. Both results are computed here once, so the getters return these stored
        /// strings from then on.
        /// </summary>
        public KeywordSearchStrategy(Table table, string permanentFilter, EvriRio.QuarofenGridColumnCollection visibleColumns, string searchText)
        {
            this.table = table;
            this.permanentFilter = permanentFilter;
            this.visibleColumns = visibleColumns;
            
            analyzeSearchText(searchText);
            condition = this.getCondition();
            selectFields = this.getSelectFields();
        } // KeywordSearchStrategy()
    
        #endregion

        #region Fields

        protected Table table;
        protected string permanentFilter;
        protected QuarofenGridColumnCollection visibleColumns;
        /// <summary>
        /// Filled only by analyzeSearchText. An empty search text leaves it empty, so the condition
        /// then holds nothing but the permanent filter.
        /// </summary>
        private List<searchToken> searchTokens = new List<searchToken>();
        
        /// <summary>
        /// Cached results returned by GetSelectFields and GetCondition.
        /// </summary>
        protected string selectFields;
        protected string condition;

        #endregion

        public string GetCondition()
        {
            return condition;
        }

        public string GetSelectFields()
        {
            return selectFields;
        }

        #region Private Methods

        private void analyzeSearchText(string text)
        {
            // An empty search produces no tokens.
            if (text.Length == 0)
            {
                return;
            }

            // Only the outer text is trimmed and the split is on single spaces, so two spaces in a
            // row also yield an empty token between the words.
            string[] tokens = text.Trim().Split(' ');
            foreach (string t in tokens)
            {
                searchToken token = new searchToken();
                token.ParseText(t);
                searchTokens.Add(token);
            }
        }


		/// <summary>
		/// Builds the column list with the identity fields first, then every visible column,
		/// keeping each entry once.
		/// </summary>
		private string getSelectFields()
		{
			// Δημιουργούμε ένα στρατηγικό SELECT, το οποίο επιστρέφει τα απαραίτητα πεδία. 
            List<string> fields = new List<string>();
            foreach(string idField in table.IdFieldNames)
            {
                fields.Add("`" + idField + "`");
            }

            // Προσθέτουμε τα εμφανισιμα πεδία.
            foreach (QuarofenGridColumn col in visibleColumns)
            {
                string fn = col.AttributeName;
                // A name that starts with '(' or ends with ')' is left unquoted, e.g. '(A+B)'; a
                // plain name such as 'PRICE' becomes `PRICE`.
                if (!fn.StartsWith("(") && !fn.EndsWith(")"))
                {
                    fn = "`" + fn + "`";
                }
                        
                // The comparison happens after quoting, so an identity field that is also a
                // visible column appears only once.
                if (!fields.Contains(fn))
                {
                    fields.Add(fn);
                }
            }

            return string.Join(", ", fields.ToArray());
		}
		
		/// <summary>
		/// Example: 'city:Laris* 12' gives the permanent filter AND a like condition on city AND an
		/// OR of the keyword '12' over all visible fields.
		/// </summary>
		private string getCondition()
		{
            // περιορίζουμε αν υπάρχει μόνιμο φίλτρο
            List<string> filters = new List<string>();
            if (permanentFilter != null && permanentFilter.Length > 0)
            {
                filters.Add(permanentFilter);
            }
            
			foreach (searchToken token in searchTokens)
			{
				if (token.fieldName == null || token.fieldName.Length == 0)
				{
					// if we have no field name, this is a keyword search.
					
                    // on all visible fields
                    List<string> keywordConditions = new List<string>();
					foreach (QuarofenGridColumn col in visibleColumns)
					{
						// A column whose attribute name is not found in table.Fields is skipped.
						Field field = table.Fields[col.AttributeName];
						if (field == null) continue;
                        // Visible fields keep their own start-of-field setting and use the keyword
                        // as typed.
                        string cond = token.GetSqlCondition(field.Name, field.Type, field.SearchAtStartOfFieldOnly, false, table.Database.Driver);
                        if (cond != null && cond.Length > 0) keywordConditions.Add(cond);
                    }
                    
                    // on the neutral search field
                    Field neutralSearchField = table.Fields["KB_NEUTRAL_SEARCH"];
                    if (neutralSearchField != null)
                    {
                        // The neutral field is searched with the keyboard-neutral form of the
                        // keyword and is never restricted to the start of the field.
                        string cond = token.GetSqlCondition(neutralSearchField.Name, neutralSearchField.Type, false, true, table.Database.Driver);
                        if (cond != null && cond.Length > 0)
                        {
                            keywordConditions.Add(cond);
                        }
                    }
                    
                    // There is one OR group per keyword, so a row must match each keyword in at
                    // least one field.
                    filters.Add(SqlSyntax.Or(keywordConditions));
					
				}
				else
				{
					// if we have an field keyword, it applies only to this field
					Field field = table.Fields[token.fieldName];
					// A token that names an unknown field adds no condition at all.
					if (field != null)
					{
						string cond = token.GetSqlCondition(field.Name, field.Type, field.SearchAtStartOfFieldOnly, false, table.Database.Driver);
                        if (cond != null && cond.Length > 0) filters.Add(cond);
					}
				}
			}
			// All groups are ANDed, with the permanent filter first.
			return SqlSyntax.And(filters);
		}
		#endregion
        
        /// <summary>
        /// Holds one parsed search word. ParseText must run before GetSqlCondition, since the
        /// keyword and the flags that method reads are set there.
        /// </summary>
        private class searchToken
        {
            // Example: city:Laris*
            #region public members

            public string fieldName = string.Empty;

            #endregion

            #region public methods

            /// <summary>
            /// Resets every flag, then strips the parts in a fixed order: field name, comparator,
            /// stars, empty marker; whatever remains is the keyword. Example: 'amount:&gt;=100'
            /// gives field 'amount', comparator '&gt;=' and keyword '100'.
            /// </summary>
            public void ParseText(string token)
            {
                fieldName = string.Empty;
                comparator = string.Empty;
                starFront = false;
                starEnd = false;
                empty = false;

                parseFieldName(ref token);
                parseComparator(ref token);
                parseStars(ref token);
                parseEmpty(ref token);
                keyword = token;
            }

            private void parseFieldName(ref string text)
            {
                // Splits at the first colon only, so any later colons stay in the remaining text.
                int pos = text.IndexOf(':');
                if (pos == -1)
                {
                    fieldName = string.Empty;
                    return;
                }
                else
                {
                    fieldName = text.Substring(0, pos);
                    text = text.Substring(pos + 1);
                }

            }

            private void parseComparator(ref string text)
            {
                // The two-character comparators are checked first, so '<=' is not read as '<'
                // followed by '='.
                if (text.StartsWith("<>") || text.StartsWith("!=") || text.StartsWith("<=") || text.StartsWith(">="))
                {
                    comparator = text.Substring(0, 2);
                    text = text.Substring(2);
                }
                else if (text.StartsWith("=") || text.StartsWith("<") || text.StartsWith(">"))
                {
                    comparator = text.Substring(0, 1);
                    text = text.Substring(1);
                }
            }

            private void parseStars(ref string text)
            {
                // Only one star is removed at each end: '*ris*' sets both flags and leaves 'ris'.
                if (text.StartsWith("*"))
                {
                    starFront = true;
                    text = text.Substring(1);
                }
                if (text.EndsWith("*"))
                {
                    starEnd = true;
                    text = text.Substring(0, text.Length - 1);
                }
            }

            private void parseEmpty(ref string text)
            {
                // This runs after the stars are stripped, so the empty marker must be all that is
                // left: two single quotes or two double quotes.
                if (text == "''" || text == "\"\"")
                {
                    empty = true;
                    text = string.Empty;
                }
                else 
                {
                    empty = false;
                }
            }

            /// <summary>
            /// Dispatches on field type. Any other type gives an empty string, which the callers
            /// treat as no condition.
            /// </summary>
            public string GetSqlCondition(string fieldName, FieldType fieldType, bool searchAtStartOfFieldsOnly, bool useKeyboardNeutral, EvriRio.DAL.DatabaseDriver sql)
			{
				string result = string.Empty;
				if (fieldType == FieldType.String)
				{
					result = getCharSqlOperation(fieldName, searchAtStartOfFieldsOnly, useKeyboardNeutral, sql);
				}
				else if (fieldType == FieldType.Numeric)
				{
					result = getNumberSqlOperation(fieldName, sql);
				}
				else if (fieldType == FieldType.Date)
				{
					result = getDateSqlOperation(fieldName, sql);
				}
				return result;
			}

            /// <summary>
            /// There are three cases. The empty marker compares with '' (using '=' by default). A
            /// comparator with a keyword compares with the driver-formatted string. Everything
            /// else, including a lone comparator with no keyword, becomes a like condition.
            /// </summary>
            private string getCharSqlOperation(string fieldName, bool searchAtStartOfFieldsOnly, bool useKeyboardNeutral, EvriRio.DAL.DatabaseDriver sql)
            {
                if (empty)
                {
                    return "`" + fieldName + "` " + (comparator.Length == 0 ? "=" : comparator) + " ''";
                }
                else if (comparator.Length > 0 && keyword.Length > 0)
                {
                    return "`" + fieldName + "` " + comparator + " " + sql.FormatString(keyword);
                }
                else
                {
                    string text;
                    bool front = starFront, end = starEnd;
                    // When exactly one star was typed, the wildcard sides are used as given, e.g.
                    // 'Laris*' matches only values starting with Laris.
                    if (starFront == true  && starEnd == false ||
                        starFront == false && starEnd == true)
                    {
                        text = useKeyboardNeutral ? QuarofenStr.KeyboardNeutral(keyword) : keyword;
                    }
                    else
                    {
                        // The adjusted stars hold for this field only; the token keeps the stars
                        // the user typed for the next fields.
                        front = !searchAtStartOfFieldsOnly;
                        // With no star or both stars, the end side is always open and the front
                        // side opens unless the field is start-only. So '*lar*' on a start-only
                        // field only matches values that begin with lar.
                        end = true;
                        text = useKeyboardNeutral ? QuarofenStr.KeyboardNeutral(keyword) : keyword;
                    }

                    // The driver builds the like expression from the text and the two wildcard
                    // flags.
                    return sql.GenerateLikeCondition(fieldName, text, front, end);
                }
            }


			/// <summary>
			/// The empty marker compares with 0. Otherwise the keyword must pass isNumber, or null
			/// is returned and no condition is added. Without a comparator the test is equality.
			/// </summary>
			private string getNumberSqlOperation(string fieldName, EvriRio.DAL.DatabaseDriver sql)
			{
                if (empty)
                {
                    return "`" + fieldName + "` " + (comparator.Length == 0 ? "=" : comparator) + " 0";
                }
                else if (comparator.Length > 0 && keyword.Length > 0)
                {
                    if (!isNumber(keyword)) return null;
                    return "`" + fieldName + "` " + comparator + " " + sql.FormatDecimal(Cv.ToDecimal(keyword));
                }
                else 
                {
                    if (!isNumber(keyword)) return null;
                    return "`" + fieldName + "` = " + sql.FormatDecimal(Cv.ToDecimal(keyword));
                }
            }


            // Το QuarofenStr.IsNumber() επιστρέφει false για τους περισότερους αριθμούς που πιθανον
            // να πληκτρολογεί κάποιος σε φίλτρα και έυρεση, όπως λχ 00,51 ή 00-17.
            // Οπότε γράψαμε αυτό για να έχουμε πιο πολληά πεδία αναζήτησης με KeywordSearch σε ποσά.
            private bool isNumber(string value)
            {
                if (value == null) return false;

                string txt = value;
                // Accepts digits, '-', ',' and '.' in any position and in any count; the actual
                // conversion is left to Cv.ToDecimal.
                for(int n=0; n<txt.Length; n++)
                {
                    char ch = txt[n];
                    if (!Char.IsNumber(ch) && ch != '-' && ch != ',' && ch != '.')
                    {
                        return false;
                    }
                }

                return true;
            }

			/// <summary>
			/// Same three cases as for strings, but the keyword is first turned into a date. When
			/// no date can be formed, the result is an empty string and the token adds nothing for
			/// this field.
			/// </summary>
			private string getDateSqlOperation(string fieldName, EvriRio.DAL.DatabaseDriver sql)
			{
                if (empty)
                {
                    return "`" + fieldName + "` " + (comparator.Length == 0 ? "=" : comparator) + " ''";
                }
                else if (comparator.Length > 0 && keyword.Length > 0)
                {
                    DateTime guessedDate = tryGuessDateKeyword(keyword);
                    if (guessedDate == DateTime.MinValue) return string.Empty;
                    
                    return "`" + fieldName + "` " + comparator + " " + sql.FormatDate(guessedDate);
                }
                else
                {
                    DateTime guessedDate = tryGuessDateKeyword(keyword);
                    if (guessedDate == DateTime.MinValue)  return string.Empty;
                    return "`" + fieldName + "` = " + sql.FormatDate(guessedDate);
                }
			}

            


            /// <summary>
            /// With a separator, the parts are read day first, so '12/5/23' gives [12, 5, 23];
            /// without one, the digit count decides.
            /// </summary>
            private DateTime tryGuessDateKeyword(string text)
            {
                string sep = tryGuessDateSeparator(text);

                if (sep != null && sep.Length > 0)
                {
                    List<int> nums = new List<int>();

                    int pos = text.IndexOf(sep);
                    // Each pass cuts off one part before the separator. A trailing separator adds
                    // no empty part, so '12/' gives only [12].
                    while (pos != -1)
                    {
                        nums.Add(Cv.ToInteger(text.Substring(0, pos)));
                        text = text.Substring(pos + 1);
                        pos = text.IndexOf(sep);
                    }

                    if (text.Length > 0)
                    {
                        nums.Add(Cv.ToInteger(text));
                    }

                    return tryGuessDateFromNumbers(nums);
                }
                else
                {
                    return tryGuessDateFromUnseparatedKeyword(text);
                }
            }

            /// <summary>
            /// Checked in this order, so a text containing both '/' and '-' is split on '/'.
            /// </summary>
            private string tryGuessDateSeparator(string text)
            {
                if (text.IndexOf('/') != -1) return "/";
                if (text.IndexOf('-') != -1) return "-";
                if (text.IndexOf('.') != -1) return ".";
                return null;
            }

            /// <summary>
            /// Reads the parts in day, month, year order, with missing parts defaulting to the
            /// current year and month. Two-digit years below 70 map to 20xx and 70 to 99 map to
            /// 19xx. For example, [3, 4, 85] gives 3 April 1985 and [15] gives day 15 of the
            /// current month.
            /// </summary>
            private DateTime tryGuessDateFromNumbers(List<int> nums)
            {
                try
                {
                    if (nums.Count >= 3)
                    {
                        int y = nums[2];
                        if (y < 70) y += 2000;
                        else if (y < 100) y += 1900;
                        return new DateTime(y, nums[1], nums[0]);
                    }
                    else if (nums.Count == 2)
                    {
                        return new DateTime(DateTime.Now.Year, nums[1], nums[0]);
                    }
                    else if (nums.Count == 1)
                    {
                        return new DateTime(DateTime.Now.Year, DateTime.Now.Month, nums[0]);
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                catch 
                {
                    // An out-of-range day or month makes the DateTime constructor throw; the
                    // caller then gets MinValue as the no-date marker.
                    return DateTime.MinValue;
                }
            }

            /// <summary>
            /// Uses fixed widths: 2 digits are the day, 4 are day and month, 6 or 8 are day, month
            /// and year. '150323' and '15032023' both give 15 March 2023; other lengths give
            /// MinValue.
            /// </summary>
            private DateTime tryGuessDateFromUnseparatedKeyword(string text)
            {
                try
                {
                    if (text.Length == 0) return DateTime.MinValue;
                    
                    int y = DateTime.Now.Year;
                    int m = DateTime.Now.Month;
                    int d = 0;
                    if (text.Length == 2)
                    {
                        d = Cv.ToInteger(text);
                    }
                    else if (text.Length == 4)
                    {
                        d = Cv.ToInteger(text.Substring(0, 2));
                        m = Cv.ToInteger(text.Substring(2));
                    }
                    else if (text.Length == 6 || text.Length == 8)
                    {
                        d = Cv.ToInteger(text.Substring(0, 2));
                        m = Cv.ToInteger(text.Substring(2, 2));
                        y = Cv.ToInteger(text.Substring(4));
                        if (y < 70) y += 2000;
                        else if (y < 100) y += 1900;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }

                    return new DateTime(y, m, d);
                }
                catch
                {
                    // Any exception in the block, such as an invalid day or month, yields
                    // MinValue.
                    return DateTime.MinValue;
                }
            }


            #endregion

            #region Member fields

            /// <summary>
            /// Set by ParseText. The keyword is the text left after the field name, comparator,
            /// stars and empty marker have been removed.
            /// </summary>
            private bool starFront = false;
            private bool starEnd = false;
            private bool empty = false;
            private string keyword = string.Empty;
            private string comparator = string.Empty;
            #endregion

        } // class searchToken

      

    } // class KeywordSearchStrategy

} // namespace
