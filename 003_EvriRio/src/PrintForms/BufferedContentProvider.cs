/*
 * Wraps one PrintFormMacros record as an IContentProvider that looks up each macro by name and
 * returns its value. It can also carry one named list of child records, held as a
 * BufferedListContentProvider. The page number, the page count and the Original text are plain
 * settable values that renderers read back.
 */
using System;
using System.Collections.Generic;

namespace EvriRio.PrintForms
{
    public class BufferedContentProvider : IContentProvider
    {
        PrintFormMacros record;
        /// <summary>
        /// When built through the constructors, this holds at most one entry, keyed by the relation
        /// name that was passed in.
        /// </summary>
        Dictionary<string, BufferedListContentProvider> relatedLists = new Dictionary<string, BufferedListContentProvider>();
        int pageNo = 1;
        int pagesCount = 1;
        string original = "ΠΡΩΤΟΤΥΠΟ";

        public BufferedContentProvider(PrintFormMacros record) : this(record, null, null, 1, 0)
        {
        }

        /// <summary>
        /// The list is created only when both relationName and relatedRecords are non-null.
        /// recordRepetition and firstPrintSlot_zeroBased are passed straight to it as its
        /// repetition count and its count of skipped leading slots.
        /// </summary>
        public BufferedContentProvider(PrintFormMacros record, string relationName, List<PrintFormMacros> relatedRecords, int recordRepetition, int firstPrintSlot_zeroBased)
        {
            this.record = record;
            if (relationName != null && relatedRecords != null)
                relatedLists.Add(relationName, new BufferedListContentProvider(relatedRecords, recordRepetition, firstPrintSlot_zeroBased));
        }

        public PrintFormMacros Record
        {
            get { return record; }
        }

        public Dictionary<string, BufferedListContentProvider> RelatedLists
        {
            get { return relatedLists; }
        }

        public int PageNo
        {
            get
            {
                return pageNo;
            }
            set
            {
                pageNo = value;
            }
        }

        public int PagesCount
        {
            get
            {
                return pagesCount;
            }
            set
            {
                pagesCount = value;
            }
        }

        public string Original
        {
            get
            {
                return original;
            }
            set
            {
                original = value;
            }
        }

        public object GetValue(string varname)
        {
            // A null record and an unknown macro name both give null rather than throwing.
            if (record == null) return null;
            PrintFormMacro m = record[varname];
            if (m == null) return null;
            return m.Value;
        }

        public IContentListProvider GetRelatedList(string relationName)
        {
            // Names are compared lower-cased, so asking for "Lines" finds a list registered as
            // "lines".
            foreach (string name in relatedLists.Keys)
                if (name.ToLower() == relationName.ToLower())
                    return relatedLists[name];
            return null;
        }
    }
}
