/*
 * When opening a year, copies every Arthra record, unfiltered and unordered, from the current
 * environment into the next one; in other years it does nothing.
 */
using EvriRio;

namespace Gl
{
	public class YearOperationArthra : YearOperation
	{

		public YearOperationArthra()
		{
			caption = "Αρθρα";
		}


		protected override void onRun()
		{
			if (info.IsOpeningYear) {
				string where = string.Empty;
				string[] orderby = new string[0];
				copyRecordsBlock(currExecEnv.Arthra, nextExecEnv.Arthra, where, orderby, true);			}
		}
	}
}
