/*
 * Edits comment records, each with a code, a title and four note lines, through the insert, update
 * and delete steps of StatefulModelForm. The four lines are edited as fields NOTE1 to NOTE4 on
 * commentRec but are stored packed into its Notes value. onLoadRec unpacks them with
 * QuarofenStr.GetNote, and onInsertRec and onUpdateRec pack them back with PutNote before writing.
 * Each write runs in its own transaction, which is rolled back and the exception rethrown on
 * failure.
 */
using EvriRio;
using System;
using System.Windows.Forms;

namespace Em
{
    public class CommentForm : StatefulModelForm
    {
        EmDatabase database;
        CommentRec commentRec;

        public CommentForm(EmDatabase database)
        {
            this.database = database;

            Caption = "Σχόλια παραστατικών";

            // The screen is drawn and commentRec is created before onClearRec runs, since
            // onClearRec works on commentRec.
            onDrawScreen();
            commentRec = (CommentRec)database.Comments.Create();
            defaultMenuSelection = 1;
            onClearRec();
        }

        /// <summary>
        /// Accepts every code as typed.
        /// </summary>
        bool commentCodeHandler(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            return true;
        }

        public override IModel IModel { get { return commentRec; } }

        protected override void onClearRec()
        {
            commentRec.Clear();

            // After Clear the note fields are set to empty strings, so the four note fields start
            // blank.
            commentRec["NOTE1"] = "";
            commentRec["NOTE2"] = "";
            commentRec["NOTE3"] = "";
            commentRec["NOTE4"] = "";
        }

        protected override void onLoadRec(PrimaryKey idValues)
        {
            commentRec.LoadRec(idValues);

            // Indexes 0 to 3 pick each line out of Notes.
            commentRec["NOTE1"] = QuarofenStr.GetNote(commentRec.Notes, 0);
            commentRec["NOTE2"] = QuarofenStr.GetNote(commentRec.Notes, 1);
            commentRec["NOTE3"] = QuarofenStr.GetNote(commentRec.Notes, 2);
            commentRec["NOTE4"] = QuarofenStr.GetNote(commentRec.Notes, 3);
        }

        protected override void onInsertRec()
        {
            try
            {
                commentRec.Table.Database.Driver.BeginTransaction();
                // Each PutNote returns the new Notes, so the four calls build on one another; they
                // run before Insert so that the packed text is what gets saved.
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 0, Cv.ToString(commentRec["NOTE1"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 1, Cv.ToString(commentRec["NOTE2"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 2, Cv.ToString(commentRec["NOTE3"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 3, Cv.ToString(commentRec["NOTE4"]));
                commentRec.Insert();
                commentRec.Table.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                commentRec.Table.Database.Driver.RollbackTransaction();
                // Rolls back, then rethrows so the caller sees the failure.
                throw ex;
            }
        }

        protected override void onUpdateRec()
        {
            try
            {
                commentRec.Table.Database.Driver.BeginTransaction();
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 0, Cv.ToString(commentRec["NOTE1"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 1, Cv.ToString(commentRec["NOTE2"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 2, Cv.ToString(commentRec["NOTE3"]));
                commentRec.Notes = QuarofenStr.PutNote(commentRec.Notes, 3, Cv.ToString(commentRec["NOTE4"]));
                commentRec.Update();
                commentRec.Table.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                commentRec.Table.Database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        protected override void onDeleteRec()
        {
            try
            {
                commentRec.Table.Database.Driver.BeginTransaction();
                commentRec.Delete();
                commentRec.Table.Database.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                commentRec.Table.Database.Driver.RollbackTransaction();
                throw ex;
            }
        }

        protected override void onDrawScreen()
        {
            // A 7-row by 79-column layout, with labels at column 1, fields at column 11, and a
            // rule on row 3 between the title and the notes.
            SetSize(7, 79);

            Say(1, 1, "Κωδικός");
            Say(2, 1, "Τίτλος");
            Line(3, 1, 79);
            Say(4, 1, "Γραμμή 1");
            Say(5, 1, "Γραμμή 2");
            Say(6, 1, "Γραμμή 3");
            Say(7, 1, "Γραμμή 4");
        }

        protected override void onDoRecordGets(ModelFormState state)
        {
            // The code can be typed only while inserting, so an existing record's key is not
            // changed on update.
            Get(1, 11, 5,  "NCODE", commentCodeHandler).AllowEdit = state == ModelFormState.Inserting;
            Get(2, 11, 30, "NTITLE");
            Get(4, 11, 68, "NOTE1");
            Get(5, 11, 68, "NOTE2");
            Get(6, 11, 68, "NOTE3");
            Get(7, 11, 68, "NOTE4");
        }

        protected override void onDoRecordShows()
        {
            // Uses the same positions and widths as onDoRecordGets, so display and editing line
            // up.
            Show(1, 11, 5,  "NCODE");
            Show(2, 11, 30, "NTITLE");
            Show(4, 11, 68, "NOTE1");
            Show(5, 11, 68, "NOTE2");
            Show(6, 11, 68, "NOTE3");
            Show(7, 11, 68, "NOTE4");
        }
    }
}
