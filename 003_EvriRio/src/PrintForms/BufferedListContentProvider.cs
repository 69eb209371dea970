/*
 * Presents a list of records as numbered print slots: first a run of empty slots, then each record
 * repeated recordRepetition times in a row, each record wrapped in its own
 * BufferedContentProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriRio.PrintForms
{
    public class BufferedListContentProvider : IContentListProvider
    {
        private int slotsToSkip;
        private List<BufferedContentProvider> providers = new List<BufferedContentProvider>();
        private int recordRepetition = 1;

        public BufferedListContentProvider(List<PrintFormMacros> records, int recordRepetition=1, int slotsToSkip=0)
        {
            foreach (PrintFormMacros record in records)
                providers.Add(new BufferedContentProvider(record));
            this.recordRepetition = recordRepetition;
            this.slotsToSkip = slotsToSkip;
        }

        public int SlotCount
        {
            get { return slotsToSkip + providers.Count * recordRepetition; }
        }

        public IContentProvider GetContentProvider(int slotNo)
        {
            if (slotNo < slotsToSkip) return null;
            // Example with 2 skipped slots, repetition 3 and 2 records: SlotCount is 8, slots 0
            // and 1 give null, and slot 5 maps to (5 - 2) / 3 = 1, the second record.
            int slot = (slotNo - slotsToSkip) / recordRepetition;
            if (slot < 0 || slot >= providers.Count) return null;
            return providers[slot];
        }
    }
}
