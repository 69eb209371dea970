/*
 * Splits a plate's replicated canvases into printed pages, and saves or loads the plate together
 * with its canvases as FastText. PreparePagination asks each named, replicated canvas for its slot
 * collections, one per page, and deals them out so that page n gets collection n of every relation
 * that has one. The page count is the longest such list, and never less than one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriRio.PrintForms.Laser
{
    public class Plate : Printable
    {
        public Plate()
        {
        }

        public List<Pagination.PreparedPage> PreparePagination(RuntimePaintParams paintParams)
        {
            Dictionary<string, List<Pagination.ReplicatedSlotsCollection>> slotsPerRelation = new Dictionary<string, List<Pagination.ReplicatedSlotsCollection>>();
            foreach (Canvas c in this.Children)
            {
                // Canvases with no Text, or with no replication, are not paginated. Text is the
                // relation key, so two replicated canvases with the same Text make Dictionary.Add
                // throw.
                if (c.Text == null || c.Text.Length == 0 || c.Replication == Canvas.ReplicationType.None) continue;
                List<Pagination.ReplicatedSlotsCollection> slots = c.CalculatePrintingSlots(paintParams);
                if (slots == null || slots.Count == 0) continue;
                slotsPerRelation.Add(c.Text, slots);
            }

            int requiredPagesCount = 1;
            // Example: relations with 3 and 1 collections give 3 pages, and the second relation
            // appears only on page 0.
            foreach (List<Pagination.ReplicatedSlotsCollection> list in slotsPerRelation.Values)
                requiredPagesCount = Math.Max(requiredPagesCount, list.Count);

            List<Pagination.PreparedPage> pages = new List<Pagination.PreparedPage>();
            for (int pageNo = 0; pageNo < requiredPagesCount; pageNo++)
            {
                Pagination.PreparedPage page = new Pagination.PreparedPage();
                page.PlatePageNo = pageNo;
                foreach (string relName in slotsPerRelation.Keys)
                {
                    List<Pagination.ReplicatedSlotsCollection> slots = slotsPerRelation[relName];
                    if (pageNo < slots.Count)
                        page.ReplicationsPerRelation.Add(relName, slots[pageNo]);
                }
                pages.Add(page);
            }
            return pages;
        }

        public override void ToFastText(FastText ft)
        {
            base.ToFastText(ft);

            FastTextCollection canvs = new FastTextCollection();
            foreach (Printable canvas in Children)
            {
                FastText ch = new FastText();
                canvas.ToFastText(ch);
                canvs.Add(ch);
            }
            ft.Set("Canvases", canvs);
        }

        public override void FromFastText(FastText ft)
        {
            base.FromFastText(ft);

            // Existing children are dropped and each "Canvases" entry is rebuilt as a Canvas, so
            // loading replaces the children rather than merging into them.
            this.Children.Clear();
            FastTextCollection canvs = ft.GetCollection("Canvases");
            foreach (FastText c in canvs)
            {
                Canvas canv = new Canvas();
                canv.FromFastText(c);
                this.Children.Add(canv);
            }
        }
    }
}
