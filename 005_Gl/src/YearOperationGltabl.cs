/*
 * Gltabl step of the year operation. When opening a year, it copies every Gltabl record into the
 * next year's database, then moves each stored period forward by one year and unlocks it; it does
 * nothing when closing.
 */
using System.Windows.Forms;
using EvriRio;

namespace Gl
{
	public class YearOperationGltabl : YearOperation
	{
		public YearOperationGltabl() : base()
		{
			this.caption = "Παράμετροι";
		}

		protected override void onRun()
		{
			if(info.IsOpeningYear)
			{
				copyRecordsBlock(currExecEnv.Gltabl, nextExecEnv.Gltabl, string.Empty, new string[] {}, true);

				// update period dates and lock flags

				var periods = GlLogic.LoadPeriods(nextExecEnv);
				foreach(GlPeriod x in periods)
				{
					// A period of 1 January to 31 January becomes the same dates one year later; a
					// date of 29 February becomes 28 February when the next year is not a leap
					// year.
					x.Start = x.Start.AddYears(1);
					x.End = x.End.AddYears(1);
					x.Locked = false;
				}
				GlLogic.SavePeriods(nextExecEnv, periods);
			}
		}
	}
}
