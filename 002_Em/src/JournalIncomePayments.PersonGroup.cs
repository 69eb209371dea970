/*
 * Groups records by customer code for incomes or vendor code for payments, and captions each
 * totals line with the code (or a placeholder when it is empty) and the person's Company from the
 * matching table.
 */
using EvriRio;

namespace Em
{
    partial class JournalIncomesPayments
    {
        class PersonGroup : GroupBase
        {
            public PersonGroup(EmDatabase database, bool isIncomes)
                : base(database, isIncomes, isIncomes ? "CUSTNO" : "VENDNO")
            {
            }

            protected override void getTotalsCaptions(object groupValue, ref string col1, ref string col2, ref string col3)
            {
                col1 = isIncomes ? "Σύνολα πελάτη" : "Σύνολα προμηθευτή";
                string cd = Cv.ToString(groupValue);
                col2 = (cd.Length == 0) ? "(χωρίς)" : cd;

                PersonRec p = isIncomes ? (PersonRec)database.Customers.LoadRec(cd) : (PersonRec)database.Vendors.LoadRec(cd);
                if (p != null)
                    col3 = p.Company;
            }
        }
    }
}
