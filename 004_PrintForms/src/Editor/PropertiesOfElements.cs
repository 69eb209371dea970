/*
 * Property panel for the text elements among a LaserChildForm's selected printables: alignment,
 * decimal places, hide-if-zero, wrap, auto height, barcode options and last-page-only. Bind
 * subscribes to the form's SelectedPrintables so that list changes call refreshData. refreshData
 * copies the last selected item's values into the controls while the refreshing flag is set. Each
 * user edit snapshots all selected printables as FastText, applies the new value to every selected
 * Element, and raises EditorCommitChangesRequest with the list and the snapshot. Text editing goes
 * through the EditElementText event, and the embedded PropertiesOfPrintables forwards its own
 * commit requests unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;
using System.Drawing;

namespace PrintForms.Editor
{
    public partial class PropertiesOfElements : UserControl
    {
        protected LaserChildForm boundForm = null;
        private BindingList<Printable> boundPrintables = null;

        /// <summary>
        /// True only inside refreshData; every change handler checks it, so programmatic updates
        /// never produce an edit or a commit request.
        /// </summary>
        private bool refreshing = false;
        /// <summary>
        /// Replaced by takeSnapshot at the start of each edit; holds FastText copies in the same
        /// order as boundPrintables.
        /// </summary>
        private List<FastText> snapshotBeforeChanges;

        /// <summary>
        /// The host gets the current text by ref, may change it, and returns false to cancel the
        /// edit.
        /// </summary>
        public event ElementEditTextEventHandler EditElementText;

        public PropertiesOfElements()
        {
            InitializeComponent();

            postInit();

            this.printablePropertiesControl1.EditorCommitChangesRequest += new EditorCommitChangesEventHandler(printablePropertiesControl1_EditorCommitChangesRequest);
            // The text button of the embedded control starts text editing in this panel.
            this.printablePropertiesControl1.TextButtonClicked += new EventHandler(printablePropertiesControl1_TextButtonClicked);
        }

        void printablePropertiesControl1_TextButtonClicked(object sender, EventArgs e)
        {
            editText();
        }

        void printablePropertiesControl1_EditorCommitChangesRequest(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
        {
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(printables, fastTextBeforeChanges);
        }

        private void postInit()
        {
            // ContentAlignment names such as MiddleLeft fill the list, matching the ToString used
            // by refreshData.
            this.cmbAlignment.Items.AddRange(Enum.GetNames(typeof(ContentAlignment)));
        }

        public void Bind(LaserChildForm childForm)
        {
            // Rebinding without Unbind would leave the handler attached to the previous form's
            // list.
            if (boundForm != null) Unbind();

            boundForm = childForm;
            boundPrintables = boundForm.SelectedPrintables;
            boundPrintables.ListChanged += new ListChangedEventHandler(boundPrintables_ListChanged);

            this.printablePropertiesControl1.Bind(boundForm.SelectedPrintables);
            refreshData();
        }

        public void Unbind()
        {
            if (boundForm != null)
            {
                boundPrintables.ListChanged -= new ListChangedEventHandler(boundPrintables_ListChanged);
                boundPrintables = null;
                boundForm = null;

                this.printablePropertiesControl1.Unbind();
                // With nothing bound, TopBound is null, so this resets every control to its empty
                // state.
                refreshData();
            }
        }

        public LaserChildForm BoundForm
        {
            get { return boundForm; }
        }

        public BindingList<Printable> BoundPrintables
        {
            get { return boundPrintables; }
        }

        /// <summary>
        /// Taken from the last selected item. It is null for an empty selection or when that item
        /// is not an Element, which disables all the edits below.
        /// </summary>
        public Element TopBound
        {
            get
            {
                if (boundPrintables == null || boundPrintables.Count == 0) return null;

                return boundPrintables[boundPrintables.Count - 1] as Element;
            }
        }

        private void boundPrintables_ListChanged(object sender, ListChangedEventArgs e)
        {
            refreshData();
        }

        private void refreshData()
        {
            refreshing = true;

            if (TopBound == null)
            {
                cmbAlignment.SelectedIndex = -1;
                // Setting Value raises ValueChanged, but the refreshing flag stops the Validated
                // handler from writing it back.
                numDecimals.Value = 0;
                chkSkipIfZero.Checked = false;
                chkTextWrap.Checked = false;
                chkAutoHeight.Checked = false;
                chkBarCode.Checked = false;
                chkBarCodeCode.Checked = false;
                chkBarCodeDeadZone.Checked = false;
                chkLastPageOnly.Checked = false;
            }
            else
            {
                cmbAlignment.SelectedItem = TopBound.Alignment.ToString();
                // Decimals must lie within the spinner's range of 0 to 15, since NumericUpDown
                // rejects values outside Minimum and Maximum.
                numDecimals.Value = TopBound.Decimals;
                chkSkipIfZero.Checked = TopBound.SpaceIfZero;
                chkTextWrap.Checked = TopBound.WordWrap;
                chkAutoHeight.Checked = TopBound.AutoHeight;
                chkBarCode.Checked = TopBound.AsBarCode;
                chkBarCodeCode.Checked = TopBound.BarCodeFooter;
                chkBarCodeDeadZone.Checked = TopBound.BarCodeDeadZone;
                chkLastPageOnly.Checked = TopBound.LastPageOnly;
            }

            refreshing = false;
        }

        private void cmbAlignment_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            // MiddleLeft is the fallback when nothing is selected in the list.
            ContentAlignment alignment = ContentAlignment.MiddleLeft;
            // Example: the item "TopRight" parses to ContentAlignment.TopRight and is set on each
            // selected Element.
            if (cmbAlignment.SelectedItem != null) alignment = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), cmbAlignment.SelectedItem.ToString());

            foreach (Printable printable in this.boundPrintables)
            {
                // Other printable kinds in the selection are skipped.
                if (printable is Element) ((Element)printable).Alignment = alignment;
            }

            requestCommitChanges();
        }

        private void chkLastPageOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                if (printable is Element) ((Element)printable).LastPageOnly = this.chkLastPageOnly.Checked;
            }

            requestCommitChanges();
        }

        private void chkSkipIfZero_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // This check box writes SpaceIfZero, and refreshData reads the same property back.
                if (printable is Element) ((Element)printable).SpaceIfZero = this.chkSkipIfZero.Checked;
            }

            requestCommitChanges();
        }

        private void chkTextWrap_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                if (printable is Element) ((Element)printable).WordWrap = this.chkTextWrap.Checked;
            }

            requestCommitChanges();
        }

        private void chkAutoHeight_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                if (printable is Element) ((Element)printable).AutoHeight = this.chkAutoHeight.Checked;
            }

            requestCommitChanges();
        }

        private void chkBarCode_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // Only AsBarCode is set here; the dead-zone and footer boxes keep their values and
                // are written by their own handlers.
                if (printable is Element) ((Element)printable).AsBarCode = this.chkBarCode.Checked;
            }

            requestCommitChanges();
        }

        private void chkBarCodeDeadZone_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                if (printable is Element) ((Element)printable).BarCodeDeadZone = this.chkBarCodeDeadZone.Checked;
            }

            requestCommitChanges();
        }

        private void chkBarCodeCode_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // The show-code box is stored in BarCodeFooter.
                if (printable is Element) ((Element)printable).BarCodeFooter = this.chkBarCodeCode.Checked;
            }

            requestCommitChanges();
        }

        private void numDecimals_ValueChanged(object sender, EventArgs e)
        {
            // The value is not applied here. Validate raises validation on the active control, and
            // when that is numDecimals its Validated handler makes the change; focus leaving the
            // spinner also raises Validated.
            this.Validate();
        }

        private void numDecimals_Validated(object sender, EventArgs e)
        {
            if (refreshing || TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // The decimal Value is cast to int, e.g. 2.0m becomes 2.
                if (printable is Element) ((Element)printable).Decimals = (int)numDecimals.Value;
            }

            requestCommitChanges();
        }

        private void editText()
        {
            if (this.TopBound == null || this.EditElementText == null) return;

            string newText = this.TopBound.Text;
            // When the host returns false, no snapshot is taken and nothing changes.
            if (!this.EditElementText(ref newText)) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // The new text goes to every selected printable, whether or not it is an Element.
                printable.Text = newText;
            }

            requestCommitChanges();
        }

        private void takeSnapshot()
        {
            // Called before each change, so the commit carries the state from before the edit.
            snapshotBeforeChanges = new List<FastText>();
            foreach (Printable printable in boundPrintables)
            {
                FastText a = new FastText();
                printable.ToFastText(a);
                snapshotBeforeChanges.Add(a);
            }
        }

        public event EditorCommitChangesEventHandler EditorCommitChangesRequest;
        private void requestCommitChanges()
        {
            // Sends the live bound list, which already holds the new values, together with the
            // earlier snapshot.
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(this.boundPrintables, this.snapshotBeforeChanges);
        }
    }
}
