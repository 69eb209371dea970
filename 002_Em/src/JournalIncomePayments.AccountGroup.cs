/*
 * Groups report records by their ACNTNO value and builds each account's totals caption from a
 * fixed label, the account code (or a placeholder when the code is empty) and the account's
 * Company when the record loads.
 */
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class AccountGroup : GroupBase
        {
            public AccountGroup(EmDatabase database, bool isIncomes)
                : base(database, isIncomes, "ACNTNO")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = "Σύνολα λογαριασμού";
                string cd = Cv.ToString(groupValue);
                col2 = (cd.Length == 0) ? "(χωρίς)" : cd;

                AccountRec account = database.Accounts.LoadRec(cd);
                if (account != null)
                    col3 = account.Company;
            }
        }
    }
}
