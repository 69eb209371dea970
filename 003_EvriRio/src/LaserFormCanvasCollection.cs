/*
 * Keeps the canvases of a form in an ordered list, saves and restores them as a
 * FastTextCollection, and forwards painting, runtime reset and selection to each canvas. List
 * order is also the stacking order: later canvases paint over earlier ones, and both the location
 * search and TopMost treat the last canvas as topmost.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvriRio
{
    /// <summary>
    /// Collection class for laser form canvases.
    /// </summary>
    public class LaserFormCanvasCollection : System.Collections.CollectionBase
    {

        public void Add(LaserFormCanvas item)
        {
            this.List.Add(item);
        }

        public LaserFormCanvas this[int index]
        {
            get { return ((LaserFormCanvas)this.List[index]); }
        }

        public bool Contains(LaserFormCanvas item)
        {
            return this.List.Contains(item);
        }

        public void Remove(LaserFormCanvas item)
        {
            this.List.Remove(item);
        }

        public int IndexOf(LaserFormCanvas item)
        {
            return this.List.IndexOf(item);
        }

        public void Insert(int index, LaserFormCanvas item)
        {
            this.List.Insert(index, item);
        }




        #region Conversion

        public FastTextCollection ToFastTextCollection()
        {
            FastTextCollection ret = new FastTextCollection();

            foreach (LaserFormCanvas c in this)
            {
                ret.Add(c.ToFastText());
            }

            return ret;
        }

        public void FromFastTextCollection(FastTextCollection col)
        {
            // Clears the list first, so loading replaces the existing canvases instead of
            // appending to them.
            this.List.Clear();

            foreach (FastText ft in col)
            {
                LaserFormCanvas elem = new LaserFormCanvas();

                elem.FromFastText(ft);

                this.Add(elem);
            }
        }

        #endregion




        #region Painting

        public void PaintOn(Graphics g, SizeF pageOffset, Font baseFont, IModel macrosValues, double zoomFactor, LaserForm form, bool designMode, bool testMode, int firstLabelNo, int labelsPerRecord)
    	{
    		// Paints in list order, so later canvases overdraw earlier ones. Every canvas receives
    		// the same firstLabelNo and labelsPerRecord.
    		foreach (object o in this)
    		{
    			LaserFormCanvas canvas = (LaserFormCanvas)o;
    			
    			canvas.PaintOn(g, pageOffset, baseFont, macrosValues, zoomFactor, form, designMode, testMode, firstLabelNo, labelsPerRecord);
    		}
    	}

        #endregion




        #region Mouse

        /// <summary>
		/// Find item that is topmost at the specified point or return null.
		/// </summary>
		/// <param name="x_mm">Point in designer space but in unzoomed/MM.</param>
		/// <param name="y_mm">Point in designer space but in unzoomed/MM.</param>
		/// <returns></returns>
        public LaserFormCanvas FindByLocation(double x_mm, double y_mm, double outer_allowance_mm)
        {
            // Searches from the end, so the canvas painted last, on top, wins where canvases
            // overlap.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].IsInArea(x_mm, y_mm, outer_allowance_mm))
                    return this[i];
            }

            return null;
        }

		public void SortByYandX()
		{
			// Sorts the inner list directly, top to bottom and then left to right.
			this.InnerList.Sort(new LaserFormCanvasYXComparer());
		}

        public LaserFormCanvas TopMost
        {
            get
            {
                if (Count == 0)
                    return null;

                return this[this.Count - 1];
            }
        }

        #endregion




        #region Generation


        /// <summary>
        /// Resets runtime counters of all canvases.
        /// </summary>
        public void ResetRuntimeNumbers()
        {
            foreach (object o in this)
            {
                LaserFormCanvas c = (LaserFormCanvas)o;

                c.ResetRuntimeNumbers();
            }
        }

        #endregion




        #region Runtime

        /// <summary>
        /// Sets the flag on every canvas at once, for example to select or deselect all of them in
        /// the designer.
        /// </summary>
        public void SetRuntimeSelected(bool selected)
        {
            foreach (LaserFormCanvas c in this.List)
            {
                c.Runtime_Selected = selected;
            }
        }

        #endregion

    }
}
