using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class RightsTests
    {
        /// <summary>
        /// MA-8 through MainForm's Παράμετροι → Gl menu (paramsGlClicked, RightsEditingForm): a
        /// parameter of the journals table is barred from editing and saved to root
        /// SysParamsEdits, where the parameter forms read it; edited again, the record is updated.
        /// </summary>
        [Fact]
        public void RightsOfAParameterTableAreSavedAndEditedAgain()
        {
            using (var ma = new Install())
            using (var main = Install.Main(ma.Environment))
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                // onStartup's Παράμετροι menus; Gl's journals item clicked.
                var menu = (MenuItem)Install.Field(main, "mnuParamsGl");
                new global::Em.ArtablTable(null).GenerateMenuItems((MenuItem)Install.Field(main, "mnuParamsEm"), Handler(main, "paramsEmClicked"));
                new global::Sx.SxtablTable(null).GenerateMenuItems((MenuItem)Install.Field(main, "mnuParamsSx"), Handler(main, "paramsSxClicked"));
                new global::Gl.GltablTable(null).GenerateMenuItems(menu, Handler(main, "paramsGlClicked"));
                string code = new global::Gl.GltablTable(null).Journals.Code;
                var journals = menu.MenuItems.Cast<MenuItem>().Single(m => (string)m.Tag == code);
                dialogs.Fill = f => { var c = Allow(f); c.Checked = true; c.Checked = false; };
                journals.PerformClick();
                var rights = ma.Root.SysParamsEdits.LoadRec(QuarofenProgram.Gl, code);
                Assert.False(rights.EditGet(1));
                Assert.Equal("GL", rights.Program); // as LoadRec and the DOS import key it

                dialogs.Fill = f => Allow(f).Checked = true;
                journals.PerformClick();
                Assert.True(ma.Root.SysParamsEdits.LoadRec(QuarofenProgram.Gl, code).EditGet(1));
                Assert.Equal(1, ma.Root.SysParamsEdits.LoadMany().Count);
            }
        }

        static System.EventHandler Handler(object target, string method)
        {
            return (System.EventHandler)System.Delegate.CreateDelegate(typeof(System.EventHandler), target, method);
        }

        static QuarofenCheckBox Allow(Form form)
        {
            return form.Controls.OfType<QuarofenCheckBox>().First(c => c.AttributeName == "EDIT_PAPAR01");
        }
    }
}
