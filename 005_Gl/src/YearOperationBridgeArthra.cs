/*
 * When opening a year, copies every BridgeArthra record, with no filter and no ordering, from the
 * current environment into the next one; in other years it does nothing.
 */
using EvriRio;

namespace Gl
{
	public class YearOperationBridgeArthra : YearOperation
	{

		public YearOperationBridgeArthra()
		{
			caption = "Αρθρα Γέφυρας";
		}


		protected override void onRun()
		{
			if (info.IsOpeningYear) {
				string where = string.Empty;
				string[] orderby = new string[0];
				copyRecordsBlock(currExecEnv.BridgeArthra, nextExecEnv.BridgeArthra, where, orderby, true);
			}
		}
	}
}
