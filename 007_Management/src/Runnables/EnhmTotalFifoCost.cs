/*
 * Values each item's stock on hand under FIFO and stores the result in ARINVT.TOTALCOSTFIFO.
 * fixItBackground loads the qualifying items and the posting settings of every purchase,
 * production and correction document code from ARTABL, then calls processItem once per item.
 * processItem gathers the item's lines from APTRAN, PARMAST and CORTRAN and orders them newest
 * first. It turns each line into a signed quantity and value through getItemBehavior and the
 * matching ARTABL entry, and uses up the stock quantity line by line. Any quantity left over is
 * priced from the item's ApEisAj and ApEisQty, and updateTotalFifoCost writes the total.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EvriRio;
using Em;

namespace Management.Runnables
{
    /// <summary>
    /// Recomputes ARINVT.TOTALCOSTFIFO for every plain item with positive stock, walking its
    /// purchase, production and correction lines from newest to oldest until the stock quantity is used
    /// up.
    /// </summary>
    class EnhmTotalFifoCost : RunnableBase
    {
        public EnhmTotalFifoCost(QuarofenEnvironment environment) : base(environment)
        {
            caption = "Ενημέρωση συνολικής αξίας Fifo";
            description = 
@"Με την επιλογή αυτή, ενημερώνεται η συνολική αξία Fifo, της ποσότητας που υπάρχει στην αποθήκη.";
        }

        /// <summary>
        /// Opens the Em database for the current company and year. An exception from the processing
        /// is only logged with its message and is not rethrown, so the close below is also reached
        /// after a failure.
        /// </summary>
        protected override void onRunBackground()
        {
            EmDatabase em = new EmDatabase(new EmEnvironment(environment), company.Id, year);
            em.OpenDatabase();
            try
            {
                fixItBackground(worker, em);
            }
            catch (Exception exc)
            {
                logExecutionInfo("Παρουσιάστηκε σφάλμα κατά την διαδικασία: " + exc.Message);
            }
            em.CloseDatabase();
        }

        private void fixItBackground(BackgroundWorker worker, EmDatabase em)
        {
            // Shared by the three ARTABL reader callbacks below. Each callback overwrites it with
            // the parameter string of the row it is reading, so no value carries over from one row
            // to the next.
            string papar;
            if (!em.DatabaseExists())
                return;
            //Φορτώνουμε τα στοιχεία (ΑΑ κωδικό, ποσοτήτα) των υπαρχόντων στο αρχείο ειδών κωδικών
            List<arinvtInfo> arinvtInfos = new List<arinvtInfo>();
            worker.ReportProgress(1, "Φόρτωση κωδικών ειδών (arinvt)");
            // Only items with a positive YPOL_QTY and an ITEM_TYPE that is blank after trimming
            // are loaded; no other ARINVT row is touched by this run.
            em.Driver.ExecuteQuery("SELECT ITEM, YPOL_QTY, YTDEISQTY, YTDEISAJ, APEISQTY, APEISAJ FROM ARINVT WHERE YPOL_QTY > 0 AND trim(ITEM_TYPE)=''",
                (reader) =>
                {
                    arinvtInfo info = new arinvtInfo();
                    info.ItemCode = reader.GetString(0);
                    info.ItemQty = reader.GetDecimal(1);
                    info.YdtEisQty = reader.GetDecimal(2);
                    info.YdtEisAj = reader.GetDecimal(3);
                    info.ApEisQty = reader.GetDecimal(4);
                    info.ApEisAj = reader.GetDecimal(5);

                    arinvtInfos.Add(info);
                }
            );
            logExecutionInfo("Φορτώθηκαν " + arinvtInfos.Count + " κλειδιά από το arinvt");
            // Holds one entry per ARTABL document code of type AGR, PAR or COR; processItem
            // matches every transaction line against this list by type and code.
            List<arTablEntries> allEntries = new List<arTablEntries>();
            worker.ReportProgress(1, "Φόρτωση σχετικών παραστατικών (artabl)");
            //ΠΑΡΑΣΤΑΤΙΚΑ ΑΓΟΡΩΝ
            em.Driver.ExecuteQuery("SELECT PA_CODE, PA_PAR07 FROM ARTABL WHERE PIN_CODE='AGR'",
                (reader) =>
                {
                    arTablEntries arTabl = new arTablEntries();
                    arTabl.PaType = "AGR";
                    arTabl.PaCode = reader.GetString(0);
                    papar = reader.GetString(1);

                    // For purchase documents both multipliers take their sign from PA_PAR07
                    // through QuarofenStr.Sign at position 0. The flags at positions 2 and 4
                    // decide whether quantity and value count at all, and a multiplier left at 0
                    // makes getItemBehavior return zero for that side.
                    if (QuarofenStr.Yes(papar, 2))
                    {
                        arTabl.postingInfoQty = QuarofenStr.Sign(papar, 0, 1);
                    }
                    else
                    {
                        arTabl.postingInfoQty = 0;
                    }

                    if (QuarofenStr.Yes(papar, 4))
                    {
                        arTabl.postingInfoPrice = QuarofenStr.Sign(papar, 0, 1);
                    }
                    else
                    {
                        arTabl.postingInfoPrice = 0;
                    }
                    // Purchase documents always enter the walk, while production and correction
                    // documents depend on their settings.
                    arTabl.include = true;
                    allEntries.Add(arTabl);
                }
            );
            //ΠΑΡΑΣΤΑΤΙΚΑ ΠΑΡΑΓΩΓΗΣ
            em.Driver.ExecuteQuery("SELECT PA_CODE, PA_PAR02 FROM ARTABL WHERE PIN_CODE='PAR'",
                (reader) =>
                {
                    arTablEntries arTabl = new arTablEntries();
                    arTabl.PaType = "PAR";
                    arTabl.PaCode = reader.GetString(0);
                    papar = reader.GetString(1);

                    // Production documents read the same settings from PA_PAR02, at sign position 2 and
                    // flags 4 and 6.
                    if (QuarofenStr.Yes(papar, 4))
                    {
                        arTabl.postingInfoQty = QuarofenStr.Sign(papar, 2, 1);
                    }
                    else
                    {
                        arTabl.postingInfoQty = 0;
                    }

                    if (QuarofenStr.Yes(papar, 6))
                    {
                        arTabl.postingInfoPrice = QuarofenStr.Sign(papar, 2, 1);
                    }
                    else
                    {
                        arTabl.postingInfoPrice = 0;
                    }
                    // A production document enters the walk only when the first character of its
                    // setting is I, in Latin or Greek, upper or lower case.
                    arTabl.include = QuarofenStr.CharClass(papar, 0, "IiΙι");

                    allEntries.Add(arTabl);
                }
            );
            //ΠΑΡΑΣΤΑΤΙΚΑ ΔΙΟΡΘΩΣΕΩΝ
            em.Driver.ExecuteQuery("SELECT PA_CODE, PA_PAR01, PA_PAR02 FROM ARTABL WHERE PIN_CODE='COR'",
                (reader) =>
                {
                    arTablEntries arTabl = new arTablEntries();
                    arTabl.PaType = "COR";
                    arTabl.PaCode = reader.GetString(0);
                    papar = reader.GetString(1);
                    // A correction code whose PA_PAR01 passes QuarofenStr.Yes is kept out of the
                    // walk, with both multipliers at 0. Otherwise its PA_PAR02 is read exactly as
                    // for production documents.
                    if (QuarofenStr.Yes(papar))
                    {
                        arTabl.postingInfoQty = 0;
                        arTabl.postingInfoPrice = 0;
                        arTabl.include = false;
                    }
                    else
                    {
                        papar = reader.GetString(2);
                        if (QuarofenStr.Yes(papar, 4))
                        {
                            arTabl.postingInfoQty = QuarofenStr.Sign(papar, 2, 1);
                        }
                        else
                        {
                            arTabl.postingInfoQty = 0;
                        }

                        if (QuarofenStr.Yes(papar, 6))
                        {
                            arTabl.postingInfoPrice = QuarofenStr.Sign(papar, 2, 1);
                        }
                        else
                        {
                            arTabl.postingInfoPrice = 0;
                        }
                        arTabl.include = QuarofenStr.CharClass(papar, 0, "IiΙι");
                    }

                    allEntries.Add(arTabl);
                }
            );
            worker.ReportProgress(2, "Φόρτωση σχετικών παραστατικών (artabl)");
            logExecutionInfo("Φορτώθηκαν " + allEntries.Count + " κλειδιά από το artabl");
            //Ξεκινάμε τον έλεγχο για κάθε κωδικό
            int div1 = arinvtInfos.Count() / 98;
            int innerCounter = 0;
            int outerCounter = 2;
            foreach (arinvtInfo pInfo in arinvtInfos)
            {
                innerCounter++;
                if (innerCounter > div1)
                {
                    outerCounter++;
                    innerCounter = 0;
                    worker.ReportProgress(outerCounter, "Επεξεργασία στοιχείων");
                }
                processItem(pInfo, allEntries, worker, em);
            }
        }

        /// <summary>
        /// Computes and stores the FIFO value of one item. It reads the item's lines from all three
        /// transaction tables into one list, sorts them by timestamp string in descending order and
        /// values the stock quantity from the newest line backwards.
        /// </summary>
        private void processItem(arinvtInfo pinfo, List<arTablEntries> allEnt, BackgroundWorker worker, EmDatabase em)
        {
            logExecutionInfo("Υπολογισμός Fifo Είδους: "+pinfo.ItemCode);

            //Φορτώνουμε τα στοιχεία των διαφόρων παραστατικών (συνολική ποσότητα, συνολική αξία - ποσό)
            List<fifoEntries> FifoE = new List<fifoEntries>();
            // The item code is quoted with FormatString before it is placed in the SQL text; the
            // PARMAST and CORTRAN queries below do the same.
            String sqlStat = "SELECT INVCODE, QTY, EXTPRICE, INVDTE FROM APTRAN WHERE ITEM=" + em.Driver.FormatString(pinfo.ItemCode);
            em.Driver.ExecuteQuery(sqlStat,
                (reader) =>
                {
                    fifoEntries fEn = new fifoEntries();
                    fEn.type = "AGR";
                    fEn.invCode = reader.GetString(0);
                    fEn.qty = reader.GetDecimal(1);
                    fEn.extPrice = reader.GetDecimal(2);
                    DateTime dt = reader.GetDateTime(3);
                    fEn.invDate = dt.ToString("yyyyMMddHHmmss"); //Προετοιμάζουμε την ημ/νια/ώρα για sorting στο DESC
                    FifoE.Add(fEn);
                }
            );

            sqlStat = "SELECT INVCODE, PAR_QTY, PAR_EXTPRICE, INVDTE FROM PARMAST WHERE PAR_ITEM=" + em.Driver.FormatString(pinfo.ItemCode);
            em.Driver.ExecuteQuery(sqlStat,
                (reader) =>
                {
                    fifoEntries fEn = new fifoEntries();
                    fEn.type = "PAR";
                    fEn.invCode = reader.GetString(0);
                    fEn.qty = reader.GetDecimal(1);
                    fEn.extPrice = reader.GetDecimal(2);
                    DateTime dt = reader.GetDateTime(3);
                    fEn.invDate = dt.ToString("yyyyMMddHHmmss"); //Προετοιμάζουμε την ημ/νια/ώρα για sorting στο DESC
                    FifoE.Add(fEn);
                }
            );

            sqlStat = "SELECT INVCODE, QTY, EXTPRICE, INVDTE FROM CORTRAN WHERE ITEM=" + em.Driver.FormatString(pinfo.ItemCode);
            em.Driver.ExecuteQuery(sqlStat,
                (reader) =>
                {
                    fifoEntries fEn = new fifoEntries();
                    fEn.type = "COR";
                    fEn.invCode = reader.GetString(0);
                    fEn.qty = reader.GetDecimal(1);
                    fEn.extPrice = reader.GetDecimal(2);
                    DateTime dt = reader.GetDateTime(3);
                    fEn.invDate = dt.ToString("yyyyMMddHHmmss"); //Προετοιμάζουμε την ημ/νια/ώρα για sorting στο DESC
                    FifoE.Add(fEn);
                }
            );
            //Ταξινομούμε φθίνουσα τα αποτελέσματα
            List<fifoEntries> ordList = FifoE.OrderByDescending(x => x.invDate).ToList<fifoEntries>();
            //Διαβάζουμε τα αποτελέσματα (το πεδίο που μας νοιάζει π.χ. PA_PAR07) επηδή αλλάζουν από παρ.σε παρ.
            //Ενώ διαβάζουμε, συμπληρώνουμε μέχρι να φτάσουμε στην τροφοδοσία από το απογραφικό (perifora parousas), με στοιχεία από απογραφικό.

            decimal tExtPrice; //Συνολική αξία που θα ενημερωθεί στο ΑΒ στοίχειο
            tExtPrice = decimal.Zero;
            decimal tmpQty;
            tmpQty = pinfo.ItemQty;
            decimal priceEx;
            // OrderByDescending is stable, so lines with the same timestamp keep their load order:
            // purchases, then production, then corrections. tmpQty is the stock still to be
            // valued. It stays positive inside the loop, because it is only reduced by a smaller
            // quantity or set to zero just before the break.
            foreach (fifoEntries f in ordList)
            {
                bool found = false;
                arTablEntries arTabl = new arTablEntries();
                // This is a linear search in which the first entry with the same type and code
                // wins. A line with no matching entry, or whose entry has include false, is
                // skipped and uses up no quantity.
                foreach (arTablEntries at in allEnt)
                {
                    if (at.PaType == f.type && at.PaCode == f.invCode)
                    {
                        found = true;
                        arTabl = at;
                        break;
                    }
                }
                if (found)
                {
                    if (arTabl.include)
                    {
                        itemBehavior iB = getItemBehavior(f.qty, f.extPrice, arTabl);
                        // A line smaller than the remaining quantity is taken whole; otherwise
                        // only the remaining quantity is taken, at the line's unit price, and the
                        // walk ends. Example: with stock 10, a newest line of 4 units for 40
                        // leaves 6 units and a total of 40. A next line of 8 units for 96 has a
                        // unit price of 12 and adds 12 × 6 = 72, for a total of 112.
                        if (iB.qty < tmpQty)
                        {
                            // A negative signed quantity also lands here, so it raises the
                            // remaining quantity while its signed value is added to the total.
                            tExtPrice = tExtPrice + iB.extPrice;
                            tmpQty = tmpQty - iB.qty;
                        }
                        else
                        {
                            if (iB.qty != decimal.Zero)
                            {
                                priceEx = iB.extPrice / iB.qty;
                            }
                            else
                            {
                                priceEx = decimal.Zero;
                            }
                            tExtPrice = tExtPrice + (priceEx * tmpQty);
                            tmpQty = decimal.Zero;
                            break;
                        }
                    }
                }
            }
            // Stock not covered by the lines is priced at ApEisAj / ApEisQty. When ApEisQty is
            // zero the remainder adds nothing, and the total reflects the lines only.
            if (tmpQty > decimal.Zero)
            {//Απ'το απογραφικό
                if (pinfo.ApEisQty != decimal.Zero)
                {
                    priceEx = pinfo.ApEisAj / pinfo.ApEisQty;
                    tExtPrice = tExtPrice + (priceEx * tmpQty);
                }
            }
            // The write happens for every processed item, so a total of zero is stored too, for
            // example when no line qualifies and ApEisQty is zero.
            updateTotalFifoCost(pinfo.ItemCode, tExtPrice, em);

            logExecutionInfo("");
        }

        /// <summary>
        /// Writes the total back to ARINVT for this one item. The decimal goes through Cv.ToString
        /// and then FormatString, the same quoting that the item code gets in the WHERE clause.
        /// </summary>
        private void updateTotalFifoCost(String item, decimal totalFifoC, EmDatabase em)
        {
            String val = em.Driver.FormatString(Cv.ToString(totalFifoC));
            String sql = "UPDATE ARINVT SET TOTALCOSTFIFO=" + val + " WHERE ITEM=" + em.Driver.FormatString(item);
            em.Driver.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// One qualifying ARINVT row: ItemQty is the stock to value, and ApEisQty with ApEisAj
        /// price any part of it that the transaction lines do not cover.
        /// </summary>
        private class arinvtInfo
        {//Δεν χρειαζόμαστε το όνομα του είδους, μόνον την υπάρχουσα ποσότητα στην αποθήκη
            public String ItemCode;
            public decimal ItemQty;

            public decimal ApEisQty;
            public decimal ApEisAj;
            public decimal YdtEisQty;
            public decimal YdtEisAj;
        }

        /// <summary>
        /// Posting settings of one document code. postingInfoQty and postingInfoPrice are the
        /// multipliers read through QuarofenStr.Sign, or 0 when the matching flag is off, and
        /// include decides whether the code's lines join the walk.
        /// </summary>
        private class arTablEntries
        {
            public String PaType;
            public String PaCode;
            public int postingInfoQty;
            public int postingInfoPrice;
            public bool include;
        }
        /// <summary>
        /// One transaction line of the item. type is AGR, PAR or COR according to its source table,
        /// and invDate is INVDTE as yyyyMMddHHmmss text, whose string order matches time order.
        /// </summary>
        private class fifoEntries
        {
            public String type;
            public String invCode;
            public decimal qty;
            public decimal extPrice;
            public String invDate;
        }

        /// <summary>
        /// Applies a document's multipliers to a raw line: a quantity of 5 with postingInfoQty -1
        /// becomes -5, and any side whose multiplier is 0 becomes zero.
        /// </summary>
        private itemBehavior getItemBehavior(decimal tQty, decimal tExtPrice, arTablEntries atEn)
        {
            return new itemBehavior
            {
                qty = tQty * atEn.postingInfoQty,
                extPrice = tExtPrice * atEn.postingInfoPrice,
                include = atEn.include
            };
        }

        private class itemBehavior
        {
            public decimal qty;
            public decimal extPrice;
            public bool include;
        }
    }
}
