/*
 * Undoes repeated code-width upgrades of ARTABL inside one transaction. It drops the first
 * character of PA_CODE where the code starts with ΩΩ for PVL, AGR, SIN and SOT, and does the same
 * for each PA_PAR01 to PA_PAR30 value of HIP and HIA rows. It then applies a fixed series of
 * Artabl.RemoveTwoExtraSpaces calls. Any exception rolls the whole set back and is rethrown.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using Em;

namespace Management.Runnables
{
    class UndoMultipleArtablMigration : RunnableBase
    {
        public UndoMultipleArtablMigration(QuarofenEnvironment environment) : base(environment)
        {
            caption = "Αναίρεση πολλών αναβαθμίσεων κωδικών artabl";
            description =
@"Η επιλογή αυτή διαγράφει επιπλέον ζευγάρια χαρακτήρων που εσφαλμένα προστέθηκαν στο artbl, όταν αναβαθμιζόμασταν από κωδικούς 2 θέσεων σε 4 θέσεις (και εσφαλμένα καταλήξαμε με 6 θέσεις ή δύο Ωμέγα στους κωδικούς εισαγωγών - εξαγωγών)";
        }

        protected override void onRunBackground()
        {
            EmDatabase em = new EmDatabase(new EmEnvironment(environment), company.Id, year);
            // Returns before opening when the database does not exist, so there is nothing to
            // close.
            if (!em.DatabaseExists())
                return;
            em.OpenDatabase();
            em.Driver.BeginTransaction();
            try
            {
                // SUBSTR from position 2 removes one leading character, so a code that starts with
                // ΩΩ keeps a single leading Ω. A code with only one leading Ω does not match the
                // LIKE and is left alone.
                em.Artabl.MassUpdate("PA_CODE = SUBSTR(PA_CODE, 2)", "(PA_CODE LIKE 'ΩΩ%') AND (PIN_CODE = 'PVL' OR PIN_CODE = 'AGR' OR PIN_CODE = 'SIN' OR PIN_CODE = 'SOT')");

                for (int i = 1; i <= 30; ++i)
                {
                    // PadLeft builds the names PA_PAR01 to PA_PAR30; for i = 7 the field is
                    // PA_PAR07, and each field gets its own MassUpdate.
                    string fieldName = "PA_PAR" + i.ToString().PadLeft(2, '0');
                    em.Artabl.MassUpdate(fieldName + " = SUBSTR(" + fieldName + ", 2)", "(PIN_CODE = 'HIP' OR PIN_CODE = 'HIA') AND " + fieldName + " LIKE 'ΩΩ%'");
                }

                // These calls run one after another inside the same transaction and are committed
                // together with the updates above.
                em.Artabl.RemoveTwoExtraSpaces(14, 2, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 6, 2, "DIA", "PAR");
                em.Artabl.RemoveTwoExtraSpaces( 8,12, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 9,18, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 4,18, "PAR", "DIA");
                em.Artabl.RemoveTwoExtraSpaces( 2,18, "WNT");
                em.Artabl.RemoveTwoExtraSpaces( 9,10, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 4,10, "PAR", "DIA");
                em.Artabl.RemoveTwoExtraSpaces( 2,10, "WNT");
                em.Artabl.RemoveTwoExtraSpaces( 9, 2, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 4, 2, "PAR", "DIA");
                em.Artabl.RemoveTwoExtraSpaces( 2, 2, "WNT");
                em.Artabl.RemoveTwoExtraSpaces(10, 2, "PVL", "AGR");
                em.Artabl.RemoveTwoExtraSpaces( 5, 2, "PAR", "DIA");
                em.Artabl.RemoveTwoExtraSpaces( 3, 2, "EIS", "PLR", "ECO");
                em.Artabl.RemoveTwoExtraSpaces( 4, 2, "ATT", "COR");
                em.Artabl.RemoveTwoExtraSpaces( 4, 2, "WNT");
                em.Artabl.RemoveTwoExtraSpaces( 1, 2, "NST");
                em.Artabl.RemoveTwoExtraSpaces( 2, 2, "SLM");
                em.Artabl.RemoveTwoExtraSpaces( 6, 9, "EIS", "PLR");
                em.Artabl.RemoveTwoExtraSpaces( 3, 9, "ATT");
                em.Artabl.RemoveTwoExtraSpaces( 6, 2, "EIS", "PLR");
                em.Artabl.RemoveTwoExtraSpaces( 3, 2, "ATT");
                em.Driver.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Nothing from this run is kept after a failure; the exception then goes on to the
                // caller, and finally still closes the database.
                em.Driver.RollbackTransaction();
                throw ex;
            }
            finally
            {
                em.CloseDatabase();
            }
        }
    }
}
