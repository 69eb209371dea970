/*
 * A subtable whose parameters are howMany journal entry parameters numbered from 1, all sharing
 * the same invoice code and invoice code filter; zero or less adds none.
 */
using System;

namespace EvriRio.SubTables
{
    public class GenericJournalSubTable : SubTable
    {
        public GenericJournalSubTable(TableWithSubtables owner, Enum pinValue, string code, string title, int howMany, 
                                      string invoiceCode, string invoiceTitle, string invoiceCodeFilter)
            : base(owner, pinValue, code, title)
        {
            for (int n = 1; n <= howMany; n++)
            {
                this.Pars.Add(new Pars.JournalEntryPar(n, invoiceCode, invoiceCodeFilter));
            }
        }

    } // class
} // namespace
