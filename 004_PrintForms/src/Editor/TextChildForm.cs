/*
 * Provides a plain-text editor window for a print form: a rich text box whose caret position is
 * shown in the status bar, which accepts dropped Insertable items as macro or variable text, and
 * which handles F1 help, Ctrl+A and its own Ctrl+Z undo. Every text change pushes a full snapshot
 * on a stack, and undo restores the previous snapshot while a flag keeps that restore from being
 * recorded. The IEditorChild properties set the caption from the filename or from code and title,
 * and loading content resets the undo history. DummyContentProvider and DummyListContentProvider
 * answer content requests with placeholder data whose values are the variable names themselves.
 */
using EvriRio;
using EvriRio.PrintForms;
using PrintForms.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PrintForms.Editor
{
    public class TextChildForm : Form, IEditorChild
    {
        private string formFilename;
        private string formCode;
        private string formTitle;
        /// <summary>
        /// Whole-text snapshots, newest on top; the top is the text as of the latest change.
        /// </summary>
        private Stack<string> undoStack = new Stack<string>();
        /// <summary>
        /// True only around undo's own assignment, so the TextChanged that assignment raises is not
        /// pushed as a new snapshot.
        /// </summary>
        private bool undoing;

        private IContainer components;
        private StatusBar statusBar1;
        private StatusBarPanel statPosition;
        private RichTextBox rtfText;
        private StatusBarPanel statMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        public TextChildForm()
        {
            // InitializeComponent must run first because postInit subscribes to events on rtfText,
            // which is created there.
            InitializeComponent();
            postInit();
        }

        #region IEDitorChild ---------------------------------------

        /// <summary>
        /// Gets/sets the filename of this form
        /// </summary>
        public string FormFilename
        {
            get
            {
                return formFilename;
            }
            set
            {
                formFilename = value;
                Text = Path.GetFileNameWithoutExtension(formFilename);
            }
        }

        /// <summary>
        /// Gets/sets the code of this form
        /// </summary>
        public string FormCode
        {
            get
            {
                return formCode;
            }
            set
            {
                // Setting the code does not refresh the caption; it is read only when FormTitle is
                // set, so assign FormCode first.
                formCode = value;
            }
        }

        /// <summary>
        /// Gets/sets the title of this form
        /// </summary>
        public string FormTitle
        {
            get
            {
                return formTitle;
            }
            set
            {
                formTitle = value;
                // For code A1 and title Invoice the caption is A1 - Invoice; with a null or empty
                // code it is the title alone.
                Text = (string.IsNullOrEmpty(FormCode) ? string.Empty : FormCode + " - ") +  formTitle;
            }
        }

        /// <summary>
        /// Gets/sets the content of this form
        /// </summary>
        public string FormContent
        {
            get
            {
                return rtfText.Text;
            }
            set
            {
                // History is cleared before the assignment; when the assignment changes the text
                // it raises TextChanged, so the loaded content becomes the first snapshot and undo
                // goes back no further than it.
                clearUndo();
                rtfText.Text = value;
            }
        }

        #endregion ------------------------------------------------

        private void postInit()
        {
            Text = "Χωρίς όνομα";
            rtfText.DragOver += txtText_DragOver;
            rtfText.DragDrop += txtText_DragDrop;
            rtfText.TextChanged += rtfText_TextChanged;
            // AllowDrop is needed for the drag handlers to be called; HideSelection off keeps the
            // selection shown when the box loses focus.
            rtfText.AllowDrop = true;
            rtfText.HideSelection = false;
            rtfText.SelectionChanged += rtfText_SelectionChanged;
        }

        private void rtfText_TextChanged(object sender, EventArgs e)
        {
            textChanged();
        }

        private void rtfText_SelectionChanged(object sender, EventArgs e)
        {
            int iLine = rtfText.GetLineFromCharIndex(rtfText.SelectionStart) + 1;
            int first = rtfText.GetFirstCharIndexOfCurrentLine();
            int col = rtfText.SelectionStart - first + 1;
            statPosition.Text = "Line " + iLine + ", Col " + col;
        }

        private void txtText_DragOver(object sender, DragEventArgs e)
        {
            dragOver(e);
        }

        private void txtText_DragDrop(object sender, DragEventArgs e)
        {
            dragDrop(e);
        }

        private void dragOver(DragEventArgs e)
        {
            var pt = rtfText.PointToClient(new Point(e.X, e.Y));
            QuarofenLog.Verbose($"dragOver(), X={pt.X}, Y={pt.Y}, Data.Formats=({string.Join(", ", e.Data.GetFormats())})");
            if (!e.Data.GetDataPresent(typeof(Insertable)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // Moving the caret under the pointer and focusing the box shows where a drop will
            // land; Copy is the only effect offered, and non-Insertable data gets None.
            rtfText.SelectionStart = rtfText.GetCharIndexFromPosition(pt);
            rtfText.Focus();
            e.Effect = DragDropEffects.Copy;
        }

        private void dragDrop(DragEventArgs e)
        {
            var pt = rtfText.PointToClient(new Point(e.X, e.Y));
            QuarofenLog.Verbose($"dragOver(), X={pt.X}, Y={pt.Y}, Data.Formats=({string.Join(", ", e.Data.GetFormats())})");
            if (!e.Data.GetDataPresent(typeof(Insertable)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // Macro takes precedence over Variable; when both are null an empty string is
            // inserted.
            var insertable = (Insertable)e.Data.GetData(typeof(Insertable));
            string insert = string.Empty;
            if (insertable.Macro != null)
            {
                insert = insertable.Macro;
            }
            else if (insertable.Variable != null)
            {
                // Yields the :len.dec form described in the F1 help: length 10 and decimals 2 give
                // keyword:10.2; decimals are added only after a length, and hints of zero or less
                // are left out.
                insert = insertable.Variable.Keyword;
                if (insertable.Variable.HintLength > 0)
                {
                    insert += ":" + insertable.Variable.HintLength;
                    if (insertable.Variable.HintDecimals > 0)
                    {
                        insert += "." + insertable.Variable.HintDecimals;
                    }
                }
            }
            rtfText.SelectionStart = rtfText.GetCharIndexFromPosition(pt);
            rtfText.SelectedText = insert;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks F1, Ctrl+A and Ctrl+Z as handled so they are not passed on,
            // which makes Ctrl+Z use this form's snapshot stack rather than the box's own undo.
            if (keyData == Keys.F1)
            {
                help();
                return true;
            }
            if (keyData == (Keys.A | Keys.Control))
            {
                selectAll();
                return true;
            }
            if (keyData == (Keys.Z | Keys.Control))
            {
                undo();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void help()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Βοήθεια σε φόρμες κειμένου");
            sb.AppendLine("------------------------------");
            sb.AppendLine();
            sb.AppendLine("Η μορφή μιας μεταβλητής δίνεται ως @var:[b|c]len[.dec], δηλαδή, άνω και κάτω τελεία, προεραιτικά Bold ή/και Condensed, το μήκος και προεραιτικά τα δεκαδικά. Αν δεν δοθεί μήκος, τότε η τιμή μορφοποιείται στο ελάχιστο δυνατό μήκος.");
            sb.AppendLine();
            sb.AppendLine("Οι μεταβλητές μπαίνουν στην θέση στην οποία ξεκινάνε (εκεί που βρίσκεται το '@').");
            sb.AppendLine();
            sb.AppendLine("Ένα '\\' στο τέλος μιας γραμμής σημαίνει οτι η γραμμή συνεχίζεται και αποκάτω");
            sb.AppendLine();
            sb.AppendLine("@lines:XX σημαίνει οτι  αποκάτω γραμμή (γραμμές) είναι το επαναλαμβανόμενο μέρος");
            sb.AppendLine();
            sb.AppendLine("Οι χαρακτήρες ελέγχου δηλώνονται ως πχ @[chr(27)+J+chr(1)], δηλαδή ακολουθίες bytes, είτε ως chr(nn), είτε ως chr(xhh) για hex, είτε απευθείας ως αριθμός/γράμμα. Το '+' μπορεί να μπει ως chr(43)");
            sb.AppendLine();
            sb.AppendLine("Μια γραμμή που αρχίζει από ελληνικό ερωτηματικό (;) θεωρείται σχόλιο και αγνοείται");
            var help = sb.ToString();
            EvriRio.Quest.MemoEdit("Βοήθεια", ref help, this, true);
        }

        private void selectAll()
        {
            rtfText.SelectionStart = 0;
            rtfText.SelectionLength = rtfText.TextLength;
        }

        private void undo()
        {
            // The pop discards the snapshot of the current text and the new top, the previous
            // state, is restored; with a single snapshot the stack empties and the text stays as
            // it is until further edits push again.
            if(undoStack.Count == 0)
            {
                return;
            }
            undoStack.Pop();
            if(undoStack.Count == 0)
            {
                return;
            }
            // The restored text is already on top of the stack, so the flag stops textChanged from
            // pushing it a second time.
            undoing = true;
            rtfText.Text = undoStack.Peek();
            undoing = false;
        }

        private void clearUndo()
        {
            undoStack.Clear();
        }

        private void textChanged()
        {
            if(undoing)
            {
                return;
            }
            // Each change stores the full text rather than a difference, and the stack is emptied
            // only when FormContent is set.
            undoStack.Push(rtfText.Text);
        }

        public void ShowLabelWizardIfApplicable()
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box is anchored on all sides so it grows with the form above the status bar,
        /// whose message panel springs to fill the width and whose position panel shows the
        /// Line/Col text; word wrap is off so each template line shows as one row.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(TextChildForm));
            this.statusBar1 = new StatusBar();
            this.statMessage = new StatusBarPanel();
            this.statPosition = new StatusBarPanel();
            this.rtfText = new RichTextBox();
            ((ISupportInitialize)(this.statMessage)).BeginInit();
            ((ISupportInitialize)(this.statPosition)).BeginInit();
            this.SuspendLayout();
            //
            // statusBar1
            //
            this.statusBar1.Location = new Point(0, 343);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new StatusBarPanel[] { this.statMessage, this.statPosition });
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new Size(583, 22);
            this.statusBar1.TabIndex = 1;
            //
            // statMessage
            //
            this.statMessage.AutoSize = StatusBarPanelAutoSize.Spring;
            this.statMessage.Name = "statMessage";
            this.statMessage.Width = 466;
            //
            // statPosition
            //
            this.statPosition.Alignment = HorizontalAlignment.Center;
            this.statPosition.Name = "statPosition";
            this.statPosition.ToolTipText = "Θέση";
            //
            // rtfText
            //
            this.rtfText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.rtfText.DetectUrls = false;
            this.rtfText.Font = new Font("Lucida Console", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(161)));
            this.rtfText.Location = new Point(0, 0);
            this.rtfText.Margin = new Padding(8);
            this.rtfText.Name = "rtfText";
            this.rtfText.Size = new Size(583, 342);
            this.rtfText.TabIndex = 2;
            this.rtfText.Text = "";
            this.rtfText.WordWrap = false;
            //
            // TextChildForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(583, 365);
            this.Controls.Add(this.rtfText);
            this.Controls.Add(this.statusBar1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TextChildForm";
            this.SizeGripStyle = SizeGripStyle.Show;
            ((ISupportInitialize)(this.statMessage)).EndInit();
            ((ISupportInitialize)(this.statPosition)).EndInit();
            this.ResumeLayout(false);
        }
    }

    internal class DummyContentProvider : IContentProvider
    {
        private int replications = 1;
        private int pageNo = 1;
        private int pagesCount = 1;
        private string original = "ΠΡΩΤΟΤΥΠΟ";
        private DummyListContentProvider lines = new DummyListContentProvider();

        public object GetValue(string variable)
        {
            return variable;
        }

        public int Replications
        {
            get { return replications; }
            set
            {
                // Keeps the related list's slot count equal to the replication count; until this
                // is set the list keeps its default of two slots while Replications reads 1.
                replications = value;
                lines.SlotCount = replications;
            }
        }

        public int PageNo
        {
            get { return pageNo; }
            set { pageNo = value; }
        }

        public int PagesCount
        {
            get { return pagesCount; }
            set { pagesCount = value; }
        }

        public string Original
        {
            get { return original; }
            set { original = value; }
        }

        public IContentListProvider GetRelatedList(string relationName)
        {
            // Matching is case-insensitive through ToLower, so Lines and LABELS return the same
            // list instance; any other name gives null, and a null name throws
            // NullReferenceException.
            if(relationName.ToLower() == "lines" || relationName.ToLower() == "labels")
            {
                return lines;
            }
            return null;
        }
    }

    public class DummyListContentProvider : IContentListProvider
    {
        private int slotCount = 2;

        public int SlotCount
        {
            get { return slotCount; }
            set { slotCount = value; }
        }

        public IContentProvider GetContentProvider(int slotNo)
        {
            // Valid slots run from 0 to SlotCount - 1: with two slots, 0 and 1 get a new provider
            // while -1 or 2 get null. Each call builds a fresh DummyContentProvider, so nothing is
            // shared between slots or calls.
            if(slotNo < 0 || slotNo >= SlotCount)
            {
                return null;
            }
            return new DummyContentProvider();
        }
    }
}
