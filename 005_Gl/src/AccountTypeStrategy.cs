/*
 * Describes the kinds of account a year allows, and answers questions about an account's kind from
 * its type code. The constructor picks one of two fixed tables by the year number. Every lookup
 * goes through findType, which returns the first table row whose allowed characters match the
 * code, then reads a title or flag from that row. Codes that match no row give an empty string or
 * false. The same table feeds a selection dialog and a drop-down option list, both in table order.
 * A static helper converts older numeric type codes to the letter codes used from 2014.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Gl {
    public class AccountTypeStrategy {

        /// <summary>
        /// One row of the type table. Both constructors leave every flag false, and init sets the
        /// flags afterwards by list position. AllowedCharacters holds the spellings of Code that
        /// findType accepts.
        /// </summary>
        private class AccountType {
            public string Code;
            public string AllowedCharacters;
            public string Title;
            public bool IsPerson;
            public bool IsCustomer; // Όταν είναι Υποκείμενο με αντίστοιχο του Ντοςφιν
            public bool IsValueWithoutVat; // Κυρίως για τα βιβλία εσόδων και εξόδων
            public bool IsSales; // Αν είναι πωλήσεων
            public bool IsRetail; // Λιανικη
            public bool IsVat; // Αν ειναι Φ.Π.Α
            
            public AccountType () {
            }
            
            public AccountType (string code, string allowedCharacters, string title) {
                this.Code = code;
                this.AllowedCharacters = allowedCharacters;
                this.Title = title;
            }
        }
        
        /// <summary>
        /// Rows in the order init adds them. That order matters for three reasons: init sets flags
        /// by index, findType returns the first match, and LetUserSelectAccountType maps the chosen
        /// index straight back into this list.
        /// </summary>
        List<AccountType> types; 

        public AccountTypeStrategy (Year year) {
            init (year);
        }

        /// <summary>
        /// Rebuilds the table for the given year. The two conditions, at most 2013 and at least
        /// 2014, together cover every integer year, so one branch always fills the list.
        /// </summary>
        void init (Year year) {
            types = new List<AccountType>();
            if (year.ToInteger(true) <= 2013) {
                // Απλοποιημένα - μέχρι και το 2013
                types.Add (new AccountType ("1", "1", "Πελάτης"));
                types.Add (new AccountType ("2", "2", "Καθαρή αξία πωλήσεων"));
                types.Add (new AccountType ("3", "3", "Προμηθευτής"));
                types.Add (new AccountType ("4", "4", "Καθαρή αξία αγορών"));
                types.Add (new AccountType ("5", "5", "Αναλώσιμα"));
                types.Add (new AccountType ("Ο", "ΟοOo0", "Απλός λογαριασμός"));
                // In the simplified table only rows 0 and 2 are persons, and only row 0 is a
                // customer. No row is marked sales, retail, value without VAT or VAT, so IsSales,
                // IsRetail, IsCleanAmount, IsVatAmount and IsCashRegister all answer false for
                // these years.
                types[0].IsPerson = true;
                types[0].IsCustomer = true;
                types[2].IsPerson = true;
            }
            else if (year.ToInteger(true) >= 2014) {
                // Αναλυτικά από 2014 και μετά
                types.Add (new AccountType ("Α", "ΑαAa", "Πελάτης Υποκείμενος"));
                types.Add (new AccountType ("Β", "ΒβBb", "Πελάτης μη Υποκείμενος ή Ταμειακής Μηχανής"));
                types.Add (new AccountType ("Γ", "ΓγGg", "Αξία Χονδρικών Πωλήσεων"));
                types.Add (new AccountType ("Δ", "ΔδDd", "Αξία Λιανικών Πωλήσεων"));
                types.Add (new AccountType ("Ε", "ΕεEe", "Προμηθευτής Υποκείμενος"));
                types.Add (new AccountType ("Ζ", "ΖζZz", "Προμηθευτής μη Υποκείμενος (λοιπά έξοδα)"));
                types.Add (new AccountType ("Η", "ΗηHh", "Αξία Αγορών Χονδρικής"));
                types.Add (new AccountType ("Θ", "ΘθUu", "Αξία Δαπανών μη Υποκειμένων"));
                types.Add (new AccountType ("Ι", "ΙιIi", "Αξία Φ.Π.Α."));
                types.Add (new AccountType ("Ο", "ΟοOo0", "Απλός λογαριασμός"));
                // Flags are set by position, so inserting or reordering rows above shifts them.
                // Row 1 (Β) is person, customer, sales and retail at once, which makes it the only
                // row for which IsCashRegister returns true. Row 5 (Ζ) is a retail person but not
                // sales, and row 8 (Ι) is the only VAT row.
                types[0].IsPerson = true;
                types[1].IsPerson = true;
                types[4].IsPerson = true;
                types[5].IsPerson = true;
                types[0].IsCustomer = true;
                types[1].IsCustomer = true;
                types[2].IsValueWithoutVat = true;
                types[3].IsValueWithoutVat = true;
                types[6].IsValueWithoutVat = true;
                types[7].IsValueWithoutVat = true;
                types[0].IsSales = true;
                types[1].IsSales = true;
                types[2].IsSales = true;
                types[3].IsSales = true;
                types[1].IsRetail = true;
                types[3].IsRetail = true;
                types[5].IsRetail = true;
                types[7].IsRetail = true;
                types[8].IsVat = true;
            }
        }

        /// <summary>
        /// Linear scan that returns the first row for which QuarofenStr.CharClass accepts code
        /// against that row's AllowedCharacters, or null when none does. Each public query below
        /// treats null as no type and returns its empty or false default.
        /// </summary>
        AccountType findType (string code) {
            for (int i = 0; i < types.Count; i++) {
                if (QuarofenStr.CharClass (code, types[i].AllowedCharacters)) {
                    return types[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Static, so it needs no table. Up to 2013 the older code is returned unchanged. From
        /// 2014, "1" to "4" map to the rows with the same role in the new table (customer,
        /// wholesale sales value, supplier, wholesale purchase value); for example "3" gives "Ε".
        /// Any other input, null included, falls to the default "O".
        /// </summary>
        public static string GetLTypeFromDosQuarofen (string dosLType, Year year) {
            if (year.ToInteger(true) <= 2013) {
                return dosLType;
            }
            else {
                switch (dosLType) {
                case "1":
                    return "Α";
                case "2":
                    return "Γ";
                case "3":
                    return "Ε";
                case "4":
                    return "Η";
                default:
                    return "O";
                }
            }
        }

        /// <summary>
        /// Offers the rows as "Code - Title" lines in table order, so the index returned by
        /// Quest.SelectOne is also the row index. A result of -1 is taken as no choice and gives
        /// null. Otherwise the row's Code is returned; for example, picking the third line of the
        /// 2014 table gives "Γ".
        /// </summary>
        public string LetUserSelectAccountType (Form ownerForm) {
            string[] str = new string [types.Count];
            for (int i = 0; i < types.Count; i++) {
                str[i] = types[i].Code + " - " + types[i].Title;
            }
            int sel = Quest.SelectOne (str, "Τύπος λογαριασμού", 0, ownerForm);
            if (sel == -1) {
                return null;
            }
            return types[sel].Code;
        }
        
        /// <summary>
        /// Returns the Code of the row findType matches, so each accepted spelling of a code comes
        /// back as that row's single Code. An unmatched code gives an empty string.
        /// </summary>
        public string GetAccountTypeCode (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.Code;
            }
            else {
                return string.Empty;
            }
        }
        
        public string GetAccountTypeDescription (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.Title;
            }
            else {
                return string.Empty;
            }
        }
        
        public bool IsPerson (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsPerson;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Cash-register status is derived, not stored: a row qualifies only when it is a person,
        /// sales and retail all at once.
        /// </summary>
        public bool IsCashRegister (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsPerson && type.IsSales && type.IsRetail;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// True for rows flagged IsValueWithoutVat; in the 2014 table those are Γ, Δ, Η and Θ.
        /// </summary>
        public bool IsCleanAmount (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsValueWithoutVat;
            }
            else {
                return false;
            }
        }

        public bool IsVatAmount (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsVat;
            }
            else {
                return false;
            }
        }

        public bool IsSales (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsSales;
            }
            else {
                return false;
            }
        }

        public bool IsCustomer (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsCustomer;
            }
            else {
                return false;
            }
        }

        public bool IsRetail (string code) {
            AccountType type = findType (code);
            if (type != null) {
                return type.IsRetail;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Builds drop-down options as code/title pairs in table order. With addEmptyEntry, a blank
        /// pair goes first so a control can show no type.
        /// </summary>
        public QuarofenDropDownListOptions GetSelectOptions (bool addEmptyEntry = false) {
            QuarofenDropDownListOptions o = new QuarofenDropDownListOptions ();
            if (addEmptyEntry) {
                o.Add ("", "");
            }
            foreach (AccountType t in types) {
                o.Add (t.Code, t.Title);
            }
            return o;
        }
    }
}
