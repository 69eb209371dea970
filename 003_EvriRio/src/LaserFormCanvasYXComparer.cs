/*
 * Orders canvases by TopMM and then by LeftMM for SortByYandX; canvases at exactly the same
 * position compare as 0.
 */
using System.Collections.Generic;

namespace EvriRio
{
	/// <summary>
	/// Compares Y first, then X.
	/// </summary>
	public class LaserFormCanvasYXComparer : System.Collections.IComparer
	{
	
		public int Compare(object x, object y)
		{
			LaserFormCanvas temp1 = (LaserFormCanvas)x;
			LaserFormCanvas temp2 = (LaserFormCanvas)y;

            if (temp1.TopMM > temp2.TopMM)
                return 1;

            if (temp1.TopMM < temp2.TopMM)
                return -1;

            if (temp1.LeftMM > temp2.LeftMM)
                return 1;

            if (temp1.LeftMM < temp2.LeftMM)
                return -1;

            return 0;
		}
	}
}
