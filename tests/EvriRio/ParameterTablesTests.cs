using EvriRio;
using EvriRio.SubTables;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class ParameterTablesTests
    {
        /// <summary>
        /// ALL-11: a parameter table opened from the Παράμετροι menu (Gl's
        /// editParametersSubTable_Click), a line changed and one added, then F10 saves them.
        /// </summary>
        [Fact]
        public void ListEditingFormEditsAndSavesASubTable()
        {
            using (var gl = new GlCompany())
            using (var dialogs = new Dialogs())
            {
                var subTable = gl.Db.Gltabl.FindSubTableByCode(gl.Db.Gltabl.Journals.Code);
                var rights = gl.Environment.RootTables.SysParamsEdits.LoadRec(QuarofenProgram.Gl, subTable.Code);
                var form = new ListEditingForm(subTable, rights);
                form.Show();
                var lines = ((IModel)form.BoundModel).RelatedModelList("Lines");
                Assert.Equal("Γενικό ημερολόγιο", Cv.ToString(lines[0]["PA_DESCR"]));
                Em.MasterFilesTests.cell(form, 0, "01"); // the user passes through the line's code, unchanged

                lines[0]["PA_DESCR"] = "Ημερολόγιο πωλήσεων";
                var added = (IModel)subTable.Create();
                added["PA_CODE"] = "02";
                added["PA_DESCR"] = "Ημερολόγιο αγορών";
                lines.Add(added);
                form.PerformCommit();

                Assert.True(form.IsDisposed || !form.Visible);
                Assert.Empty(dialogs.Seen);
                Assert.Equal("Ημερολόγιο πωλήσεων", subTable.GetDescription("01"));
                Assert.Equal("Ημερολόγιο αγορών", subTable.GetDescription("02"));
            }
        }
    }
}
