/*
 * Describes one question asked before a report runs and places it on a QuarofenForm. DoSay writes
 * the caption; DoGet or DoSelect adds an input bound to VarName. PrepareVariables seeds the form
 * model with a typed default for VarName before the form is shown. getEventHandler, passed to
 * form.Get, accepts or rejects each entry and rewrites the text according to QuestionType. Lookup
 * questions also use VarName + "_DESCRIPTION", which DoGet shows beside the input and the handler
 * fills from the found record.
 */
using System;
using System.Windows.Forms;

namespace EvriRio {
    public class ReportQuestion {
        public ReportQuestionType QuestionType;
        public String Caption;
        public String VarName;
        public int GetWidth;
        public String AllowedChars;
        public Object DefaultValue;
        public Table LookupTable;
        public String LookupField;
        public String LookupFilter;
        public DatabaseWithTables LookupDataManager;
        public String DescriptionFieldName;
        public QuarofenDropDownListOptions SelectOptions;

        public void DoSay(QuarofenForm form, ref int row) {
            // The caption goes in column 1, and row advances through the ref parameter so calls
            // can be chained line after line.
            form.Say(row++, 1, Caption);
        }

        public void DoGet(QuarofenForm form, ref int row, int col) {
            form.Get(row, col, GetWidth, VarName, getEventHandler);
            if (DescriptionFieldName != null && DescriptionFieldName.Length > 0) {
                // The description starts two columns past the end of the input and is 30 wide. For
                // example, col 20 with GetWidth 10 puts it at column 32.
                form.Show(row, col + GetWidth + 2, 30, VarName + "_DESCRIPTION", -1);
            }
            row = row + 1;
        }

        public void DoSelect(QuarofenForm form, ref int row, int col) {
            form.Select(row, col, VarName, SelectOptions); 
            row = row + 1;
        }

        public void PrepareVariables(IModel formModel) {
            // Lookup ignores DefaultValue and starts both variables empty. Other types convert
            // DefaultValue through Cv, and Char and String both become strings. A type not listed
            // here sets nothing.
            if (QuestionType == ReportQuestionType.Lookup) {
                formModel[VarName] = String.Empty;
                formModel[VarName + "_DESCRIPTION"] = String.Empty;
            } else if (QuestionType == ReportQuestionType.Select) {
                formModel[VarName] = Cv.ToInteger(DefaultValue);
            } else if (QuestionType == ReportQuestionType.Char) {
                formModel[VarName] = Cv.ToString(DefaultValue);
            } else if (QuestionType == ReportQuestionType.String) {
                formModel[VarName] = Cv.ToString(DefaultValue);
            } else if (QuestionType == ReportQuestionType.Date) {
                formModel[VarName] = Cv.ToDateTime(DefaultValue);
            } else if (QuestionType == ReportQuestionType.Integer) {
                formModel[VarName] = Cv.ToInteger(DefaultValue);
            } else if (QuestionType == ReportQuestionType.Decimal) {
                formModel[VarName] = Cv.ToDecimal(DefaultValue);
            }
        }

        private bool getEventHandler(QuarofenTextBox sender, Object boundObj, ref string text, System.Windows.Forms.Form ownerForm) {
            if (QuestionType == ReportQuestionType.Date) {
                DateTime d = Cv.ToDateTime(text);
                // Text that converts to DateTime.MinValue is cleared; any other date is rewritten
                // in Cv's string form. Returning true accepts the entry.
                if (d == DateTime.MinValue) {
                    text = String.Empty;
                } else {
                    text = Cv.ToString(d);
                }
                return true;
            } else if (QuestionType == ReportQuestionType.Integer) {
                // Rewriting the text through Cv leaves the box holding the converted number.
                int n = Cv.ToInteger(text);
                text = Cv.ToString(n);
                return true;
            } else if (QuestionType == ReportQuestionType.Char) {
                // Only the first character is checked, and empty text is accepted. For example,
                // with AllowedChars "YN", "N" is accepted and "X" is rejected. AllowedChars must
                // be set for non-empty input.
                if (text.Length > 0) {
                    char ch = text[0];
                    if (AllowedChars.IndexOf(ch) == -1) {
                        return false;
                    }
                }
                return true;
            } else if (QuestionType == ReportQuestionType.String) {
                return true;
            } else if (QuestionType == ReportQuestionType.Select) {
                return true;
            } else if (QuestionType == ReportQuestionType.Lookup) {
                String description = String.Empty;
                // isAllowNull is fixed at true, so empty lookup text is always accepted with an
                // empty description.
                bool isAllowNull = true;
                if (text.Length == 0 && isAllowNull) {
                    description = String.Empty;
                } else {
                    Form fm = sender.FindForm();
                    // A null key rejects the entry. Otherwise the text becomes the record's
                    // LookupField value, and the description is read from DescriptionFieldName
                    // when that is set.
                    PrimaryKey key = SearchStrategy.SearchingFor(LookupTable, LookupField, text, LookupFilter, fm);
                    if (key == null) {
                        return false;
                    } else {
                        Record rec = LookupTable.LoadRec(key);
                        text = Cv.ToString(rec[LookupField]);
                        if (DescriptionFieldName != null && DescriptionFieldName.Length > 0) {
                            description = Cv.ToString(rec[DescriptionFieldName]);
                        }
                    }
                }
                (boundObj as IModel)[VarName + "_DESCRIPTION"] = description;
                return true;
            } else if (QuestionType == ReportQuestionType.Decimal) {
                decimal dec = Cv.ToDecimal(text);
                text = Cv.ToString(dec);
                return true;
            } else {
                // Any other question type accepts its text unchanged.
                return true;
            }
        }
    }
}
