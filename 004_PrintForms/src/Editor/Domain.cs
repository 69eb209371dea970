/*
 * Holds two editor models: Domain, a titled set of variable groups with a file prefix and a labels
 * flag, and LabelWizard, which keeps a label sheet's page size, margins, label counts and gaps and
 * derives one label's width and height from them. Each LabelWizard setter stores its value and
 * then passes the property's own name to the inherited onPropertyChanged. The nested Form puts a
 * caption and an input field for each of these settings on matching rows. LabelWidth and
 * LabelHeight have no fields; they are recomputed from the current settings on every read.
 */
using System.Collections.Generic;

namespace PrintForms.Editor
{
    /// <summary>
    /// Represents the variables of a document
    /// </summary>
    public class Domain
    {
        /// <summary>
        /// Created with the object and never replaced, so Groups hands out this same instance for
        /// the object's whole life and callers add or remove groups through it.
        /// </summary>
        private List<VariableGroup> groups = new List<VariableGroup>();
        /// <summary>
        /// The File Prefix for this domain
        /// </summary>
        public string Prefix;

        /// <summary>
        /// A descriptive title for this domain
        /// </summary>
        public string Title;

        /// <summary>
        /// true if this domain represents labels or envelopes
        /// </summary>
        public bool Labels;

        /// <summary>
        /// Constructor
        /// </summary>
        public Domain()
        {
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="prefix">The filename prefix for this domain</param>
        /// <param name="title">A descriptive title for this domain</param>
        /// <param name="labels">true if this domain represents labels or envelopes</param>
        public Domain(string prefix, string title, bool labels)
        {
            // Values are stored as given; the parameterless constructor leaves Prefix and Title
            // null and Labels false.
            Prefix = prefix;
            Title = title;
            Labels = labels;
        }

        /// <summary>
        /// A list of variable groups in this domain
        /// </summary>
        public List<VariableGroup> Groups
        {
            get { return groups; }
        }
    }
    /// <summary>
    /// The width and height formulas subtract margins and gaps from the page size directly, so all
    /// measurements must be in one unit; the defaults describe a 210 by 297 page with margins of
    /// 10, 2 labels across, 10 down and gaps of 2.5.
    /// </summary>
    internal class LabelWizard : EvriRio.DataBinding.BindableBase
    {
        public class Form : EvriRio.QuarofenForm
        {
            public Form()
            {
                postInit();
            }

            private void postInit()
            {
                // Rows 1 to 13 pair each Say caption at column 1 with a Get field at column 25 on
                // the same row; the empty rows 3, 8 and 11 separate page size, margins, label
                // counts and gaps.
                SetSize(15, 30);
                Text = "Ετικετομάγος";
                Say(1, 1, "Πλάτος σελίδας");
                Say(2, 1, "Υψος σελίδας");

                Say(4, 1, "Αριστερό περιθώριο");
                Say(5, 1, "Δεξιό περιθώριο");
                Say(6, 1, "Πάνω περιθώριο");
                Say(7, 1, "Κάτω περιθώριο");

                Say(9, 1, "Πλήθος στηλών ετικεττών");
                Say(10, 1, "Πλήθος γραμμών ετικέττών");

                Say(12, 1, "Οριζόντιο διάκενο");
                Say(13, 1, "Κατακόρυφο διάκενο");

                var x = 25;
                // The name string in each Get call matches a LabelWizard property; PageWidth and
                // PageHeight are the only ones without the trailing -1.
                Get(1, x, 5, "PageWidth");
                Get(2, x, 5, "PageHeight");

                Get(4, x, 5, "LeftMargin", -1);
                Get(5, x, 5, "RightMargin", -1);
                Get(6, x, 5, "TopMargin", -1);
                Get(7, x, 5, "BottomMargin", -1);

                Get(9, x, 5, "LabelsOnRow", -1);
                Get(10, x, 5, "LabelsOnColumn", -1);

                Get(12, x, 5, "HorizontalGap", -1);
                Get(13, x, 5, "VerticalGap", -1);

                ShowMenu(new[] { "OK", "Ακυρο" });
            }
        }

        private int pageWidth = 210;
        private int pageHeight = 297;
        private float leftMargin = 10;
        private float rightMargin = 10;
        private float topMargin = 10;
        private float bottomMargin = 10;
        private float labelsOnRow = 2;
        private float labelsOnColumn = 10;
        private float horizontalGap = 2.5f;
        private float verticalGap = 2.5f;

        public int PageWidth
        {
            get
            {
                return pageWidth;
            }
            set
            {
                // Setters do not compare against the old value, so assigning an equal value still
                // calls onPropertyChanged.
                pageWidth = value;
                onPropertyChanged("PageWidth");
            }
        }
        public int PageHeight
        {
            get
            {
                return pageHeight;
            }
            set
            {
                pageHeight = value;
                onPropertyChanged("PageHeight");
            }
        }

        public float LeftMargin
        {
            get
            {
                return leftMargin;
            }
            set
            {
                leftMargin = value;
                onPropertyChanged("LeftMargin");
            }
        }
        public float RightMargin
        {
            get
            {
                return rightMargin;
            }
            set
            {
                rightMargin = value;
                onPropertyChanged("RightMargin");
            }
        }
        public float TopMargin
        {
            get
            {
                return topMargin;
            }
            set
            {
                topMargin = value;
                onPropertyChanged("TopMargin");
            }
        }
        public float BottomMargin
        {
            get
            {
                return bottomMargin;
            }
            set
            {
                bottomMargin = value;
                onPropertyChanged("BottomMargin");
            }
        }
        public float LabelsOnRow
        {
            get
            {
                return labelsOnRow;
            }
            set
            {
                labelsOnRow = value;
                onPropertyChanged("LabelsOnRow");
            }
        }
        public float LabelsOnColumn
        {
            get
            {
                return labelsOnColumn;
            }
            set
            {
                labelsOnColumn = value;
                onPropertyChanged("LabelsOnColumn");
            }
        }
        public float HorizontalGap
        {
            get
            {
                return horizontalGap;
            }
            set
            {
                horizontalGap = value;
                onPropertyChanged("HorizontalGap");
            }
        }
        public float VerticalGap
        {
            get
            {
                return verticalGap;
            }
            set
            {
                verticalGap = value;
                onPropertyChanged("VerticalGap");
            }
        }
        public float LabelWidth
        {
            get
            {
                // Usable width is the page minus both margins, less one horizontal gap between
                // each pair of neighbouring labels, split equally across a row: with the defaults
                // (210 - 10 - 10 - 2.5 * 1) / 2 = 93.75. A LabelsOnRow of zero divides by zero in
                // float arithmetic, which gives infinity rather than an exception.
                var pw = (float)(PageWidth - LeftMargin - RightMargin);
                var hz = (float)(HorizontalGap * (LabelsOnRow - 1));
                return (pw - hz) / LabelsOnRow;
            }
        }
        public float LabelHeight
        {
            get
            {
                // Same rule vertically with LabelsOnColumn: (297 - 10 - 10 - 2.5 * 9) / 10 = 25.45
                // with the defaults; a negative result is returned as is when margins and gaps
                // exceed the page.
                var ph = (float)(PageHeight - TopMargin - BottomMargin);
                var vz = (float)(VerticalGap * (LabelsOnColumn - 1));
                return (ph - vz) / LabelsOnColumn;
            }
        }
    }
}
