using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvriRio;
using EvriRio.PrintForms.Laser;
using PrintForms.Editor;
using Tests.Gl;
using Xunit;
using static Tests.Retail.Internals;

namespace Tests.PrintForms
{
    /// <summary>
    /// The print-form editor (JOBS.md PF-1, PF-2) as onStartup leaves it after the licence check:
    /// the root database open and a user chosen; forms made and edited in its MDI children and
    /// saved to the root database's print forms through Αρχείο › Καταχώρηση (save) and its
    /// dialog, then opened again the way open() does after its search.
    /// </summary>
    public class PrintFormsTests
    {
        /// <summary>
        /// The editor's window as it stands once onStartup has passed (connection, root database,
        /// licence, user): the test has set up that environment itself, so OnLoad does not run
        /// onStartup again.
        /// </summary>
        class BehindTheLicenceCheck : EditorParentForm
        {
            protected override void OnLoad(EventArgs e)
            {
            }
        }

        static readonly Assembly Editor = typeof(EditorParentForm).Assembly;

        /// <summary>A toolbox item dropped on a parent: the printable the drop makes, inserted through EditorCommands.</summary>
        static Printable drop(LaserChildForm form, string macro, Printable parent)
        {
            var insertable = New(Editor, "PrintForms.Editor.Insertable", macro);
            var printable = (Printable)Call(form, "createDroppedPrintable", insertable, parent, new PointF(5, 5));
            Call(Get(form, "commander"), "Execute", New(Editor, "PrintForms.Editor.EditorInsertItemCommand", form, printable, parent));
            return printable;
        }

        [Fact]
        public void PF2_PasteDuplicateDeleteAndCutAreUndoneAndRedoneAgainAndAgain()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var laser = newLaser(folder, out EditorParentForm editor);
                try
                {
                    var canvas = drop(laser, "[canvas]", laser.PrintForm.Plates[0]);
                    var a = drop(laser, "@page", canvas);
                    var b = drop(laser, "@date", canvas);
                    // Each command, then undo and redo twice: the canvas holds what the command left,
                    // and after the last undo the two elements stand as they did, in their order.
                    void cycle(Printable selected, Action command, int after)
                    {
                        laser.SelectOne(selected);
                        command();
                        for (var i = 0; i < 2; i++)
                        {
                            Assert.Equal(after, canvas.Children.Count);
                            laser.Undo();
                            Assert.Equal(new[] { a, b }, canvas.Children.Cast<Printable>());
                            laser.Redo();
                        }
                        Assert.Equal(after, canvas.Children.Count);
                        laser.Undo();
                    }
                    laser.SelectOne(a);
                    laser.Copy();
                    cycle(canvas, laser.Paste, 3);
                    cycle(a, laser.Duplicate, 3);
                    cycle(a, laser.Delete, 1);
                    cycle(b, laser.Cut, 1);
                    cycle(b, laser.SendToBack, 2);
                    cycle(a, laser.BringToFront, 2);
                    Assert.Equal(new[] { a, b }, canvas.Children.Cast<Printable>());
                    Assert.Empty(dialogs.Seen);
                }
                finally
                {
                    foreach (Form child in editor.MdiChildren) child.Dispose();
                    editor.Dispose();
                }
            }
        }

        [Fact]
        public void PF1_PF2_LaserAndTextFormsAreEditedSavedAndOpenedAgain()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var env = folder.Prepare(new QuarofenEnvironment());
                env.License = new global::EvriRio.License.QuarofenLicense();
                env.User = QuarofenUi.UserSelection(env.RootTables, null, UserRight.None, false);
                var editor = new BehindTheLicenceCheck();
                Set(editor, "environment", env);
                editor.Show();
                try
                {
                    // Νέα φόρμα laser: a canvas on the first page, an element with @page in it.
                    Call(editor, "openNewForm", true);
                    var laser = (LaserChildForm)editor.MdiChildren.Last();
                    var plate = laser.PrintForm.Plates[0];
                    var canvas = drop(laser, "[canvas]", plate);
                    var element = drop(laser, "@page", canvas);
                    Assert.Same(canvas, element.Parent);
                    Assert.Equal("@page", element.Text);

                    // PF-2: undo and redo of the drop; copy and paste into the canvas, undo; cut, undo.
                    laser.Undo();
                    Assert.Empty(canvas.Children);
                    laser.Redo();
                    Assert.Same(element, canvas.Children.Cast<Printable>().Single());
                    laser.SelectOne(element);
                    laser.Copy();
                    laser.SelectOne(canvas);
                    laser.Paste();
                    Assert.Equal(2, canvas.Children.Count);
                    Assert.Equal("@page", canvas.Children[1].Text);
                    laser.Undo();
                    Assert.Single(canvas.Children);
                    laser.SelectOne(element);
                    laser.Cut();
                    Assert.Empty(canvas.Children);
                    laser.Undo();
                    Assert.Same(element, canvas.Children.Cast<Printable>().Single());
                    Assert.Single(plate.Children);
                    Assert.True(dialogs.Seen.Count == 0, string.Join("\n", dialogs.Seen));

                    // Καταχώρηση of the active child under the first domain (Πωλήσεις, PVL).
                    laser.FormCode = "L01";
                    laser.FormTitle = "Τιμολόγιο";
                    Call(editor, "save");
                    Assert.True(dialogs.Seen.Count == 1, string.Join("\n", dialogs.Seen));
                    var record = env.RootTables.PrintForms.LoadMany("PREFIX = 'PVL' AND CODE = 'L01'").Cast<global::EvriRio.Record>().Single();
                    Assert.Equal(0, Cv.ToInteger(record["ISDOS"]));
                    Assert.Equal("Τιμολόγιο", Cv.ToString(record["TITLE"]));

                    Call(editor, "openForm", true, "L01", "Τιμολόγιο", "Τιμολόγιο", Cv.ToString(record["CONTENT"]));
                    var again = (LaserChildForm)editor.MdiChildren.Last();
                    Assert.NotSame(laser, again);
                    var canvasAgain = again.PrintForm.Plates[0].Children.Cast<Printable>().Single();
                    Assert.IsType<Canvas>(canvasAgain);
                    Assert.Equal("@page", canvasAgain.Children.Cast<Printable>().Single().Text);

                    // Νέα φόρμα text, saved and read back.
                    dialogs.Seen.Clear();
                    Call(editor, "openNewForm", false);
                    var text = (TextChildForm)editor.MdiChildren.Last();
                    text.FormContent = "ΤΙΜΟΛΟΓΙΟ @page\r\n@lines:10";
                    text.FormCode = "T01";
                    text.FormTitle = "Κείμενο";
                    Call(editor, "save");
                    Assert.True(dialogs.Seen.Count == 1, string.Join("\n", dialogs.Seen));
                    record = env.RootTables.PrintForms.LoadMany("PREFIX = 'PVL' AND CODE = 'T01'").Cast<global::EvriRio.Record>().Single();
                    Assert.Equal(1, Cv.ToInteger(record["ISDOS"]));
                    Assert.Equal("ΤΙΜΟΛΟΓΙΟ @page\r\n@lines:10", Cv.ToString(record["CONTENT"]));
                }
                finally
                {
                    foreach (Form child in editor.MdiChildren) child.Dispose();
                    editor.Dispose();
                }
            }
        }

        /// <summary>
        /// The modal dialogs of Αρχείο's jobs answered as a user would: a file dialog given the
        /// path and its button pressed, a lookup's current row taken, a list's row of that caption chosen.
        /// </summary>
        internal static Action<Form> answer(string path, string choice)
        {
            return form =>
            {
                if (form is LookupForm) { ((LookupForm)form).PerformCommit(); return; }
                var name = form.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name != null)
                {
                    name.Text = path;
                    form.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                    return;
                }
                var grid = form.Controls.OfType<QuarofenGrid>().FirstOrDefault();
                if (grid != null)
                    grid.CurrentRowNo = grid.BoundModelList.Cast<IModel>().ToList().FindIndex(r => Cv.ToString(r["s"]) == choice);
            };
        }

        /// <summary>
        /// PF-1: a laser form exported to a .frm file and imported back as a new child; printed
        /// to the CUPS printer "PDF" (skipped without it); saved, then deleted through the lookup
        /// and its confirmation.
        /// </summary>
        [Fact]
        public void PF1_LaserFormIsExportedImportedPrintedAndDeleted()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var laser = newLaser(folder, out EditorParentForm editor);
                try
                {
                    var canvas = drop(laser, "[canvas]", laser.PrintForm.Plates[0]);
                    var element = (Element)drop(laser, "@page", canvas);
                    element.Text = "ΔΟΚΙΜΗ";
                    element.Alignment = System.Drawing.ContentAlignment.MiddleRight; // printed inside its box, not clipped off
                    string file = System.IO.Path.Combine(folder.FilesPath, "Τιμολόγιο.frm");
                    dialogs.Fill = answer(file, "PDF");

                    Call(editor, "export");
                    Assert.Equal(laser.FormContent, System.IO.File.ReadAllText(file));
                    Call(editor, "import");
                    var imported = (LaserChildForm)editor.MdiChildren.Last();
                    Assert.NotSame(laser, imported);
                    Assert.Equal("Τιμολόγιο", imported.FormTitle);
                    Assert.Equal("ΔΟΚΙΜΗ", imported.PrintForm.Plates[0].Children[0].Children[0].Text);

                    if (CupsPdf.Installed)
                    {
                        DateTime since = DateTime.Now.AddSeconds(-1);
                        Call(editor, "print");
                        Assert.Contains("ΔΟΚΙΜΗ", CupsPdf.Printed(since, "ΔΟΚΙΜΗ"));
                    }

                    imported.FormCode = "L01";
                    Call(editor, "save");
                    var env = (QuarofenEnvironment)Get(editor, "environment");
                    Assert.Single(env.RootTables.PrintForms.LoadMany("CODE = 'L01'"));
                    Call(editor, "delete");
                    Assert.Empty(env.RootTables.PrintForms.LoadMany("CODE = 'L01'"));
                    Assert.True(dialogs.Seen.Count == 6, string.Join("\n", dialogs.Seen));
                }
                finally
                {
                    foreach (Form child in editor.MdiChildren) child.Dispose();
                    editor.Dispose();
                }
            }
        }

        /// <summary>The editor behind the licence check with a new laser form open, as Δημιουργία leaves it.</summary>
        static LaserChildForm newLaser(SqliteFolder folder, out EditorParentForm editor)
        {
            var env = folder.Prepare(new QuarofenEnvironment());
            env.User = QuarofenUi.UserSelection(env.RootTables, null, UserRight.None, false);
            editor = new BehindTheLicenceCheck();
            Set(editor, "environment", env);
            editor.Show();
            Call(editor, "openNewForm", true);
            return (LaserChildForm)editor.MdiChildren.Last();
        }

        static void menu(EditorParentForm editor, string handler)
        {
            Call(editor, handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// PF-2 Εμφάνιση: zoom in and back to 100%, grid and snap switched on, a canvas dragged by
        /// 30 pixels moves by the 5 mm grid's 10 mm; 5 repeats give the Lines canvas 5 slots.
        /// </summary>
        [Fact]
        public void PF2_ZoomGridSnapAndRepeats()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var laser = newLaser(folder, out EditorParentForm editor);
                try
                {
                    var canvas = drop(laser, "[canvas]", laser.PrintForm.Plates[0]);
                    canvas.Text = "Lines";
                    ((Canvas)canvas).Replication = Canvas.ReplicationType.Vertical;
                    canvas.Width = 100;
                    canvas.Height = 200;
                    menu(editor, "mnuZoomReset_Click");
                    menu(editor, "mnuZoomIn_Click");
                    Assert.Equal(110.0, laser.ZoomPercent, 6);
                    menu(editor, "mnuZoomReset_Click");
                    var pos = Printable.HitPosition.None;
                    Point at = Enumerable.Range(0, 400).Select(i => new Point(i, i)).First(p =>
                    {
                        var args = new object[] { p, false, pos };
                        return Call(laser, "itemAtPoint", args) == canvas && (Printable.HitPosition)args[2] == Printable.HitPosition.ClientArea;
                    });
                    at.Offset(5, 5);
                    // A drag of 30 pixels (7.94 mm at 96 dpi), with snap on as a new form starts,
                    // then with grid and snap switched off from the menu.
                    float dragged()
                    {
                        float left = canvas.Left;
                        Call(laser, "mouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
                        Call(laser, "mouseMove", new MouseEventArgs(MouseButtons.Left, 0, at.X + 30, at.Y, 0));
                        Call(laser, "mouseUp", new MouseEventArgs(MouseButtons.Left, 1, at.X + 30, at.Y, 0));
                        at.Offset(30, 0);
                        return canvas.Left - left;
                    }
                    Assert.Equal(10f, dragged(), 3);
                    menu(editor, "mnuShowGrid_Click");
                    menu(editor, "mnuSnapToGrid_Click");
                    Assert.False(laser.ShowGrid || laser.SnapToGrid);
                    Assert.Equal(7.9375f, dragged(), 3);

                    drop(laser, "@page", canvas);
                    menu(editor, "mnuReplications5_Click");
                    using (var g = laser.CreateGraphics())
                    {
                        var pagination = laser.PrintForm.PreparePagination(g, 96, 100, laser.ContentProvider);
                        Assert.Equal(5, pagination.Pages[0].ReplicationsPerRelation["Lines"].Count);
                    }
                    Assert.Empty(dialogs.Seen);
                }
                finally
                {
                    foreach (Form child in editor.MdiChildren) child.Dispose();
                    editor.Dispose();
                }
            }
        }

        /// <summary>
        /// PF-2 Ιδιότητες: with nothing selected the form's panel moves the top margin (undone
        /// with the editor's undo); a selected canvas gets its replication, a selected element its
        /// word wrap and left from theirs. Then the label wizard (Εργαλεία › Ετικετομάγος) lays
        /// 3 labels a row from a 15 mm top margin.
        /// </summary>
        [Fact]
        public void PF2_PropertiesOfFormCanvasAndElementAndLabelWizard()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var laser = newLaser(folder, out EditorParentForm editor);
                try
                {
                    var plate = laser.PrintForm.Plates[0];
                    var canvas = (Canvas)drop(laser, "[canvas]", plate);
                    var element = (Element)drop(laser, "@page", canvas);
                    float top = plate.Top;
                    laser.SelectNone();
                    var form = Get(editor, "printFormProperties");
                    ((TextBox)Get(form, "txtTopMargin")).Text = "20";
                    Call(form, "margin_Leave", null, EventArgs.Empty);
                    Assert.Equal(20f, plate.Top);
                    laser.Undo();
                    Assert.Equal(top, plate.Top);

                    laser.SelectOne(canvas);
                    ((ComboBox)Get(Get(editor, "canvasProperties"), "cmbReplication")).SelectedItem = "Vertical";
                    Assert.Equal(Canvas.ReplicationType.Vertical, canvas.Replication);

                    laser.SelectOne(element);
                    var properties = Get(editor, "elementProperties");
                    ((CheckBox)Get(properties, "chkTextWrap")).Checked = true;
                    Assert.True(element.WordWrap);
                    var printable = Get(properties, "printablePropertiesControl1");
                    ((TextBox)Get(printable, "txtLeft")).Text = "12";
                    Call(printable, "txtLeft_Leave", null, EventArgs.Empty);
                    Assert.Equal(12f, element.Left);

                    dialogs.Fill = f =>
                    {
                        Set(((QuarofenForm)f).BoundModel, "TopMargin", 15f);
                        Set(((QuarofenForm)f).BoundModel, "LabelsOnRow", 3f);
                    };
                    menu(editor, "mnuLabelWizzard_Click");
                    Assert.Equal(15f, plate.Top);
                    Assert.Equal(10f, plate.Left);
                    var label = plate.Children[0].Children[0];
                    Assert.Equal((210f - 20f - 5f) / 3f, label.Width, 3);
                    Assert.Single(dialogs.Seen);
                }
                finally
                {
                    foreach (Form child in editor.MdiChildren) child.Dispose();
                    editor.Dispose();
                }
            }
        }
    }
}
