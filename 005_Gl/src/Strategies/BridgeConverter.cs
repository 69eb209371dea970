/*
 * Turns a bridge record's serialized content into general-ledger entry lines by expanding article
 * templates. GenerateEntryRecs takes the article lines given to the constructor or loads them by
 * the content's InvCodeArthroCode, and the first line's Domain picks a builder that fills a macro
 * table from the content and its Lines. Builders pass that table to createSingleTxnBridgeEntries,
 * which expands each article line with parseBridgeAthroLine and sums amounts per account through
 * mergeBridgeGlEntryLine into a shared list. That list is then stamped with header fields and
 * rounded, balance-checked for domains 1 and 2, and its first line gets the Myf data and WinFlag.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using EvriRio;
using EvriRio.SubTables;

namespace Gl.Strategies {
    public class BridgeConverter {
        GlDatabase database;
        BridgeRec bridgeRec;
        /// <summary>
        /// Unserialized once in the constructor and read by every builder and by the balance check;
        /// it is left unpopulated when bridgeRec is null.
        /// </summary>
        FastText bridgeContent;
        /// <summary>
        /// When non-null, these lines are used instead of loading the article lines from
        /// database.BridgeArthra in GenerateEntryRecs.
        /// </summary>
        IList<BridgeArthroRec> specifiedArthroRecs;

        public BridgeConverter(GlDatabase database, BridgeRec bridgeRec, IList<BridgeArthroRec> specifiedArthroRecs = null) {
            this.database = database;
            this.bridgeRec = bridgeRec;
            this.specifiedArthroRecs = specifiedArthroRecs;

            bridgeContent = new FastText();
            if (bridgeRec != null) {
                bridgeContent.Unserialize(bridgeRec.Content);
            }
        }

        /// <summary>
        /// Every failure surfaces as an Exception carrying a Greek message, raised either directly
        /// here or from the error out-value a builder returns.
        /// </summary>
        public List<EntryRec> GenerateEntryRecs() {

            List<BridgeArthroRec> arthroRecs = null;
            if (specifiedArthroRecs != null) {
                // The supplied lines are copied into a List; an empty supplied list is rejected
                // instead of falling back to the database lookup.
                arthroRecs = new List<BridgeArthroRec>();
                arthroRecs.AddRange(specifiedArthroRecs);
                if (arthroRecs.Count == 0) {
                    throw new Exception("Δεν υπάρχουν γραμμές στο άρθρο γεφύρωσης");
                }
            }
            else {
                // Without supplied lines, the article code comes from the bridge content; an empty
                // code, or a code that loads no lines, throws.
                string selectedArthroCode = bridgeContent.Get("InvCodeArthroCode", string.Empty);
                if (selectedArthroCode.Length == 0) {
                    throw new Exception("Η εγγραφή δεν ορίζει άρθρο γεφύρωσης");
                }
                arthroRecs = new List<BridgeArthroRec>();
                database.BridgeArthra.LoadArthroRecs(selectedArthroCode, arthroRecs);
                if (arthroRecs.Count == 0) {
                    throw new Exception("Το άρθρο γεφύρωσης '" + selectedArthroCode + "' δεν βρέθηκε");
                }
            }

            if (arthroRecs.Count == 0) {
                return new List<EntryRec>();
            }

            List<EntryRec> glEntryRecs = new List<EntryRec>();

            DateTime invDate;
            string error;

            // Only the first article line's Domain chooses the builder. Domains 1 and 2 call
            // createSalePurchBridgeEntries with isSales true and false; domains 3, 4 and 5 call
            // createIncomePaymentAxiogrBridgeEntries with the flag pairs (true, false), (false,
            // true) and (false, false); domain 6 calls createEcoTxnBridgeEntries; any other value
            // throws.
            int domain = arthroRecs[0].Domain;
            if (domain == 1) {
                if (!this.createSalePurchBridgeEntries(arthroRecs, true, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else if (domain == 2) {
                if (!this.createSalePurchBridgeEntries(arthroRecs, false, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else if (domain == 3) {
                if (!this.createIncomePaymentAxiogrBridgeEntries(arthroRecs, true, false, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else if (domain == 4) {
                if (!this.createIncomePaymentAxiogrBridgeEntries(arthroRecs, false, true, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else if (domain == 5) {
                if (!this.createIncomePaymentAxiogrBridgeEntries(arthroRecs, false, false, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else if (domain == 6) {
                if (!this.createEcoTxnBridgeEntries(arthroRecs, glEntryRecs, out invDate, out error)) {
                    throw new Exception(error);
                }
            }
            else {
                throw new Exception("Ο τύπος άρθρου '" + domain + "' δεν υποστηρίζεται");
            }

            // Header fields are stamped on every produced line: the builder's date, the bridge
            // record's two captions joined by a space, and the first article line's code and
            // description. Debit and credit are rounded to two decimals only here, after merging,
            // so each account's accumulated sum is rounded once.
            foreach (EntryRec entryRec in glEntryRecs) {
                entryRec.Date = invDate;
                entryRec.Parastatiko = this.bridgeRec.ClassCaption + " " + this.bridgeRec.EntryCaption;
                entryRec.Remark = this.bridgeRec.ExtraInfo;
                entryRec.Code = arthroRecs[0].TxnCode;
                entryRec.Description = arthroRecs[0].TxnDesc;
                // WinFlag is cleared on every line here and set again on the first line only at
                // the end.
                entryRec.WinFlag = false;
                entryRec.Debit = QuarofenMath.Round(entryRec.Debit, 2);
                entryRec.Credit = QuarofenMath.Round(entryRec.Credit, 2);
            }

            // The balance check runs after rounding, so it compares the rounded sums with INVAMT.
            if (domain == 1 || domain == 2) {
                // Categories 1 and 2 need accurate check against invoice amount because of discount lines
                this.checkProducedEntryBalance(glEntryRecs);
            }

            // Only the first line receives the Myf fields, taken from the first article line and
            // from the bridge content.
            if (glEntryRecs.Count > 0) {
                this.acquireMyfData(arthroRecs[0], glEntryRecs[0]);
            }

            // Set after the rounding loop has cleared WinFlag on every line, so only index 0, the
            // first account produced, ends up flagged.
            if (glEntryRecs.Count > 0) {
                glEntryRecs[0].WinFlag = true;
            }

            return glEntryRecs;

        }

        /// <summary>
        /// Lists the account macro names per domain; they match the account keys each domain's
        /// builder puts into its macro table, and an unknown domain gets an empty array.
        /// </summary>
        public static string[] GetBridgeAccountMacroNames(int domain) {
            string[] result = new string[0];
            if (domain == 1) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΠΕΛ", "ΠΡ.ΛΟΓ.ΠΕΛ", "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΛΟΓ.ΠΩΛ.ΕΙΔΟΥΣ", "ΚΩΔ.ΓΕΦ.ΦΠΑ" };
            }
            else if (domain == 2) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΠΡΟΜ", "ΠΡ.ΛΟΓ.ΠΡΟΜ", "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΛΟΓ.ΑΓΟΡ.ΕΙΔΟΥΣ", "ΚΩΔ.ΓΕΦ.ΦΠΑ" };
            }
            else if (domain == 3) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΠΕΛ", "ΠΡ.ΛΟΓ.ΠΕΛ", "ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ", "ΠΡ.ΛΟΓ.ΛΟΓΣΜ", "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΚΩΔ.ΓΕΦ.ΤΥΠ.ΑΞ", "ΚΩΔ.ΓΕΦ.ΤΡΑΠ", "ΜΗΝΑΣ ΛΗΞΕΩΣ" };
            }
            else if (domain == 4) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΠΡΟΜ", "ΠΡ.ΛΟΓ.ΠΡΟΜ", "ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ", "ΠΡ.ΛΟΓ.ΛΟΓΣΜ", "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΚΩΔ.ΓΕΦ.ΤΥΠ.ΑΞ", "ΚΩΔ.ΓΕΦ.ΤΡΑΠ", "ΜΗΝΑΣ ΛΗΞΕΩΣ" };
            }
            else if (domain == 5) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΣΥΜΒ", "ΠΡ.ΛΟΓ.ΣΥΜΒ", "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΚΩΔ.ΓΕΦ.ΤΥΠ.ΑΞ", "ΚΩΔ.ΓΕΦ.ΤΡΑΠ", "ΜΗΝΑΣ ΛΗΞΕΩΣ" };
            }
            else if (domain == 6) {
                result = new string[] { "ΚΩΔ.ΓΕΦ.ΠΑΡ", "ΠΡ.ΛΟΓ.ΛΟΓΣΜ", "ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ" };
            }
            return result;
        }

        /// <summary>
        /// Lists the amount macro names per domain, with an empty array for unknown domains; domain
        /// 5 lists only ΑΞΙΟΓΡΑΦΟ, although its builder also sets ΜΕΤΡΗΤΑ to zero for each line.
        /// </summary>
        public static string[] GetBridgeAmountMacroNames(int domain) {
            string[] result = new string[0];
            if (domain == 1 || domain == 2) {
                result = new string[] { "ΚΑΘΑΡΗ ΑΞΙΑ", "ΑΞΙΑ ΦΠΑ", "ΚΑΘΑΡΗ ΑΞΙΑ ΕΠΙΒ", "ΑΞΙΑ ΦΠΑ ΕΠΙΒ", "ΣΥΝΟΛΟ" };
            }
            else if (domain == 3 || domain == 4) {
                result = new string[] { "ΜΕΤΡΗΤΑ", "ΑΞΙΟΓΡΑΦΟ" };
            }
            else if (domain == 5) {
                result = new string[] { "ΑΞΙΟΓΡΑΦΟ" };
            }
            else if (domain == 6) {
                result = new string[] { "ΠΟΣΟ" };
            }
            return result;
        }

        /// <summary>
        /// Sets the person and document macros once, then for each content line overwrites the
        /// item, VAT and amount macros and expands the whole article again. Header keys therefore
        /// persist across lines while per-line keys are replaced, and every line's amounts add onto
        /// the same accounts in glEntryRecs.
        /// </summary>
        private bool createSalePurchBridgeEntries(List<BridgeArthroRec> arthroRecs, bool isSales, List<EntryRec> glEntryRecs, out DateTime invDate, out string error) {
            error = string.Empty;

            // invDate and error are assigned before the zero check because out parameters must be
            // set on every return path; an INVAMT of zero aborts with an error.
            invDate = this.bridgeContent.Get("INVDTE", DateTime.MinValue);
            if (this.bridgeContent.Get("INVAMT", 0.0M) == 0.0M) {
                error = "Η εγγραφή έχει μηδενική αξία";
                return false;
            }

            ModelBase macroValues = new ModelBase();
            if (isSales) {
                macroValues["ΠΡ.ΛΟΓ.ΠΕΛ"] = this.bridgeContent.Get("PersonStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΠΕΛ"] = this.bridgeContent.Get("PersonBridgeCode", string.Empty);
            }
            else {
                macroValues["ΠΡ.ΛΟΓ.ΠΡΟΜ"] = this.bridgeContent.Get("PersonStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΠΡΟΜ"] = this.bridgeContent.Get("PersonBridgeCode", string.Empty);
            }
            macroValues["ΚΩΔ.ΓΕΦ.ΠΑΡ"] = this.bridgeContent.Get("InvCodeBridgeCode", string.Empty);

            FastTextCollection items = this.bridgeContent.GetCollection("Lines");
            foreach (FastText itemAsFt in items) {
                if (isSales) {
                    macroValues["ΛΟΓ.ΠΩΛ.ΕΙΔΟΥΣ"] = itemAsFt.Get("ItemBridgeCode", string.Empty);
                }
                else {
                    macroValues["ΛΟΓ.ΑΓΟΡ.ΕΙΔΟΥΣ"] = itemAsFt.Get("ItemBridgeCode", string.Empty);
                }
                macroValues["ΚΩΔ.ΓΕΦ.ΦΠΑ"] = itemAsFt.Get("VatBridgeCode", string.Empty);

                // Charge lines put their amounts in the ΕΠΙΒ macros and zero the plain ones, other
                // lines the reverse, and ΣΥΝΟΛΟ is always net plus VAT. Example: a charge line
                // with EXTPRICE 10 and FPITEM 2.4 gives ΚΑΘΑΡΗ ΑΞΙΑ 0, ΑΞΙΑ ΦΠΑ 0, ΚΑΘΑΡΗ ΑΞΙΑ
                // ΕΠΙΒ 10, ΑΞΙΑ ΦΠΑ ΕΠΙΒ 2.4 and ΣΥΝΟΛΟ 12.4.
                bool itemIsCharge = itemAsFt.Get("ItemIsCharge", false);
                decimal extprice = itemAsFt.Get("EXTPRICE", 0.0m);
                decimal fpitem = itemAsFt.Get("FPITEM", 0.0m);

                macroValues["ΚΑΘΑΡΗ ΑΞΙΑ"] = itemIsCharge ? decimal.Zero : extprice;
                macroValues["ΑΞΙΑ ΦΠΑ"] = itemIsCharge ? decimal.Zero : fpitem;
                macroValues["ΚΑΘΑΡΗ ΑΞΙΑ ΕΠΙΒ"] = itemIsCharge ? extprice : decimal.Zero;
                macroValues["ΑΞΙΑ ΦΠΑ ΕΠΙΒ"] = itemIsCharge ? fpitem : decimal.Zero;
                macroValues["ΣΥΝΟΛΟ"] = extprice + fpitem;

                // The first failing line stops the conversion; lines already merged stay in
                // glEntryRecs, but GenerateEntryRecs then throws.
                if (!createSingleTxnBridgeEntries(arthroRecs, macroValues, glEntryRecs, out error)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With both flags false the ΣΥΜΒ person macros are filled instead of ΠΕΛ or ΠΡΟΜ. The date
        /// comes from CASHDATE when either flag is set and from INVDTE otherwise.
        /// </summary>
        private bool createIncomePaymentAxiogrBridgeEntries(List<BridgeArthroRec> arthroRecs, bool isIncomes, bool isPayments, List<EntryRec> glEntryRecs, out DateTime invDate, out string error) {
            error = string.Empty;

            invDate = this.bridgeContent.Get(isIncomes || isPayments ? "CASHDATE" : "INVDTE", DateTime.MinValue);

            ModelBase macroValues = new ModelBase();
            if (isIncomes) {
                macroValues["ΠΡ.ΛΟΓ.ΠΕΛ"] = this.bridgeContent.Get("PersonStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΠΕΛ"] = this.bridgeContent.Get("PersonBridgeCode", string.Empty);
                macroValues["ΠΡ.ΛΟΓ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountBridgeCode", string.Empty);
            }
            else if (isPayments) {
                macroValues["ΠΡ.ΛΟΓ.ΠΡΟΜ"] = this.bridgeContent.Get("PersonStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΠΡΟΜ"] = this.bridgeContent.Get("PersonBridgeCode", string.Empty);
                macroValues["ΠΡ.ΛΟΓ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountBridgeCode", string.Empty);
            }
            else {
                macroValues["ΠΡ.ΛΟΓ.ΣΥΜΒ"] = this.bridgeContent.Get("PersonStatCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΣΥΜΒ"] = this.bridgeContent.Get("PersonBridgeCode", string.Empty);
            }
            macroValues["ΚΩΔ.ΓΕΦ.ΠΑΡ"] = this.bridgeContent.Get("InvCodeBridgeCode", string.Empty);

            if (isIncomes || isPayments) {
                //
                // Just for payments and incomes, income/payment head record is considered to be just like lines records (with cash amount)
                //
                macroValues["ΚΩΔ.ΓΕΦ.ΤΥΠ.ΑΞ"] = string.Empty;
                // The line-only account macros are blanked for the head pass, so templates
                // containing them expand with nothing in their place. The head's CASH_AMOUNT goes
                // to ΜΕΤΡΗΤΑ with ΑΞΙΟΓΡΑΦΟ at zero, so an article line whose amounts rest only on
                // ΑΞΙΟΓΡΑΦΟ is skipped in this pass.
                macroValues["ΚΩΔ.ΓΕΦ.ΤΡΑΠ"] = string.Empty;
                macroValues["ΜΗΝΑΣ ΛΗΞΕΩΣ"] = string.Empty;
                macroValues["ΜΕΤΡΗΤΑ"] = this.bridgeContent.Get("CASH_AMOUNT", 0.0m);
                macroValues["ΑΞΙΟΓΡΑΦΟ"] = 0.0m;

                if (!createSingleTxnBridgeEntries(arthroRecs, macroValues, glEntryRecs, out error)) {
                    return false;
                }
            }

            // With both flags false only this loop produces entries, so for domain 5 with no Lines
            // GenerateEntryRecs returns an empty list.
            FastTextCollection items = this.bridgeContent.GetCollection("Lines");
            foreach (FastText itemAsFt in items) {

                macroValues["ΚΩΔ.ΓΕΦ.ΤΥΠ.ΑΞ"] = itemAsFt.Get("AxTypeBridgeCode", string.Empty);
                macroValues["ΚΩΔ.ΓΕΦ.ΤΡΑΠ"] = itemAsFt.Get("BankBridgeCode", string.Empty);
                macroValues["ΜΗΝΑΣ ΛΗΞΕΩΣ"] = itemAsFt.Get("ExpMonth", string.Empty);
                // Each line pass zeroes ΜΕΤΡΗΤΑ and puts the line's AMOUNT in ΑΞΙΟΓΡΑΦΟ, so an
                // article amount based on ΜΕΤΡΗΤΑ contributes only in the head pass.
                macroValues["ΜΕΤΡΗΤΑ"] = 0.0m;
                macroValues["ΑΞΙΟΓΡΑΦΟ"] = itemAsFt.Get("AMOUNT", 0.0m);

                if (!createSingleTxnBridgeEntries(arthroRecs, macroValues, glEntryRecs, out error)) {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Makes a single pass over the article with header macros and one ΠΟΣΟ amount taken from
        /// AMOUNT; the date comes from CASHDATE and the Lines collection is not read.
        /// </summary>
        private bool createEcoTxnBridgeEntries(List<BridgeArthroRec> arthroRecs, List<EntryRec> glEntryRecs, out DateTime invDate, out string error) {
            error = string.Empty;

            invDate = this.bridgeContent.Get("CASHDATE", DateTime.MinValue);

            ModelBase macroValues = new ModelBase();
            macroValues["ΚΩΔ.ΓΕΦ.ΠΑΡ"] = this.bridgeContent.Get("InvCodeBridgeCode", string.Empty);
            macroValues["ΠΡ.ΛΟΓ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountStatCode", string.Empty);
            macroValues["ΚΩΔ.ΓΕΦ.ΛΟΓΣΜ"] = this.bridgeContent.Get("AccountBridgeCode", string.Empty);
            macroValues["ΠΟΣΟ"] = this.bridgeContent.Get("AMOUNT", 0.0m);

            if (!createSingleTxnBridgeEntries(arthroRecs, macroValues, glEntryRecs, out error)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expands every article line against the current macro values and merges the results by
        /// account. A parse or merge error stops at that line, with the error passed back to the
        /// caller.
        /// </summary>
        private bool createSingleTxnBridgeEntries(List<BridgeArthroRec> arthroRecs, ModelBase txnMacroValues, List<EntryRec> glEntryRecs, out string error) {
            error = string.Empty;
            foreach (BridgeArthroRec arthroLineRec in arthroRecs) {

                string account;
                decimal debit;
                decimal credit;
                if (!this.parseBridgeAthroLine(arthroLineRec, txnMacroValues, out account, out debit, out credit, out error)) {
                    return false;
                }

                // An account template whose macros all resolve empty yields no line, for example
                // [ΚΩΔ.ΓΕΦ.ΤΡΑΠ] during the income or payment head pass.
                if (account.Length == 0) {
                    continue;
                }

                // A line is skipped only when both sides are zero; a line with a negative amount
                // is still merged.
                if (debit == 0.0m && credit == 0.0m) {
                    continue;
                }

                if (!this.mergeBridgeGlEntryLine(glEntryRecs, account, debit, credit, out error)) {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Account templates mix literal text with [MACRO] tokens, and each token is replaced by
        /// its value converted to a string. Example: '30.[ΚΩΔ.ΓΕΦ.ΠΕΛ]' with ΚΩΔ.ΓΕΦ.ΠΕΛ = '0012'
        /// gives '30.0012'. Debit and credit templates are instead a single macro name, optionally
        /// bracketed and optionally prefixed with '-'.
        /// </summary>
        private bool parseBridgeAthroLine(BridgeArthroRec arthroLineRec, ModelBase macrosValuesHash, out string account, out decimal debit, out decimal credit, out string error) {
            account = string.Empty;
            debit = 0.0m;
            credit = 0.0m;
            error = string.Empty;

            string parseAccount = arthroLineRec.LineAccount.Trim();
            while (parseAccount.Length > 0) {
                int pos1 = parseAccount.IndexOf("[");
                if (pos1 == -1) {
                    account += parseAccount;
                    break;
                }
                account += parseAccount.Substring(0, pos1);
                int pos2 = parseAccount.IndexOf("]", pos1);
                string token = parseAccount.Substring(pos1 + 1, pos2 - pos1 - 1);
                // A token that fails PropertyExists on the macro table aborts the conversion with
                // an error that names the token.
                if (!macrosValuesHash.PropertyExists(token)) {
                    error = "Η μακροεντολή [" + token + "] δεν υποστηρίζεται";
                    return false;
                }
                account += Cv.ToString(macrosValuesHash[token]);
                // Parsing resumes after the closing bracket, so every token in the template is
                // substituted in turn.
                parseAccount = parseAccount.Substring(pos2 + 1);
            }

            string parseDebit = arthroLineRec.LineDebit.Trim();
            string parseCredit = arthroLineRec.LineCredit.Trim();
            bool debitNegate = false;
            bool creditNegate = false;

            // An empty amount template leaves that side at zero. Example: '-[ΑΞΙΑ ΦΠΑ]' strips to
            // ΑΞΙΑ ΦΠΑ with negate set, so a value of 2.4 becomes -2.4.
            if (parseDebit.Length > 0) {
                parseDebit = this.stripToken(parseDebit, out debitNegate);
                if (!macrosValuesHash.PropertyExists(parseDebit)) {
                    error = "Η μακροεντολή [" + parseDebit + "] δεν υποστηρίζεται";
                    return false;
                }
                debit = Cv.ToDecimal(macrosValuesHash[parseDebit]);
                if (debitNegate) {
                    debit = debit * -1.0m;
                }
            }

            if (parseCredit.Length > 0) {
                parseCredit = this.stripToken(parseCredit, out creditNegate);
                if (!macrosValuesHash.PropertyExists(parseCredit)) {
                    error = "Η μακροεντολή [" + parseCredit + "] δεν υποστηρίζεται";
                    return false;
                }
                credit = Cv.ToDecimal(macrosValuesHash[parseCredit]);
                if (creditNegate) {
                    credit = credit * -1.0m;
                }
            }

            return true;
        }

        /// <summary>
        /// Records whether the token starts with '-' before the other overload removes that sign.
        /// </summary>
        private string stripToken(string token, out bool negate) {
            negate = token.StartsWith("-");
            return this.stripToken(token);
        }

        /// <summary>
        /// Removes one leading '-' and then one enclosing pair of brackets, in that order, so
        /// '-[X]' becomes 'X' while '[-X]' becomes '-X'.
        /// </summary>
        private string stripToken(string token) {
            if (token.StartsWith("-")) {
                token = token.Substring(1);
            }
            if (token.StartsWith("[") && token.EndsWith("]")) {
                token = token.Substring(1, token.Length - 2);
            }
            return token;
        }

        /// <summary>
        /// Adds the amounts onto the first existing line with the same account code, so an account
        /// reached from several article lines or content lines accumulates into a single entry
        /// line. A new account must load through Accounts.LoadRec before a line is created for it.
        /// </summary>
        private bool mergeBridgeGlEntryLine(List<EntryRec> existingLines, string account, decimal debit, decimal credit, out string error) {
            error = string.Empty;

            EntryRec matchingLine = null;
            foreach (EntryRec entryLine in existingLines) {
                if (entryLine.AcntCode == account) {
                    matchingLine = entryLine;
                    break;
                }
            }

            if (matchingLine == null) {
                AccountRec accountRec = this.database.Accounts.LoadRec(account);
                if (accountRec == null) {
                    error = "Ο Λογαριασμός '" + account + "' δεν βρέθηκε";
                    return false;
                }
                // New lines are made by database.Entries.Create and appended, so glEntryRecs keeps
                // accounts in first-seen order, with the code and description taken from the
                // loaded account.
                matchingLine = (EntryRec)this.database.Entries.Create();
                matchingLine.AcntCode = accountRec.Account;
                matchingLine.AcntDescription = accountRec.Description;
                existingLines.Add(matchingLine);
            }

            matchingLine.Debit += debit;
            matchingLine.Credit += credit;

            return true;
        }

        /// <summary>
        /// When the debit and credit sums differ, each side whose total differs from INVAMT is
        /// corrected only if exactly one line has a non-zero amount on that side. Example: INVAMT
        /// 124, one debit line of 123.99 and credit lines of 100 and 24 give diffDebit 0.01, which
        /// is added to the single debit line to reach 124.
        /// </summary>
        private void checkProducedEntryBalance(List<EntryRec> glEntryRecs) {
            decimal invAmount = this.bridgeContent.Get("INVAMT", 0.0m);
            if (invAmount == 0.0m) {
                // Nothing to check on zero invoice amounts
                return;
            }

            decimal debitSum = 0.0m;
            decimal creditSum = 0.0m;
            foreach (EntryRec entryRec in glEntryRecs) {
                debitSum += entryRec.Debit;
                creditSum += entryRec.Credit;
            }

            if (debitSum == creditSum) {
                // balance is normal; nothing to do
                return;
            }

            // When both sums are negative, reverse the invoice amount sign to match them
            if (creditSum < 0.0m && debitSum < 0.0m) {
                // Example: INVAMT 50 with both sums near -50 is compared as -50.
                invAmount *= -1.0m;
            }

            if (creditSum == invAmount && debitSum == invAmount) {
                // Income/payment case, nothing to do
                return;
            }

            decimal diffCredit = invAmount - creditSum;
            if (diffCredit != 0.0m) {
                int acnts = 0;
                EntryRec lastAcntLine = null;
                foreach (EntryRec entryRec in glEntryRecs) {
                    if (entryRec.Credit != 0.0m) {
                        acnts++;
                        lastAcntLine = entryRec;
                    }
                }
                // With no credit line, or with several, there is no single target, so the
                // difference is left in place.
                if (acnts == 1) {
                    lastAcntLine.Credit += diffCredit;
                }
            }

            decimal diffDebit = invAmount - debitSum;
            if (diffDebit != 0.0m) {
                int acnts = 0;
                EntryRec lastAcntLine = null;
                foreach (EntryRec entryRec in glEntryRecs) {
                    if (entryRec.Debit != 0.0m) {
                        acnts++;
                        lastAcntLine = entryRec;
                    }
                }
                // The same single-line rule applies to the debit side, and it runs after the
                // credit correction.
                if (acnts == 1) {
                    lastAcntLine.Debit += diffDebit;
                }
            }
        }

        /// <summary>
        /// Copies the Myf flags from the given article line and the identifiers and amounts from
        /// the bridge content onto one entry line; MyfCashRegister is always cleared and
        /// MyfTxnsCount is fixed at 1.
        /// </summary>
        private void acquireMyfData(BridgeArthroRec arthroRec, EntryRec entryRec) {
            entryRec.MyfXondrPvl = arthroRec.MyfXondrPvl;
            entryRec.MyfLianPvl = arthroRec.MyfLianPvl;
            entryRec.MyfXondrAgr = arthroRec.MyfXondrAgr;
            entryRec.MyfOtherExp = arthroRec.MyfOtherExp;
            entryRec.MyfIsReverse = arthroRec.MyfIsReverse;

            entryRec.MyfAfm = this.bridgeContent.Get("MyfAfm", string.Empty);
            entryRec.MyfCompany = this.bridgeContent.Get("MyfCompany", string.Empty);
            entryRec.MyfKepyo = this.bridgeContent.Get("MyfKepyo", string.Empty);
            entryRec.MyfCashRegister = string.Empty;
            entryRec.MyfCleanAmount = this.bridgeContent.Get("MyfCleanAmount", 0.0m);
            entryRec.MyfVatAmount = this.bridgeContent.Get("MyfVatAmount", 0.0m);
            entryRec.MyfTxnsCount = 1;
        }

    }
}
