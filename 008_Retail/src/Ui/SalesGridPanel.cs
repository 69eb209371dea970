/*
 * Wraps a read-only grid that lists sale lines, defines the columns it shows, and lets callers
 * hide groups of them. The designer creates the grid, and the constructor then builds eleven
 * column objects, ties each to a line attribute by name, and adds them to the grid. Two boolean
 * properties switch the two discount columns and the three dimension columns together. OnLayout
 * stretches the grid over the whole control every time layout runs.
 */
using System.Windows.Forms;
using System.Drawing;
using EvriRio;
using Retail.UiLib;

namespace Retail.Ui
{
    public partial class SalesGridPanel : UserControl
    {
        /// <summary>
        /// Each column is kept in a field so the visibility properties can reach specific columns
        /// after they have been handed to the grid.
        /// </summary>
        QuarofenGridColumn colItem = new QuarofenGridColumn();
        QuarofenGridColumn colDescrip = new QuarofenGridColumn();
        QuarofenGridColumn colDimColor = new QuarofenGridColumn();
        QuarofenGridColumn colDimSize = new QuarofenGridColumn();
        QuarofenGridColumn colDim3d = new QuarofenGridColumn();
        QuarofenGridColumn colTaxCode = new QuarofenGridColumn();
        QuarofenGridColumn colQty = new QuarofenGridColumn();
        QuarofenGridColumn colMixedUnitPrice = new QuarofenGridColumn();
        QuarofenGridColumn colDiscPercent = new QuarofenGridColumn();
        QuarofenGridColumn colDiscAmount = new QuarofenGridColumn();
        QuarofenGridColumn colMixedExtPrice = new QuarofenGridColumn();

        public SalesGridPanel()
        {
            // InitializeComponent must run first, because initColumns adds columns to grid, which
            // it creates.
            InitializeComponent();
            this.initColumns();
        }

        protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
        {
            // Uses the control's full width and height from the origin, so the grid fills the
            // panel at any size.
            this.grid.Bounds = new Rectangle(0, 0, this.Width, this.Height);
        }

        void initColumns()
        {
            // AttributeName names the line attribute the column reads, and Caption is its header
            // text; DecimalDigits is set to -1 on every column here.
            this.colItem.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colItem.AttributeName = "ITEM";
            this.colItem.Caption = "Κωδικός";
            this.colItem.DecimalDigits = -1;
            this.colItem.Name = "itemCode";
            this.colItem.Visible = true;
            // Widths are relative figures in the grid's units: the columns visible by default
            // total 95, and the description at 30 is the widest.
            this.colItem.Width = 10;

            this.colDescrip.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colDescrip.AttributeName = "DESCRIP";
            this.colDescrip.Caption = "Περιγραφή";
            this.colDescrip.DecimalDigits = -1;
            this.colDescrip.Name = "description";
            this.colDescrip.Visible = true;
            this.colDescrip.Width = 30;

            this.colDimColor.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colDimColor.AttributeName = "DIM_COLOR";
            this.colDimColor.Caption = "Χρώμα";
            this.colDimColor.DecimalDigits = -1;
            this.colDimColor.Name = "colDimColor";
            this.colDimColor.Visible = true;
            this.colDimColor.Width = 10;

            this.colDimSize.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colDimSize.AttributeName = "DIM_SIZE";
            this.colDimSize.Caption = "Μέγεθος";
            this.colDimSize.DecimalDigits = -1;
            this.colDimSize.Name = "colDimSize";
            this.colDimSize.Visible = true;
            this.colDimSize.Width = 10;

            this.colDim3d.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colDim3d.AttributeName = "DIM_3D";
            this.colDim3d.Caption = "Δ. 3";
            this.colDim3d.DecimalDigits = -1;
            this.colDim3d.Name = "colDim3d";
            this.colDim3d.Visible = true;
            this.colDim3d.Width = 10;

            // The tax code column is defined but hidden, and neither property below turns it on.
            this.colTaxCode.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.colTaxCode.AttributeName = "TAXCODE";
            this.colTaxCode.Caption = "ΦΠΑ";
            this.colTaxCode.DecimalDigits = -1;
            this.colTaxCode.Name = "vatCategory";
            this.colTaxCode.Visible = false;
            this.colTaxCode.Width = 3;

            // The columns from quantity onward hold amounts and are right aligned; the text
            // columns above are left aligned.
            this.colQty.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.colQty.AttributeName = "QTY";
            this.colQty.Caption = "Ποσ.";
            this.colQty.DecimalDigits = -1;
            this.colQty.Name = "qty";
            this.colQty.Visible = true;
            this.colQty.Width = 4;

            this.colMixedUnitPrice.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.colMixedUnitPrice.AttributeName = "MIXED_UNIT_PRICE";
            this.colMixedUnitPrice.Caption = "Τιμή";
            this.colMixedUnitPrice.DecimalDigits = -1;
            this.colMixedUnitPrice.Name = "unitPrice";
            this.colMixedUnitPrice.Visible = true;
            this.colMixedUnitPrice.Width = 5;

            this.colDiscPercent.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.colDiscPercent.AttributeName = "DISC";
            this.colDiscPercent.Caption = "Εκπ%";
            this.colDiscPercent.DecimalDigits = -1;
            this.colDiscPercent.Name = "discPerCent";
            this.colDiscPercent.Visible = true;
            this.colDiscPercent.Width = 5;

            this.colDiscAmount.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.colDiscAmount.AttributeName = "DISCAMT";
            this.colDiscAmount.Caption = "Εκπτ.";
            this.colDiscAmount.DecimalDigits = -1;
            this.colDiscAmount.Name = "discAmount";
            this.colDiscAmount.Visible = true;
            this.colDiscAmount.Width = 5;

            this.colMixedExtPrice.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
            this.colMixedExtPrice.AttributeName = "MIXED_EXT_PRICE";
            this.colMixedExtPrice.Caption = "Αξία";
            this.colMixedExtPrice.DecimalDigits = -1;
            this.colMixedExtPrice.Name = "lineValue";
            this.colMixedExtPrice.Visible = true;
            this.colMixedExtPrice.Width = 6;

            // The columns are added once, from the constructor, in the same order as the fields.
            this.grid.Columns.Add(this.colItem);
            this.grid.Columns.Add(this.colDescrip);
            this.grid.Columns.Add(this.colDimColor);
            this.grid.Columns.Add(this.colDimSize);
            this.grid.Columns.Add(this.colDim3d);
            this.grid.Columns.Add(this.colTaxCode);
            this.grid.Columns.Add(this.colQty);
            this.grid.Columns.Add(this.colMixedUnitPrice);
            this.grid.Columns.Add(this.colDiscPercent);
            this.grid.Columns.Add(this.colDiscAmount);
            this.grid.Columns.Add(this.colMixedExtPrice);
        }

        public bool ShowDiscountColumns
        {
            get
            {
                // Reads only colDiscPercent, so it also reflects colDiscAmount only while both are
                // changed through this setter.
                return this.colDiscPercent.Visible;
            }
            set
            {
                this.colDiscPercent.Visible = value;
                this.colDiscAmount.Visible = value;
            }
        }

        public bool ShowDimensionsColumns
        {
            get
            {
                // Reads only colDimColor; the size and third dimension columns match it only when
                // all three are set through this setter.
                return this.colDimColor.Visible;
            }
            set
            {
                this.colDimColor.Visible = value;
                this.colDimSize.Visible = value;
                this.colDim3d.Visible = value;
            }
        }
    }
}
