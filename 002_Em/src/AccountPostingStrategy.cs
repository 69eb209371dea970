/*
 * Posts one transaction amount into an account record's year-to-date totals, its per-month slots
 * and its running balance, either applying the amount or undoing it. Callers set the public fields
 * and then call Run, which reads them again on every call.
 */
using System;
using EvriRio;

namespace Em
{
    class AccountPostingStrategy
    {
        private EmDatabase database;

        //Going in
        public string Account;
        public DateTime TxnDate;
        public decimal TxnAmount;
        public bool IsXrevsi; //or Piste
        public bool UpdateAccount;
        public int AccountSign; //Basically, -1, 0 or 1. Useful for keeping reversal entries away from the account

        public AccountPostingStrategy(EmDatabase database)
        {
            this.database = database;
        }

        public void Run(bool forwards)
        {
            if (!UpdateAccount)
                return; //no account to update

            AccountRec accRec = database.Accounts.LoadRec(Account);
            if (accRec == null)
                throw new Exception("Ο λογαριασμός '" + Account + "' δεν βρέθηκε");

            // The same amount is applied when forwards is true and undone when it is false; e.g.
            // TxnAmount 100, AccountSign 1 and forwards false give a change of -100.
            int forwOrBackw = (forwards == true ? 1 : -1);
            bool isSameYear = (TxnDate.Year == database.Year.ToInteger(true));

            if (IsXrevsi)
            {
                accRec.YtdXr += TxnAmount * AccountSign * forwOrBackw;
                if (isSameYear)
                    accRec.Ypoloipa = QuarofenStr.IncreaseMonthlySum(accRec.Ypoloipa, TxnDate.Month - 1, TxnAmount * AccountSign * forwOrBackw, 2);
                accRec.Ypoloipo -= TxnAmount * AccountSign * forwOrBackw;
            }
            else
            {
                accRec.YtdPi += TxnAmount * AccountSign * forwOrBackw;
                if (isSameYear)
                    accRec.Ypoloipa = QuarofenStr.IncreaseMonthlySum(accRec.Ypoloipa, TxnDate.Month - 1 + 12, TxnAmount * AccountSign * forwOrBackw, 2);
                accRec.Ypoloipo += TxnAmount * AccountSign * forwOrBackw;
            }

            accRec.Update(new string[] { "YTDXR", "YTDPI", "YPOLOIPA", "YPOLOIPO" });
        }
    }
}
