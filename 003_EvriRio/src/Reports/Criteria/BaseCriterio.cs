/*
 * Defines one criterion: its caption, the model variable name it works with, the screen space it
 * needs and the controls it creates. It also sets defaults, saves and restores values, and turns
 * its value into an SQL condition. Each public method forwards to a protected virtual on* hook
 * whose base version does nothing or returns an empty result, so a criterion overrides only what
 * it uses. ControlsMetrics describes what one criterion needs. ControlsLayout merges the metrics
 * of all criteria into shared column positions, so captions and controls line up across rows.
 */
using System;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    /// <summary>
    /// Every derived class is supposed to be immutable...
    /// </summary>
    public class BaseCriterio
    {
        string caption = string.Empty;
        string variableName = string.Empty;

        // *** INITIALISATION *** //

        #region Initialisation

        public BaseCriterio() : this(string.Empty, string.Empty)
        {
        }

        public BaseCriterio(string caption, string variableName)
        {
            this.caption = caption;
            this.variableName = variableName;
        }

        #endregion

        // *** PROPERTIES *** //

        #region Properties

        /// <summary>
        /// Pure description of the criterion used to define it (like "BELONGING TO" shall generate "BELONGING TO WEEK"
        /// or "BELONGING TO CLASS").
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// Used as the key, or as the prefix of the keys, under which the criterion's values are
        /// stored in the model and in saved presets.
        /// </summary>
        public string VariableName
        {
            get { return variableName; }
            set { variableName = value; }
        }

        #endregion

        // *** UI CONTROLS *** //

        public ControlsMetrics GetControlsMetrics()
        {
            return onGetControlsMetrics();
        }

        protected virtual ControlsMetrics onGetControlsMetrics()
        {
            // A base criterion takes no columns and no rows, so it adds nothing to the layout.
            return new ControlsMetrics(0, 0, 0);
        }

        public void GenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
            onGenerateControls(form, row, layout);
        }

        protected virtual void onGenerateControls(QuarofenForm form, int row, ControlsLayout layout)
        {
        }

        /// <summary>
        /// Has two shapes. The three-argument constructor describes a caption plus one free-width
        /// control area, and the five-argument one a caption plus three aligned columns. Rows is
        /// the number of form rows the criterion occupies.
        /// </summary>
        public class ControlsMetrics
        {
            public int CaptionWidth, ControlsWidth;
            public bool AlignedToColumns;
            public int Col1Width, Col2Width, Col3Width;
            public int Rows;

            public ControlsMetrics()
            {
                CaptionWidth = 0;
                ControlsWidth = 0;
                AlignedToColumns = false;
                Col1Width = 0;
                Col2Width = 0;
                Col3Width = 0;
                Rows = 0;
            }

            public ControlsMetrics(int captionWidth, int controlsWidth, int rows)
            {
                CaptionWidth = captionWidth;
                ControlsWidth = controlsWidth;
                AlignedToColumns = false;
                Col1Width = 0;
                Col2Width = 0;
                Col3Width = 0;
                Rows = rows;
            }

            public ControlsMetrics(int captionWidth, int col1Width, int col2Width, int col3Width, int rows)
            {
                CaptionWidth = captionWidth;
                ControlsWidth = 0;
                AlignedToColumns = true;
                Col1Width = col1Width;
                Col2Width = col2Width;
                Col3Width = col3Width;
                Rows = rows;
            }

            public override string ToString()
            {
                string text = "Caption: " + CaptionWidth.ToString();
                if (AlignedToColumns)
                    text += ", Col1: " + Col1Width.ToString() + ", Col2: " + Col2Width.ToString() + ", Col3: " + Col3Width.ToString();
                else
                    text += ", Controls: " + ControlsWidth.ToString();
                text += ", Rows: " + Rows.ToString();
                return text;
            }
        }

        /// <summary>
        /// One instance is shared by all criteria of a form. Positions are 1-based form columns and
        /// are recomputed on every Fit from the widest widths seen so far.
        /// </summary>
        public class ControlsLayout
        {
            public int CaptionColumn, CaptionWidth;
            public int ControlsColumn, ControlsWidth;
            public int Col1Column, Col1Width, Col2Column, Col2Width, Col3Column, Col3Width;
            public int TotalColumns, TotalRows;

            /// <summary>
            /// Call this once per criterion for a given layout, because TotalRows accumulates: a
            /// second call with the same metrics counts its rows twice.
            /// </summary>
            public void Fit(ControlsMetrics metrics, int horizontalGap)
            {
                CaptionWidth = Math.Max(CaptionWidth, metrics.CaptionWidth);
                ControlsWidth = Math.Max(ControlsWidth, metrics.ControlsWidth);
                Col1Width = Math.Max(Col1Width, metrics.Col1Width);
                Col2Width = Math.Max(Col2Width, metrics.Col2Width);
                Col3Width = Math.Max(Col3Width, metrics.Col3Width);

                CaptionColumn = 1;
                // The free-width control area and the first aligned column both start right after
                // the caption plus the gap. With gap 2, caption 6, Col1 18 and Col2 32, the
                // controls and Col1 start at column 9, Col2 at 29 and Col3 at 63.
                ControlsColumn = CaptionColumn + CaptionWidth + horizontalGap;
                Col1Column = CaptionColumn + CaptionWidth + horizontalGap;
                Col2Column = Col1Column + Col1Width + horizontalGap;
                Col3Column = Col2Column + Col2Width + horizontalGap;
                // Total width is the caption, plus the gap, plus whichever is wider of the free
                // control area and the aligned columns. A gap is added before Col2 or Col3 only if
                // that column has width. With caption 6, Col1 18, Col2 32, Col3 32 and controls
                // 30, this gives 6 + 2 + max(30, 86) = 94, which is the last column used.
                TotalColumns = CaptionWidth +
                    horizontalGap +
                    Math.Max(ControlsWidth,
                        Col1Width +
                        (Col2Width == 0 ? 0 : horizontalGap) +
                        Col2Width +
                        (Col3Width == 0 ? 0 : horizontalGap) +
                        Col3Width);

                TotalRows += metrics.Rows;
            }
        }

        // *** VALUES *** //

        #region Values

        public void SetDefaultValues(IModel model)
        {
            onSetDefaultValues(model);
        }

        protected virtual void onSetDefaultValues(IModel model)
        {
        }

        public void SaveValues(IModel model, FastText ft)
        {
            onSaveValues(model, ft);
        }

        protected virtual void onSaveValues(IModel model, FastText ft)
        {
        }

        /// <summary>
        /// Takes its arguments in the opposite order to SaveValues: the FastText first, then the
        /// model to write into.
        /// </summary>
        public void RestoreValues(FastText ft, IModel model)
        {
            onRestoreValues(ft, model);
        }

        protected virtual void onRestoreValues(FastText ft, IModel model)
        {
        }

        #endregion

        // *** SQL *** //

        #region SQL

        public string GetSqlFilter(DatabaseDriver driver, IModel model, string fieldName)
        {
            return onGetSqlFilter(driver, model, fieldName);
        }

        /// <summary>
        /// An empty string means this criterion adds no condition. The field name comes from the
        /// caller, not from the criterion.
        /// </summary>
        protected virtual string onGetSqlFilter(DatabaseDriver driver, IModel model, string fieldName)
        {
            return string.Empty;
        }

        #endregion
    }
}
