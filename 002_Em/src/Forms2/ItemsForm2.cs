/*
 * Defines a tabbed item form, a TabsForm subclass whose fields hold its tab pages, labels, text
 * boxes, drop-down lists, grids, buttons and row/column layouts. The constructor runs
 * InitializeComponent and then passes customFieldsLayout to
 * CustomFieldsStrategy.AddCustomFieldsToLayout with the Items domain. This order matters because
 * the layout field has to be assigned before it is handed over, and no code shown here assigns it.
 * Dispose releases the components container, but only on an explicit dispose, and then always
 * defers to the base form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Em.Strategies;
using EvriRio;
using EvriRio.Controls2;
using System.Data.OleDb;

namespace Em.Forms2 {
    public partial class ItemsForm2 : TabsForm {
        /// <summary>
        /// Container that Dispose releases. No code shown here assigns it, so it may stay null,
        /// which is why Dispose checks it before use.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The tab page fields are numbered 1, 2, 3, 4, 8 and 9 and are declared out of order.
        /// Nothing shown here depends on their declaration order or on any gap in the numbering.
        /// </summary>
        private TabPage tabPage1;
        private TabPage tabPage4;
        private TabPage tabPage3;
        /// <summary>
        /// The label, button and text box fields are never read or written by the shown methods.
        /// Any layout, text or data binding they receive has to come from the InitializeComponent
        /// call in the constructor.
        /// </summary>
        private QuarofenLabel quarofenLabel1;
        private QuarofenButton quarofenButton1;
        private QuarofenTextBox quarofenTextBox2;
        private QuarofenTextBox quarofenTextBox1;
        private QuarofenLabel quarofenLabel2;
        /// <summary>
        /// The rowColLayout fields are numbered 1, 2, 6, 7 and 8. Of all the layouts, only
        /// customFieldsLayout is used by name in the constructor.
        /// </summary>
        private RowColLayout rowColLayout1;
        private QuarofenLabel quarofenLabel9;
        private QuarofenLabel quarofenLabel8;
        private QuarofenLabel quarofenLabel7;
        private QuarofenLabel quarofenLabel10;
        private QuarofenLabel quarofenLabel3;
        private QuarofenLabel quarofenLabel11;
        private QuarofenLabel quarofenLabel6;
        private QuarofenLabel quarofenLabel5;
        private QuarofenTextBox quarofenTextBox14;
        private QuarofenTextBox quarofenTextBox15;
        private QuarofenTextBox quarofenTextBox13;
        private QuarofenTextBox quarofenTextBox12;
        private QuarofenTextBox quarofenTextBox11;
        private QuarofenTextBox quarofenTextBox4;
        private QuarofenTextBox quarofenTextBox3;
        /// <summary>
        /// One of the two drop-down lists on the form; quarofenDropDownList2 is the other. No shown
        /// code fills these lists or reads a selection from them.
        /// </summary>
        private QuarofenDropDownList quarofenDropDownList1;
        private QuarofenTextBox quarofenTextBox7;
        private QuarofenTextBox quarofenTextBox6;
        private QuarofenTextBox quarofenTextBox5;
        private QuarofenLabel quarofenLabel4;
        private QuarofenTextBox quarofenTextBox8;
        private TabPage tabPage8;
        private RowColLayout rowColLayout8;
        private TabPage tabPage9;
        private RowColLayout rowColLayout7;
        private RowColLayout rowColLayout6;
        private RowColLayout rowColLayout2;
        private QuarofenLabel quarofenLabel13;
        private QuarofenLabel quarofenLabel12;
        private QuarofenTextBox quarofenTextBox22;
        private QuarofenTextBox quarofenTextBox21;
        private QuarofenTextBox quarofenTextBox18;
        private QuarofenTextBox quarofenTextBox20;
        private QuarofenTextBox quarofenTextBox17;
        private QuarofenTextBox quarofenTextBox19;
        private QuarofenTextBox quarofenTextBox16;
        private QuarofenTextBox quarofenTextBox10;
        private QuarofenTextBox quarofenTextBox9;
        private QuarofenLabel quarofenLabel16;
        private QuarofenLabel quarofenLabel15;
        private QuarofenLabel quarofenLabel14;
        private QuarofenLabel quarofenLabel18;
        private QuarofenLabel quarofenLabel17;
        private QuarofenTextBox quarofenTextBox25;
        private QuarofenTextBox quarofenTextBox24;
        private QuarofenTextBox quarofenTextBox27;
        private QuarofenTextBox quarofenTextBox26;
        private QuarofenTextBox quarofenTextBox23;
        /// <summary>
        /// One of the two grids on the form; quarofenGrid2 is the other. No shown method supplies
        /// rows to either grid.
        /// </summary>
        private QuarofenGrid quarofenGrid1;
        private QuarofenLabel quarofenLabel19;
        private QuarofenGrid quarofenGrid2;
        private QuarofenLabel quarofenLabel20;
        private QuarofenLabel quarofenLabel22;
        private QuarofenLabel quarofenLabel23;
        private QuarofenTextBox quarofenTextBox29;
        private QuarofenTextBox quarofenTextBox30;
        private QuarofenLabel quarofenLabel29;
        private QuarofenTextBox quarofenTextBox36;
        private QuarofenTextBox quarofenTextBox31;
        private QuarofenLabel quarofenLabel28;
        private QuarofenLabel quarofenLabel25;
        private QuarofenLabel quarofenLabel26;
        private QuarofenLabel quarofenLabel27;
        private QuarofenTextBox quarofenTextBox35;
        private QuarofenTextBox quarofenTextBox32;
        private QuarofenTextBox quarofenTextBox33;
        private QuarofenTextBox quarofenTextBox34;
        private QuarofenLabel quarofenLabel30;
        private QuarofenLabel quarofenLabel31;
        private QuarofenLabel quarofenLabel32;
        private QuarofenTextBox quarofenTextBox37;
        private QuarofenTextBox quarofenTextBox38;
        private QuarofenTextBox quarofenTextBox39;
        private QuarofenTextBox quarofenTextBox40;
        private QuarofenTextBox quarofenTextBox41;
        private QuarofenTextBox quarofenTextBox42;
        private QuarofenLabel quarofenLabel33;
        private QuarofenTextBox quarofenTextBox43;
        private QuarofenLabel quarofenLabel34;
        private QuarofenLabel quarofenLabel35;
        private QuarofenTextBox quarofenTextBox46;
        private QuarofenTextBox quarofenTextBox45;
        private QuarofenTextBox quarofenTextBox44;
        private QuarofenLabel quarofenLabel38;
        private QuarofenLabel quarofenLabel37;
        private QuarofenLabel quarofenLabel36;
        private QuarofenTextBox quarofenTextBox47;
        private QuarofenLabel quarofenLabel40;
        private QuarofenTextBox quarofenTextBox50;
        private QuarofenTextBox quarofenTextBox49;
        private QuarofenTextBox quarofenTextBox48;
        private QuarofenLabel quarofenLabel43;
        private QuarofenLabel quarofenLabel42;
        private QuarofenTextBox quarofenTextBox52;
        private QuarofenTextBox quarofenTextBox51;
        private QuarofenLabel quarofenLabel41;
        private QuarofenLabel quarofenLabel44;
        private QuarofenLabel quarofenLabel45;
        private QuarofenTextBox quarofenTextBox53;
        private QuarofenTextBox quarofenTextBox54;
        private QuarofenLabel quarofenLabel47;
        private QuarofenLabel quarofenLabel46;
        private QuarofenTextBox quarofenTextBox55;
        private QuarofenTextBox quarofenTextBox59;
        private QuarofenTextBox quarofenTextBox57;
        private QuarofenTextBox quarofenTextBox58;
        private QuarofenTextBox quarofenTextBox56;
        private QuarofenLabel quarofenLabel48;
        private QuarofenTextBox quarofenTextBox61;
        private QuarofenTextBox quarofenTextBox60;
        private QuarofenLabel quarofenLabel49;
        private QuarofenTextBox quarofenTextBox62;
        private QuarofenLabel quarofenLabel50;
        private QuarofenLabel quarofenLabel51;
        private QuarofenTextBox quarofenTextBox64;
        private QuarofenTextBox quarofenTextBox63;
        private QuarofenTextBox quarofenTextBox65;
        private QuarofenLabel quarofenLabel53;
        private QuarofenLabel quarofenLabel52;
        private QuarofenTextBox quarofenTextBox67;
        private QuarofenTextBox quarofenTextBox66;
        /// <summary>
        /// Second button on the form. The shown code attaches no handler to it or to
        /// quarofenButton1.
        /// </summary>
        private QuarofenButton quarofenButton2;
        private QuarofenLabel quarofenLabel56;
        private QuarofenLabel quarofenLabel55;
        private QuarofenLabel quarofenLabel57;
        private QuarofenLabel quarofenLabel54;
        private QuarofenTextBox quarofenTextBox70;
        private QuarofenTextBox quarofenTextBox69;
        private QuarofenTextBox quarofenTextBox71;
        private QuarofenTextBox quarofenTextBox68;
        private QuarofenLabel quarofenLabel62;
        private QuarofenLabel quarofenLabel61;
        private QuarofenLabel quarofenLabel60;
        private QuarofenLabel quarofenLabel59;
        private QuarofenLabel quarofenLabel58;
        private QuarofenLabel quarofenLabel63;
        private QuarofenTextBox quarofenTextBox72;
        private QuarofenLabel quarofenLabel24;
        private QuarofenLabel quarofenLabel64;
        private QuarofenTextBox quarofenTextBox73;
        private QuarofenDropDownList quarofenDropDownList2;
        private QuarofenLabel quarofenLabel66;
        private QuarofenLabel quarofenLabel65;
        private QuarofenTextBox quarofenTextBox74;
        private QuarofenLabel quarofenLabel68;
        private QuarofenLabel quarofenLabel67;
        private QuarofenLabel quarofenLabel21;
        private QuarofenTextBox quarofenTextBox28;
        private QuarofenTextBox quarofenTextBox77;
        private QuarofenTextBox quarofenTextBox76;
        private QuarofenLabel quarofenLabel71;
        private QuarofenLabel quarofenLabel70;
        private QuarofenTextBox quarofenTextBox75;
        private QuarofenLabel quarofenLabel69;
        private TabPage tabPage2;
        private QuarofenLabel quarofenLabel39;
        private QuarofenLabel quarofenLabel72;
        private QuarofenTextBox quarofenTextBox81;
        private QuarofenTextBox quarofenTextBox80;
        private QuarofenTextBox quarofenTextBox79;
        private QuarofenTextBox quarofenTextBox78;
        /// <summary>
        /// Target layout for the custom fields. It is read when the constructor calls
        /// AddCustomFieldsToLayout, so it has to be non-null by then for the strategy to receive a
        /// real layout.
        /// </summary>
        private RowColLayout customFieldsLayout;

        /// <summary>
        /// Builds the form's controls first, then adds the item custom fields into the layout those
        /// controls provide.
        /// </summary>
        public ItemsForm2() {
            // Must run before the custom field call. Otherwise customFieldsLayout would still be
            // at its default and the strategy would receive no layout.
            InitializeComponent();

            // Asks the strategy to place the Items domain's custom fields into customFieldsLayout.
            // The first argument is null and the flag is false, and the eight integers go through
            // unchanged. What each one controls is decided inside CustomFieldsStrategy, so check
            // that method before changing any of them.
            CustomFieldsStrategy.AddCustomFieldsToLayout(null, CustomFieldDomain.Items, customFieldsLayout,
                                    false, 0, 0, 10, 40, 50, 4, 2, 2);
        }

        /// <summary>
        /// Standard WinForms dispose override. Managed resources are released only when disposing
        /// is true, meaning an explicit Dispose call rather than finalization.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Both conditions are required. When disposing is false, managed objects must not be
            // touched. When components is null, there is nothing to release and calling Dispose on
            // it would throw.
            if (disposing && components != null) {
                components.Dispose();
            }
            // Runs on every path, whether or not components was released, so the base form always
            // disposes its own handles and child controls.
            base.Dispose(disposing);
        }
    }
}
