/*
 * When a year is opened, deletes the next year's settings and then copies the current year's
 * settings into it.
 */
namespace Em
{
    public class YearOperationSettings : YearOperation
    {
        public YearOperationSettings()
        {
            caption = "Ρυθμίσεις";
        }

        protected override void onRun()
        {
            if (info.IsOpeningYear)
            {
                nextEmDatabase.Settings.MassDelete(null);
                copyRecordsBlock(currEmDatabase.Settings, nextEmDatabase.Settings, null, null, true);
            }
        }
    }
}
