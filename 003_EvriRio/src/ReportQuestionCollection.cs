/*
 * Builds an ordered list of report prompts and lays them out on a form. Callers append prompts
 * with the Ask methods, Subtitle and Gap; each one fills a new ReportQuestion and adds it at the
 * end. PrepareVariables then hands the form model to every question, and DoSaysAndGets draws
 * captions and input fields in list order. Layout keeps two row counters, one for captions and one
 * for answers, and one shared answer column taken from the longest caption.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvriRio
{
    /// <summary>
    /// Typed wrapper over CollectionBase; the indexer casts on read, and items enter through Add,
    /// AddRange and Insert, which take only ReportQuestion.
    /// </summary>
    public class ReportQuestionCollection : System.Collections.CollectionBase
    {
        public void Add(ReportQuestion item)
        {
            this.List.Add(item);
        }

        /// <summary>
        /// Appends the other collection's items in their order after the existing ones.
        /// </summary>
        public void AddRange(ReportQuestionCollection items)
        {
            foreach (ReportQuestion item in items)
                this.List.Add(item);
        }

        public void Insert(int index, ReportQuestion item)
        {
            this.List.Insert(index, item);
        }

        public ReportQuestion this[int index]
        {
            get { return (ReportQuestion)this.List[index]; }
        }

        public void AskString(string caption, string varName, int width, string defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.String;
            rq.Caption = caption;
            rq.VarName = varName;
            rq.GetWidth = width;
            rq.DefaultValue = defaultValue;

            this.Add(rq);
        }

        public void AskLookup(string caption, string varName, int width, Table table, string fieldName, string filterString)
        {
            // Delegates with an empty DescriptionFieldName.
            this.AskLookup(caption, varName, width, table, fieldName, filterString, string.Empty);
        }

        public void AskLookup(string caption, string varName, int width, Table table, string fieldName, string filterString, string descriptionFieldName)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Lookup;
            rq.Caption = caption;
            rq.VarName = varName;
            rq.GetWidth = width;
            rq.LookupTable = table;
            rq.LookupField = fieldName;
            rq.LookupFilter = filterString;
            // Lookups take no caller default; the answer starts as an empty string.
            rq.DefaultValue = string.Empty;
            rq.DescriptionFieldName = descriptionFieldName;

            this.Add(rq);
        }

		/// <summary>
		/// GetWidth is left unset here, and DefaultValue stays null when the caller omits it.
		/// </summary>
		public void AskSelect(string caption, string varName, QuarofenDropDownListOptions selectOptions, string defaultValue = null)
		{
			ReportQuestion rq = new ReportQuestion();
			rq.QuestionType = ReportQuestionType.Select;
			rq.Caption = caption;
			rq.VarName = varName;
			rq.SelectOptions = selectOptions;
			rq.DefaultValue = defaultValue;

			this.Add(rq);
		}

        public void AskChar(string caption, string varName, string allowedChars, char defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Char;
            rq.Caption = caption;
            rq.VarName = varName;
            // Single-character input, so the width is fixed at 1 whatever the allowed characters
            // are.
            rq.GetWidth = 1;
            rq.AllowedChars = allowedChars;
            rq.DefaultValue = defaultValue;

            this.Add(rq);
        }

        /// <summary>
        /// Built as a Char question rather than a type of its own: the caption gets a suffix, input
        /// is limited to the characters below, and the default is the string "N" for true or "O"
        /// for false.
        /// </summary>
        public void AskBool(string caption, string varName, bool defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Char;
            rq.Caption = caption + " (Ν/Ο)";
            rq.VarName = varName;
            rq.GetWidth = 1;
            // Accepts the Latin and Greek look-alike letters N and O in both cases, plus a space.
            rq.AllowedChars = "NnΝνOoΟο ";
            rq.DefaultValue = (defaultValue ? "N" : "O");

            this.Add(rq);
        }

        public void AskDate(string caption, string varName, DateTime defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Date;
            rq.Caption = caption;
            rq.VarName = varName;
            // Unlike AskInt and AskDecimal, the caller cannot choose the width of a date.
            rq.GetWidth = 10;
            rq.DefaultValue = defaultValue;

            this.Add(rq);
        }

        public void AskInt(string caption, string varName, int width, int defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Integer;
            rq.Caption = caption;
            rq.VarName = varName;
            rq.GetWidth = width;
            rq.DefaultValue = defaultValue;

            this.Add(rq);
        }

        public void AskDecimal(string caption, string varName, int width, decimal defaultValue)
        {
            ReportQuestion rq = new ReportQuestion();
            rq.QuestionType = ReportQuestionType.Decimal;
            rq.Caption = caption;
            rq.VarName = varName;
            rq.GetWidth = width;
            rq.DefaultValue = defaultValue;

            this.Add(rq);
        }

		/// <summary>
		/// Layout-only entry holding just a caption; it is left out of the caption width and gets
		/// no input field.
		/// </summary>
		public void Subtitle(string caption)
		{
			ReportQuestion rq = new ReportQuestion();
			rq.QuestionType = ReportQuestionType.Subtitle;
			rq.Caption = caption;

			this.Add(rq);
		}

		/// <summary>
		/// Layout-only entry with no caption; it only advances both rows.
		/// </summary>
		public void Gap()
		{
			ReportQuestion rq = new ReportQuestion();
			rq.QuestionType = ReportQuestionType.Gap;

			this.Add(rq);
		}

        /// <summary>
        /// Passes the same model to every question in list order; what each question does with it
        /// is up to ReportQuestion.
        /// </summary>
        public void PrepareVariables(IModel formModel)
        {
            foreach (ReportQuestion rq in this)
                rq.PrepareVariables(formModel);
        }

        /// <summary>
        /// Lays out every question from startingRow down. q and a go by ref so that DoSay, DoGet
        /// and DoSelect can move them. Subtitles and gaps advance the answer row here, because no
        /// input call runs for them.
        /// </summary>
        public void DoSaysAndGets(QuarofenForm ownerForm, int startingRow)
        {
            // one row variable for questions, one for answers
            int q = startingRow; // question line on screen
            int a = startingRow; // answer line on screen
            // Widest caption among questions that get an input. For example, captions "From" and
            // "Customer" give 8, so answers start at offset 10.
            int captionLength = 0;
            foreach (ReportQuestion rq in this)
            {
                if (rq.QuestionType != ReportQuestionType.Subtitle && rq.QuestionType != ReportQuestionType.Gap)
                    captionLength = Math.Max(captionLength, rq.Caption.Length);
            }
            foreach (ReportQuestion rq in this)
            {
                if (rq.QuestionType == ReportQuestionType.Subtitle)
                {
                    rq.DoSay(ownerForm, ref q);
                    // No DoGet runs for a subtitle, so the answer row is advanced here to keep
                    // pace with the question row.
                    a++;
                }
                else if (rq.QuestionType == ReportQuestionType.Gap)
                {
                    // A gap draws nothing and moves both rows down by one.
                    q++;
                    a++;
                }
                else if (rq.QuestionType == ReportQuestionType.Select)
                {
                    rq.DoSay(ownerForm, ref q);
                    // Select questions get a drop-down from DoSelect at the shared answer column
                    // instead of a DoGet field.
                    rq.DoSelect(ownerForm, ref a, captionLength + 2);
                }
                else
                {
                    rq.DoSay(ownerForm, ref q);
                    rq.DoGet(ownerForm, ref a, captionLength + 2);
                }
            }
        }
    }
}
