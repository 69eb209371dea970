/*
 * Drives the users screen of a fresh installation through its private click handlers, with a
 * Dialogs helper filling each dialog they open. Company 01 is inserted first so the companies
 * dialog has a row to tick. Select sets the grid's current row to the new user before the rights
 * and companies commands run. The stored user, rights string and company links are then read from
 * the root tables. The same flow checks that a single ticked right survives a reopen and a root
 * migration from version 9, and ends by deleting the user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.Management
{
    public class UsersTests
    {
        /// <summary>
        /// MA-2 through ManageUsersForm: a user made with a password and the management flag, given
        /// every right and the company, read back as QuarofenUi.UserSelection and CompanySelection
        /// read them; then deleted with his companies.
        /// </summary>
        [Fact]
        public void CreatesAUserWithRightsAndCompaniesAndDeletesHim()
        {
            using (var ma = new Install())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var company = (Company)ma.Root.Sysdata.Create();
                company.Id = "01";
                company.Name = "Α";
                company.Insert();
                var form = (QuarofenForm)Install.New("ManageUsersForm", ma.Environment);
                form.Show();

                // The name and password are typed in, and the first check box is ticked; it is the
                // flag later asserted as Administrator.
                dialogs.Fill = f => { Install.Typing("Μαρία", "1234")(f); f.Controls.OfType<CheckBox>().First().Checked = true; };
                Install.Call(form, "newUserClicked", (object)null);
                Select(form, "Μαρία");
                // TickAll serves both the rights and the companies dialogs, giving the user every
                // right and company 01.
                dialogs.Fill = TickAll;
                Install.Call(form, "rightsClicked", (object)null);
                Install.Call(form, "companiesClicked", (object)null);

                var users = ma.Root.Users.LoadMany().Cast<UserRec>().ToList();
                var maria = users.Single(u => u.UserName == "Μαρία");
                Assert.Equal("1234", maria.Password);
                Assert.True(maria.Administrator);
                Assert.True(UserRightsMapper.HasRight(maria.Rights, UserRight.Gl));
                var ids = new List<string>();
                // The accessible company ids are gathered into ids; the second list is passed only
                // to satisfy the call and is not checked.
                ma.Root.UserCmps.GetUserAccessibleCompanies(maria, ids, new List<string>());
                Assert.Equal(new[] { "01" }, ids);

                // FIFO ticked alone: opened again, the list shows FIFO ticked and the customer
                // indexes not.
                dialogs.Fill = f => { foreach (IModel row in Rows(f)) row["enabled"] = (string)row["caption"] == "Εμπορικό, Αποθήκη, FIFO"; };
                Install.Call(form, "rightsClicked", (object)null);
                var shown = new Dictionary<string, bool>();
                // The first call stores only the FIFO row as ticked. This second call reopens the
                // dialog and records each caption's tick without changing it, so shown reflects
                // what was stored.
                dialogs.Fill = f => { foreach (IModel row in Rows(f)) shown[(string)row["caption"]] = Cv.ToBool(row["enabled"]); };
                Install.Call(form, "rightsClicked", (object)null);
                Assert.True(shown["Εμπορικό, Αποθήκη, FIFO"]);
                Assert.False(shown["Εμπορικό, Πελάτες, Ευρετήρια"]);
                Assert.True(UserRightsMapper.HasRight(ma.Root.Users.LoadRec("Μαρία").Rights, UserRight.Em_Items_Fifo));

                // A root of version 9, where the two shared right 153, held by Μαρία: upgraded as
                // Management's start does, she keeps both.
                maria = ma.Root.Users.LoadRec("Μαρία");
                // Rights is a string of 0 and 1 flags. 153 zeros followed by 1 set only position
                // 153, the right the two shared in version 9.
                maria.Rights = new string('0', 153) + "1";
                maria.Update();
                // Setting the user version back to 9 makes MigrateScheme run the migrations after
                // 9, which must give Μαρία both rights.
                ma.Root.Driver.SetUserVersion(9);
                ma.Root.MigrateScheme(null);
                maria = ma.Root.Users.LoadRec("Μαρία");
                Assert.True(UserRightsMapper.HasRight(maria.Rights, UserRight.Em_Items_Fifo));
                Assert.True(UserRightsMapper.HasRight(maria.Rights, UserRight.Em_Customers_Evertiria));

                dialogs.Fill = null;
                // With Fill cleared, the delete confirmation is only answered with OK. The asserts
                // show that the user's UserCmps row for 01 goes with him.
                Install.Call(form, "deleteUserClicked", (object)null);
                Assert.Null(ma.Root.Users.LoadRec("Μαρία"));
                Assert.Null(ma.Root.UserCmps.LoadRec("Μαρία", "01"));
            }
        }

        static void Select(QuarofenForm form, string userName)
        {
            // The grid's row index is the user's position in the bound Lines list. FindIndex
            // returns −1 if the name is not there.
            var lines = ((IModel)form.BoundModel).RelatedModelList("Lines").Cast<UserRec>().ToList();
            ((QuarofenGrid)Install.Field(form, "grid")).CurrentRowNo = lines.FindIndex(u => u.UserName == userName);
        }

        /// <summary>Quest.SelectMany's [+]: every row ticked.</summary>
        static void TickAll(Form form)
        {
            foreach (IModel row in ((IModel)((QuarofenForm)form).BoundModel).RelatedModelList("rows")) row["enabled"] = true;
        }

        /// <summary>Quest.SelectMany's rows, one a right.</summary>
        static ModelList Rows(Form form)
        {
            return ((IModel)((QuarofenForm)form).BoundModel).RelatedModelList("rows");
        }
    }
}
