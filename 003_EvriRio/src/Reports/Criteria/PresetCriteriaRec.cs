/*
 * Gives typed access to a preset record's DOMAIN, CAPTION, LASTUSED and CONTENT columns, the same
 * columns the criteria form reads and writes by name. Each property reads or writes one column
 * through the base Record helpers.
 */
using System;

using EvriRio.DAL;

namespace EvriRio.Reports.Criteria
{
    public class PresetCriteriaRec : Record
    {
        public PresetCriteriaRec(Table table)
            : base(table)
        {
        }

        public string Domain
        {
            get { return strField("DOMAIN"); }
            set { setField("DOMAIN", value); }
        }

        public string Caption
        {
            get { return strField("CAPTION"); }
            set { setField("CAPTION", value); }
        }

        public DateTime LastUsed
        {
            get { return dateField("LASTUSED"); }
            set { setField("LASTUSED", value); }
        }

        public string Content
        {
            get { return strField("CONTENT"); }
            set { setField("CONTENT", value); }
        }
    }
}
