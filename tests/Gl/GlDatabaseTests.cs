using System;
using EvriRio;
using Gl;
using Xunit;

namespace Tests.Gl
{
    [Collection("Gl")]
    public class GlDatabaseTests
    {
        /// <summary>
        /// Management creates and migrates the year database, Gl opens it with the version check
        /// on (GlCompany) and finds what was saved: the year parameters, an account with its
        /// parents, and a two-line entry posted to the period columns up through every degree.
        /// </summary>
        [Fact]
        public void AccountAndEntryAreSavedPostedAndReadBack()
        {
            using (var gl = new GlCompany())
            {
                Assert.True(gl.Db.IsCorrectScheme);
                Assert.NotNull(gl.Db.CompanySettings);
                Assert.Equal("##.##.###", GlLogic.LoadAccountPicture(gl.Db));
                Assert.Equal(13, GlLogic.LoadPeriods(gl.Db).Count);

                gl.Account("38.00.000", "Ταμείο");
                gl.Account("70.00.000", "Πωλήσεις");
                gl.Entry(1, new DateTime(2024, 3, 10), "38.00.000", 124m, 0m, "70.00.000", 0m, 124m);

                AccountRec cash = gl.Db.Accounts.LoadRec("38.00.000");
                Assert.Equal("Ταμείο", cash.Description);
                Assert.Equal("3", cash.Degree);
                Assert.Equal(124m, cash.CreditGet(3));
                Assert.Equal(124m, gl.Db.Accounts.LoadRec("38").CreditGet(3));
                Assert.Equal(124m, gl.Db.Accounts.LoadRec("70.00").DebitGet(3));

                var lines = gl.Db.Entries.LoadMany("RCODE = '01' AND RCOUNT = 1", "LINENO", null);
                Assert.Equal(2, lines.Count);
                var first = (EntryRec)lines[0];
                Assert.True(first.WinFlag);
                Assert.Equal(new DateTime(2024, 3, 10), first.Date);
                Assert.Equal("Ταμείο", first.AcntDescription);
                Assert.Equal(124m, ((EntryRec)lines[1]).Debit);
            }
        }
    }
}
