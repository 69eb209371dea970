/*
 * Asks for a date range that defaults to the fiscal year, then rewrites every general-ledger entry
 * with WINFLAG '1' whose RDATE falls in that range, after GlLogic.TryGuess2014MyfData has filled
 * in its lines. Each entry is handled on its own: its lines are loaded, passed along with the
 * first line, deleted and inserted again.
 */
using Gl;
using EvriRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Management.Runnables
{
    class FindMyfDataGl2014 : RunnableBase
    {
        DateTime fromDate;
        DateTime toDate;

        public FindMyfDataGl2014(QuarofenEnvironment environment) : base(environment)
        {
            caption = "Εγγραφές ΜΥΦ από Γ.Λ.";
            description =
@"Η επιλογή αυτή μαντεύει στοιχεία των νέων Συγκεντρωτικών ΜΥΦ 2014+ στις εγγραφές της Γενικής Λογιστικής.";
        }

        protected override bool onBeforeRun(Form ownerForm)
        {
            fromDate = year.FirstDate;
            toDate = year.LastDate;

            if (!Quest.GetDates("Δώστε εύρος ημερομηνίας κινήσεων", ref fromDate, ref toDate, ownerForm))
                return false;

            return true;
        }

        protected override void onRunBackground()
        {
            GlDatabase gl = new GlDatabase(new GlEnvironment(environment), company.Id, year);
            gl.OpenDatabase();
            try
            {
                string where = "WINFLAG = '1' AND RDATE >= " + gl.Driver.FormatDate(fromDate) + " AND RDATE <= " + gl.Driver.FormatDate(toDate);
                var rks = gl.Entries.LoadIdentities(where);
                for (int i = 0; i < rks.Count; i++)
                {
                    worker.ReportProgress(i * 100 / rks.Count);
                    var rk = rks[i];
                    // An entry is identified by RCODE and RCOUNT together, and this one filter
                    // selects all of its lines both for loading and for the delete.
                    string entryWhere = "RCODE = " + gl.Driver.FormatString(Cv.ToString(rk["RCODE"])) + " AND RCOUNT = " + Cv.ToInteger(rk["RCOUNT"]);
                    var lines = new List<EntryRec>();
                    gl.Entries.LoadMany(entryWhere, null, null, lines, 0);
                    // An identity whose lines are gone is skipped, so lines[0] below always
                    // exists.
                    if (lines.Count == 0)
                        continue;
                    var entry = lines[0];
                    GlLogic.TryGuess2014MyfData(lines, entry);
                    // The delete comes after the guess and before reinsertion, so every line,
                    // changed or not, is written back.
                    gl.Entries.MassDelete(entryWhere);
                    foreach (var line in lines)
                        line.Insert();
                }
            }
            finally
            {
                gl.CloseDatabase();
            }
        }
    }
}
