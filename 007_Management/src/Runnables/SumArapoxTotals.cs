/*
 * Recomputes each item's stock totals as the sum of its per-storage rows. For every item it clears
 * the quantity and value totals and the four packed monthly strings. It then adds in each
 * ItemStorageRec whose ITEM equals the item code and updates the item. All items are rewritten in
 * one transaction, committed only after the last item. An exception rolls the transaction back and
 * is rethrown, so no item change is kept.
 */
using Em;
using EvriRio;

namespace Management.Runnables {
    class SumArapoxTotals : RunnableBase {
        /// <summary>
        /// Set at the start of each background run and used only there.
        /// </summary>
        private EmDatabase emDatabase;

        public SumArapoxTotals(QuarofenEnvironment environment)
            : base(environment) {
            this.caption="Αθροισμα υπολοίπων αποθ.χώρων στο είδος";
            this.description="Η επιλογή αυτή αθροίζει την απογραφή και τα υπόλοιπα από τους αποθηκευτικούς χώρους (arapox) και τα αποθηκεύει στο αρχείο αποθήκης (arinvt)";
        }

        #region " background "
        protected override void onRunBackground() {
            emDatabase=new EmDatabase(new EmEnvironment(environment),company.Id,year);
            emDatabase.OpenDatabase(false);
            emDatabase.Driver.BeginTransaction();
            try {
                // A null condition and null order load every item key. The count feeds the
                // progress formula, which is never reached when there are no items.
                var ids=emDatabase.Items.LoadIdentities(null,null);
                int count=0;
                foreach(var id in ids) {
                    worker.ReportProgress((count++)*100/ids.Count,Cv.ToString(id["ITEM"]));
                    ItemRec item=(ItemRec)emDatabase.Items.LoadRec(id);
                    // Totals are zeroed first, so a rerun gives the same result instead of adding
                    // onto the previous sums. An item with no storage rows ends with all these
                    // totals zero and the strings empty.
                    item.ApAutoQty=decimal.Zero;
                    item.ApAutoAj=decimal.Zero;
                    item.ApEisQty=decimal.Zero;
                    item.ApEisAj=decimal.Zero;
                    item.ApExQty=decimal.Zero;
                    item.ApExAj=decimal.Zero;
                    item.YtdEisQty=decimal.Zero;
                    item.YtdEisAj=decimal.Zero;
                    item.YtdExQty=decimal.Zero;
                    item.YtdExAj=decimal.Zero;

                    item.IstorikoQtys=string.Empty;
                    item.IstorikoValues=string.Empty;
                    item.YpoloipaQtys=string.Empty;
                    item.YpoloipaValues=string.Empty;

                    item.CLianQty=decimal.Zero;
                    item.CLianAj=decimal.Zero;
                    item.CXondrQty=decimal.Zero;
                    item.CXondrAj=decimal.Zero;
                    item.VLianQty=decimal.Zero;
                    item.VLianAj=decimal.Zero;
                    item.VXondrQty=decimal.Zero;
                    item.VXondrAj=decimal.Zero;

                    // Storage rows are matched by the item code, escaped through the driver's
                    // FormatString.
                    foreach(ItemStorageRec itemStorage in emDatabase.ItemStorages.LoadMany("ITEM = "+emDatabase.Driver.FormatString(item.Item))) {
                        item.ApAutoQty+=itemStorage.ApAutoQty;
                        item.ApAutoAj+=itemStorage.ApAutoAj;
                        item.ApEisQty+=itemStorage.ApEisQty;
                        item.ApEisAj+=itemStorage.ApEisAj;
                        item.ApExQty+=itemStorage.ApExQty;
                        item.ApExAj+=itemStorage.ApExAj;
                        item.YtdEisQty+=itemStorage.YtdEisQty;
                        item.YtdEisAj+=itemStorage.YtdEisAj;
                        item.YtdExQty+=itemStorage.YtdExQty;
                        item.YtdExAj+=itemStorage.YtdExAj;
                        // The 24 monthly slots are merged one at a time: each slot read from the
                        // storage string is added into the same slot of the item string. The last
                        // argument is 3 for the Istoriko strings and 2 for the Ypoloipa strings.
                        for(int month=0;month<24;++month) {
                            item.IstorikoQtys=QuarofenStr.IncreaseMonthlySum(item.IstorikoQtys,month,QuarofenStr.GetMonthlySum(itemStorage.IstorikoQtys,month),3);
                            item.IstorikoValues=QuarofenStr.IncreaseMonthlySum(item.IstorikoValues,month,QuarofenStr.GetMonthlySum(itemStorage.IstorikoValues,month),3);
                            item.YpoloipaQtys=QuarofenStr.IncreaseMonthlySum(item.YpoloipaQtys,month,QuarofenStr.GetMonthlySum(itemStorage.YpoloipaQtys,month),2);
                            item.YpoloipaValues=QuarofenStr.IncreaseMonthlySum(item.YpoloipaValues,month,QuarofenStr.GetMonthlySum(itemStorage.YpoloipaValues,month),2);
                        }
                        item.CLianQty+=itemStorage.CLianQty;
                        item.CLianAj+=itemStorage.CLianAj;
                        item.CXondrQty+=itemStorage.CXondrQty;
                        item.CXondrAj+=itemStorage.CXondrAj;
                        item.VLianQty+=itemStorage.VLianQty;
                        item.VLianAj+=itemStorage.VLianAj;
                        item.VXondrQty+=itemStorage.VXondrQty;
                        item.VXondrAj+=itemStorage.VXondrAj;
                    }

                    // Each item is written as soon as its sums are complete, inside the still-open
                    // transaction.
                    item.Update();
                }
            } catch(System.Exception e) {
                emDatabase.Driver.RollbackTransaction();
                throw e;
            }

            // Commit and close run only when every item succeeded.
            emDatabase.Driver.CommitTransaction();
            emDatabase.CloseDatabase();
        }
        #endregion
    }
}
