/*
 * Property panel for the canvases among a LaserChildForm's selected printables. It shows the
 * replication type and last-page-only flag of the last selected item and writes user edits to
 * every selected canvas. Bind hooks the form's SelectedPrintables list so that any change in it
 * calls refreshData, and Unbind detaches it again. Each edit snapshots all selected printables as
 * FastText, changes them, then raises EditorCommitChangesRequest with the list and that snapshot.
 * Commit requests from the embedded PropertiesOfPrintables are passed straight through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor
{
    public partial class PropertiesOfCanvases : UserControl
    {
        protected LaserChildForm boundForm = null;
        private BindingList<Printable> boundPrintables = null;

        /// <summary>
        /// Set while refreshData writes into the controls, so the change handlers this triggers
        /// return without editing or committing.
        /// </summary>
        private bool refreshing = false;
        /// <summary>
        /// FastText copies of every selected printable, taken just before the latest edit and sent
        /// with the commit request.
        /// </summary>
        private List<FastText> snapshotBeforeChanges;

        /// <summary>
        /// The host gets the current text by ref, may change it, and returns false to cancel the
        /// edit.
        /// </summary>
        public event CanvasEditRelationEventHandler EditCanvasRelation;

        public PropertiesOfCanvases()
        {
            InitializeComponent();

            postInit();

            this.printablePropertiesControl1.EditorCommitChangesRequest += new EditorCommitChangesEventHandler(printablePropertiesControl1_EditorCommitChangesRequest);
            this.printablePropertiesControl1.TextButtonClicked += new EventHandler(printablePropertiesControl1_TextButtonClicked);
        }

        void printablePropertiesControl1_TextButtonClicked(object sender, EventArgs e)
        {
            editRelation();
        }

        void printablePropertiesControl1_EditorCommitChangesRequest(BindingList<Printable> printables, List<FastText> fastTextBeforeChanges)
        {
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(printables, fastTextBeforeChanges);
        }

        private void postInit()
        {
            // The items are the enum names, so refreshData and the change handler convert with
            // ToString and Enum.Parse.
            this.cmbReplication.Items.AddRange(Enum.GetNames(typeof(Canvas.ReplicationType)));
        }

        public void Bind(LaserChildForm childForm)
        {
            // Detaching first keeps the previous selection list from still calling refreshData.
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
        /// Only the last selected printable drives the display. If it is not a Canvas this is null,
        /// and edits are ignored even when other selected items are canvases.
        /// </summary>
        public Canvas TopBound
        {
            get
            {
                if (boundPrintables == null || boundPrintables.Count == 0) return null;

                return boundPrintables[boundPrintables.Count - 1] as Canvas;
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
                cmbReplication.SelectedIndex = -1;
                chkLastPageOnly.Checked = false;
            }
            else
            {
                cmbReplication.SelectedItem = TopBound.Replication.ToString();
                chkLastPageOnly.Checked = TopBound.LastPageOnly;
            }
            refreshing = false;
        }

        private void cmbReplication_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;

            takeSnapshot();

            // Vertical is used only if no item is selected.
            Canvas.ReplicationType replication = Canvas.ReplicationType.Vertical;
            // Example: the item "Vertical" parses back to Canvas.ReplicationType.Vertical; this
            // works because the items came from Enum.GetNames.
            if (cmbReplication.SelectedItem != null) replication = (Canvas.ReplicationType)Enum.Parse(typeof(Canvas.ReplicationType), cmbReplication.SelectedItem.ToString());

            foreach (Printable printable in this.boundPrintables)
            {
                // Non-canvas items in a mixed selection keep their replication.
                if (printable is Canvas) ((Canvas)printable).Replication = replication;
            }

            requestCommitChanges();
        }

        private void chkLastPageOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (refreshing || this.TopBound == null) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // Set through Printable, but only on items that are canvases.
                if (printable is Canvas) printable.LastPageOnly = this.chkLastPageOnly.Checked;
            }

            requestCommitChanges();
        }

        private void editRelation()
        {
            if (this.TopBound == null || this.EditCanvasRelation == null) return;

            string newText = this.TopBound.Text;
            // A false return cancels, so nothing is snapshotted or committed.
            if (!this.EditCanvasRelation(ref newText)) return;

            takeSnapshot();

            foreach (Printable printable in this.boundPrintables)
            {
                // Unlike the other edits, the new text goes to every selected printable, not just
                // to canvases.
                printable.Text = newText;
            }

            requestCommitChanges();
        }

        /// <summary>
        /// Must run before any property is changed, or the snapshot would hold the new values.
        /// </summary>
        private void takeSnapshot()
        {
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
            // Passes the live bound list, which already holds the new values, together with the
            // earlier snapshot.
            if (this.EditorCommitChangesRequest != null) EditorCommitChangesRequest(this.boundPrintables, this.snapshotBeforeChanges);
        }
    }
}
