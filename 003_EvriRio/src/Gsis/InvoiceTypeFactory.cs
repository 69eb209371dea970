/*
 * Builds on first use one shared table that maps each numeric type code to an InvoiceType made
 * from the code, a full name, a short name, a reference or note, and an InvoiceSign. The Codes
 * getter allocates the dictionary and then runs fill, which hands each of the 108 entries to add;
 * every later read returns that same dictionary. Nothing reloads or copies it, so a caller that
 * adds or removes entries changes the table for every later reader.
 */
using System.Collections.Generic;

namespace EvriRio.Gsis
{
    /// <summary>
    /// The tax-authority codes of the invoice types (ΠΟΛ 1220/2012, table Δ), by code. The code
    /// is what a document type keeps as its GSIS code; its sign says how the amounts of the
    /// document go into the e-line of the fiscal signature device.
    /// </summary>
    public static class InvoiceTypeFactory
    {
        /// <summary>
        /// Null until Codes is first read; after that it holds the full table, since nothing resets
        /// it.
        /// </summary>
        private static Dictionary<int, InvoiceType> codes;

        public static Dictionary<int, InvoiceType> Codes
        {
            get
            {
                // The dictionary is assigned before fill runs because add writes into this field;
                // filling first would make the first add throw NullReferenceException.
                if (codes == null)
                {
                    codes = new Dictionary<int, InvoiceType>();
                    fill();
                }
                return codes;
            }
        }

        private static void add(InvoiceType type)
        {
            // Indexer assignment, not Dictionary.Add: a second entry with the same Num would
            // replace the first instead of throwing. Every code in fill is listed once, so none is
            // replaced.
            codes[type.Num] = type;
        }

        /// <summary>
        /// Entries are written in ascending code order, with gaps. Indexing Codes with an unlisted
        /// number, such as 41, throws KeyNotFoundException; TryGetValue or ContainsKey returns
        /// false instead.
        /// </summary>
        private static void fill()
        {
            // Zero is given to the notes of receipt, dispatch, storage, ordering and repair, such
            // as this quantity receipt note; Plus to sale, service and ticket documents; Minus to
            // purchase and credit invoices, return and expense receipts and settlements.
            add(new InvoiceType(40, "ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ", "ΔΕΛΤ.ΠΟΣ.ΠΑΡ.", "10§1 ΠΔ186/92 και 2§11 ν.3052/02 από 1-1-03", InvoiceSign.Zero));
            // The insurance premium receipt and its return receipt (56) take opposite signs, as do
            // the retail sale receipt 173 and the return receipt 175.
            add(new InvoiceType(54, "ΑΠΟΔΕΙΞΗ ΑΣΦΑΛΙΣΤΡΩΝ", "ΑΠΟΔ.ΑΣΦ.", "ΠΟΛ.176/77", InvoiceSign.Plus));
            add(new InvoiceType(56, "ΑΠΟΔΕΙΞΗ ΕΠΙΣΤΡΟΦΗΣ ΑΣΦΑΛΙΣΤΡΩΝ", "ΑΠΟΔ.ΕΠ.ΑΣΦ.", "ΠΟΛ.176/77", InvoiceSign.Minus));
            // Purchase invoices from farmers, from private persons and from those who refuse to
            // issue one are all Minus, like the plain purchase invoice 270.
            add(new InvoiceType(58, "ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ (ΑΠΟ ΑΓΡΟΤΕΣ)", "ΤΙΜ.ΑΓ.ΑΓΡ.", "12 παρ. 5, 6", InvoiceSign.Minus));
            add(new InvoiceType(60, "ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ (ΑΠΟ ΙΔΙΩΤΕΣ)", "ΤΙΜ.ΑΓ.ΙΔΙΩΤ.", "12 παρ. 5", InvoiceSign.Minus));
            add(new InvoiceType(62, "ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ (ΑΠΟ ΑΡΝΟΥΜΕΝΟΥΣ)", "ΤΙΜ.ΑΓΟΡ.ΑΡΝ.", "12 παρ. 5", InvoiceSign.Minus));
            add(new InvoiceType(63, "ΔΕΛΤΙΟ ΕΙΣΑΓΩΓΗΣ", "ΔΕΛ.ΕΙΣΑΓ.", "10 παρ. 5ηα", InvoiceSign.Zero));
            add(new InvoiceType(65, "ΤΙΤΛΟΣ ΑΠΟΘΗΚΕΥΣΗΣ", "ΤΙΤΛ.ΑΠΟΘ.", "10 παρ. 5ηα", InvoiceSign.Zero));
            // Codes 137, 138 and 139 share the full name ΕΙΣΙΤΗΡΙΟ and differ only in short name
            // and note, so a full name does not identify a code.
            add(new InvoiceType(137, "ΕΙΣΙΤΗΡΙΟ", "ΕΙΣ.Κ.ΔΙΑΣΚ", "Κέντρων διασκέδασης κ.λ.π. ΠΟΛ.1159/94", InvoiceSign.Plus));
            add(new InvoiceType(138, "ΕΙΣΙΤΗΡΙΟ", "ΕΙΣ.ΘΕΑΜ", "Θεαμάτων", InvoiceSign.Plus));
            add(new InvoiceType(139, "ΕΙΣΙΤΗΡΙΟ", "ΕΙΣ.Σ.ΜΕΣΩΝ", "Συγκοινωνιακών μέσων εκτός πλοίων", InvoiceSign.Plus));
            add(new InvoiceType(145, "ΕΙΣΙΤΗΡΙΟ ΠΛΟΙΩΝ", "ΕΙΣ.ΠΛΟΙΩΝ", "13 παρ. 1", InvoiceSign.Plus));
            add(new InvoiceType(147, "ΕΙΣΙΤΗΡΙΟ ΥΔΡΟΘΕΡΑΠΕΙΑΣ", "ΕΙΣ.ΥΔΡ.", "Εγκ. 3 παρ. 13.2.5", InvoiceSign.Plus));
            // The dispatch note 158, its summary 159 and the internal movement note 160 are Zero,
            // like the other notes.
            add(new InvoiceType(158, "ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Δ.Α", "11 παρ. 1", InvoiceSign.Zero));
            add(new InvoiceType(159, "ΣΥΓΚΕΝΤΡΩΤΙΚΟ ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Σ.Δ.Α", "11 παρ. 3", InvoiceSign.Zero));
            add(new InvoiceType(160, "ΔΕΛΤΙΟ ΕΣΩΤΕΡΙΚΗΣ ΔΙΑΚΙΝΗΣΗΣ", "Δ.Ε.Δ", "11 παρ. 4", InvoiceSign.Zero));
            // 161 and 162 have the same reference text; only the short names Τ.Π. and Τ.Π.Υ tell
            // them apart.
            add(new InvoiceType(161, "ΤΙΜΟΛΟΓΙΟ (Πώληση Αγαθών)", "Τ.Π.", "12 παρ. 1, 2", InvoiceSign.Plus));
            add(new InvoiceType(162, "ΤΙΜΟΛΟΓΙΟ (Παροχή Υπηρεσιών)", "Τ.Π.Υ", "12 παρ. 1, 2", InvoiceSign.Plus));
            add(new InvoiceType(163, "ΤΙΜΟΛΟΓΙΟ (Επιδοτ. Αποζημ. κ.λ.π.)", "ΤΙΜ 12 παρ.3", "12 παρ. 3", InvoiceSign.Plus));
            add(new InvoiceType(165, "ΤΙΜΟΛΟΓΙΟ", "ΤΙΜ.", "12 μικτή χρήση", InvoiceSign.Plus));
            // 168 shares the full name ΕΚΚΑΘΑΡΙΣΗ with 199, 200 and 213; every settlement in the
            // table, combined ones included, is Minus.
            add(new InvoiceType(168, "ΕΚΚΑΘΑΡΙΣΗ", "ΕΚΚΑΘ", "12 παρ. 7, 8", InvoiceSign.Minus));
            add(new InvoiceType(169, "ΠΙΣΤΩΤΙΚΟ ΤΙΜΟΛΟΓΙΟ", "Π.Τ", "12 παρ. 13", InvoiceSign.Minus));
            add(new InvoiceType(173, "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ ΠΩΛΗΣΗΣ", "Α.Λ.Π", "13 παρ. 1-3", InvoiceSign.Plus));
            add(new InvoiceType(174, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Α.Π.Υ", "13 παρ. 1-3", InvoiceSign.Plus));
            add(new InvoiceType(175, "ΑΠΟΔΕΙΞΗ ΕΠΙΣΤΡΟΦΗΣ", "Α.ΕΠΙΣΤΡ", "13 παρ. 1", InvoiceSign.Minus));
            add(new InvoiceType(176, "ΑΠΟΔΕΙΞΗ ΕΙΣΠΡΑΞΗΣ", "Α.ΕΙΣ.ΣΥΝΔ", "Συνδρομών εφημερίδων και περιοδικών", InvoiceSign.Plus));
            add(new InvoiceType(177, "ΔΕΛΤΙΟ ΚΙΝΗΣΗΣ ΤΟΥΡΙΣΤΙΚΩΝ ΛΕΩΦΟΡΕΙΩΝ", "Δ.Κ.Τ.Λ", "13α", InvoiceSign.Zero));
            // The self-delivery receipt 178 is Plus and the expense receipt 179 Minus, although
            // both carry the same reference text.
            add(new InvoiceType(178, "ΑΠΟΔΕΙΞΗ ΑΥΤΟΠΑΡΑΔΟΣΗΣ", "Α.ΑΥΤΟΠΑΡ", "Άρθρο 14 Π.Δ. 186/92", InvoiceSign.Plus));
            add(new InvoiceType(179, "ΑΠΟΔΕΙΞΗ ΔΑΠΑΝΗΣ", "Α.ΔΑΠΑΝΗΣ", "Άρθρο 14 Π.Δ. 186/92", InvoiceSign.Minus));
            add(new InvoiceType(180, "ΦΟΡΤΩΤΙΚΗ", "ΦΟΡΤΩΤΙΚΗ", "1167, 1271/02", InvoiceSign.Plus));
            add(new InvoiceType(181, "ΚΑΤΑΣΤΑΣΗ ΑΠΟΣΤΟΛΗΣ", "ΚΑΤ.ΑΠΟΣΤ", "16 παρ. 6", InvoiceSign.Zero));
            // The correcting note is Minus, while the bill of lading 180 and the transport receipt
            // 183 are Plus and the dispatch statement 181 is Zero.
            add(new InvoiceType(182, "ΔΙΟΡΘΩΤΙΚΟ ΣΗΜΕΙΩΜΑ", "ΔΙ.ΣΗΜ", "16 παρ. 10", InvoiceSign.Minus));
            add(new InvoiceType(183, "ΑΠΟΔΕΙΞΗ ΜΕΤΑΦΟΡΑΣ", "ΑΠ.ΜΕΤΑΦ", "16 παρ. 9", InvoiceSign.Plus));
            add(new InvoiceType(188, "ΔΕΛΤΙΟ ΠΑΡΑΓΓΕΛΙΑΣ", "ΔΕΛ.ΠΑΡΑΓ.", "Εστιατόρια, ζυθεστιατόρια κ.λ.π. ΠΟΛ.1117/91, 1238/92", InvoiceSign.Zero));
            add(new InvoiceType(190, "ΑΠΟΔΕΙΞΗ ΠΩΛΗΣΗΣ (Αεροπ. Εισιτηρίων)", "Α.Π.Α.ΕΙΣ", "ΠΟΛ.1102/93", InvoiceSign.Plus));
            add(new InvoiceType(191, "ΕΚΚΑΘΑΡΙΣΗ (Αεροπορικών εισιτηρίων)", "ΕΚΚ.Α.ΕΙΣ", "ΠΟΛ.1102/92", InvoiceSign.Minus));
            add(new InvoiceType(192, "ΑΠΟΔΕΙΞΗ ΠΑΡΑΔΟΘΕΝΤΩΝ ΕΙΣΙΤΗΡΙΩΝ", "Α.ΠΑΡ.ΕΙΣ", "Εισιτήρια αστικών συγκοινωνιών", InvoiceSign.Plus));
            add(new InvoiceType(193, "ΕΚΚΑΘΑΡΙΣΗ (Εισιτήρια Αστικών Συγκοινωνιών)", "ΕΚΚ.ΕΙΣ.Α.Σ.", "ΠΟΛ.1233/93", InvoiceSign.Minus));
            add(new InvoiceType(194, "ΕΚΚΑΘΑΡΙΣΗ (Εφημερίδων και περιοδικών)", "ΕΚΚ.ΕΦ.ΠΕΡ.", "ΠΟΛ.1292/93", InvoiceSign.Minus));
            add(new InvoiceType(195, "ΕΚΚΑΘΑΡΙΣΗ (Μεριδίων αμοιβ. κεφαλαίων)", "ΕΚΚ.Μ.Α.Κ", "ΠΟΛ.1319/93", InvoiceSign.Minus));
            add(new InvoiceType(196, "ΑΠΟΔΕΙΞΗ ΠΑΡΑΔΟΘΕΙΣΩΝ ΚΑΡΤΩΝ", "Α.ΠΑΡ.ΚΑΡΤ.", "Στάθμευσης δημοσίων χώρων ΠΟΛ.1104/94", InvoiceSign.Plus));
            add(new InvoiceType(197, "ΕΚΚΑΘΑΡΙΣΗ (Καρτών σταθμ. δημ. χώρων)", "ΕΚΚ.Κ.ΣΤΑΘ", "ΠΟΛ.1104/94", InvoiceSign.Minus));
            add(new InvoiceType(199, "ΕΚΚΑΘΑΡΙΣΗ", "ΕΚΚ.Π.ΑΝΘ", "Πωλήσεις ανθέων μέσω ΙΝΤΕΡΦΛΟΡΑ ΠΟΛ.1212/94", InvoiceSign.Minus));
            add(new InvoiceType(200, "ΕΚΚΑΘΑΡΙΣΗ", "ΕΚΚ.ΕΙΣ.ΚΑΛ", "Εισιτηρίων καλαθοσφαίρισης - ΕΣΑΚ ΠΟΛ.1094/95", InvoiceSign.Minus));
            add(new InvoiceType(209, "ΕΚΚΑΘΑΡΙΣΗ (ΚΤΕΛ)", "ΕΚΚ.ΚΤΕΛ", "ΠΟΛ 61/88", InvoiceSign.Minus));
            add(new InvoiceType(210, "ΕΚΚΑΘΑΡΙΣΗ (ΙΜΕ)", "ΕΚΚ.ΙΜΕ", "ΠΟΛ 66/88", InvoiceSign.Minus));
            add(new InvoiceType(211, "ΕΚΚΑΘΑΡΙΣΗ (Ασφαλιστικών επιχειρήσεων)", "ΕΚΚ.ΑΣΦ.ΕΠ", "-", InvoiceSign.Minus));
            add(new InvoiceType(212, "ΕΚΚΑΘΑΡΙΣΗ (Κοινοπραξιών πλοίων)", "ΕΚΚ.Κ.ΠΛΟΙΩΝ", "1215/96", InvoiceSign.Minus));
            add(new InvoiceType(213, "ΕΚΚΑΘΑΡΙΣΗ", "ΕΚΚ.Λ.Π.", "Λοιπές περιπτώσεις", InvoiceSign.Minus));
            // 215 is the only entry with InverseOfCanceledInvoice and 329 the only one with
            // PlusVatPlusServiceValueMinusPurchValue; all the others use Plus, Minus or Zero, so
            // code that switches on the sign has to cover these two as well.
            add(new InvoiceType(215, "ΕΙΔΙΚΟ ΑΚΥΡΩΤΙΚΟ ΣΤΟΙΧΕΙΟ", "ΕΙΔ.ΑΚ.ΣΤ.", "Άρθρο 23 παρ. 5", InvoiceSign.InverseOfCanceledInvoice));
            add(new InvoiceType(217, "ΒΙΒΛΙΟ ΣΤΑΘΜΕΥΣΗΣ (οχημάτων) - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Β.ΣΤ.-Α.Π.Υ.", "-", InvoiceSign.Plus));
            add(new InvoiceType(218, "ΒΙΒΛΙΟ ΣΤΑΘΜΕΥΣΗΣ - ΦΥΛΑΞΗΣ ΣΚΑΦΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Β.ΣΤ.ΣΚ-Α.Π.Υ.", "-", InvoiceSign.Plus));
            add(new InvoiceType(219, "ΒΙΒΛΙΟ ΕΡΓΩΝ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Β.ΕΡΓ.-Δ.Α.", "-", InvoiceSign.Zero));
            // The combined documents that start here follow the sign of the part that carries
            // amounts: invoice with dispatch note is Plus, while 219 works book with dispatch note
            // and 238 storage book with storage title stay Zero.
            add(new InvoiceType(221, "ΤΙΜΟΛΟΓΙΟ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Τ-Δ.Α.", "-", InvoiceSign.Plus));
            add(new InvoiceType(222, "ΤΙΜΟΛΟΓΙΟ (Πώληση Αγαθών) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Τ.Π.-Δ.Α.", "-", InvoiceSign.Plus));
            add(new InvoiceType(223, "ΤΙΜΟΛΟΓΙΟ (Παροχής Υπηρεσιών) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Τ.Π.Υ.-Δ.Α.", "-", InvoiceSign.Plus));
            // 224 and 225 keep the Minus of the purchase invoices they include.
            add(new InvoiceType(224, "ΤΙΜΟΛΟΓΙΟ (Αγοράς από ιδιώτη) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Τ(ΑΓ)-Δ.Α.", "-", InvoiceSign.Minus));
            add(new InvoiceType(225, "ΤΙΜΟΛΟΓΙΟ (Αγοράς αγροτικών προϊόντων) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Τ(ΑΓ.ΑΓΡ.)-Δ.Α.", "-", InvoiceSign.Minus));
            add(new InvoiceType(226, "ΤΙΜΟΛΟΓΙΟ (Παροχή Υπηρεσιών) - ΤΙΜΟΛΟΓΙΟ (Πώληση Αγαθών)", "ΤΠ.Υ.-Τ.Π.", "-", InvoiceSign.Plus));
            add(new InvoiceType(227, "ΤΙΜΟΛΟΓΙΟ (Παροχή Υπηρεσιών) - ΤΙΜΟΛΟΓΙΟ (Πώληση Αγαθών) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "ΤΠΥ.-Τ.Π-Δ.Α", "-", InvoiceSign.Plus));
            add(new InvoiceType(228, "ΕΚΚΑΘΑΡΙΣΗ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "ΕΚΚ-Δ.Α.", "-", InvoiceSign.Minus));
            // 229 joins the Zero quantity receipt note 40 with the Minus credit invoice 169 and is
            // Minus; 295 does the same with a purchase invoice.
            add(new InvoiceType(229, "ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ - ΠΙΣΤΩΤΙΚΟ ΤΙΜΟΛΟΓΙΟ", "ΔΕΛ.ΠΟΣ.ΠΑΡ-Π.Τ", "-", InvoiceSign.Minus));
            add(new InvoiceType(231, "ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ ΠΩΛΗΣΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α.Λ.Π-Δ.Α", "-", InvoiceSign.Plus));
            add(new InvoiceType(232, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α.Π.Υ-Δ.Α", "-", InvoiceSign.Plus));
            add(new InvoiceType(233, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΑΠΟΔΕΙΞΗ ΛΙΑΝΙΚΗΣ ΠΩΛΗΣΗΣ", "Α.Π.Υ-Α.Λ.Π", "-", InvoiceSign.Plus));
            add(new InvoiceType(234, "ΑΠΟΔΕΙΞΗ ΕΠΑΓΓΕΛΜΑΤΙΚΗΣ ΔΑΠΑΝΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α.Ε.Δ-Δ.Α", "-", InvoiceSign.Minus));
            add(new InvoiceType(235, "ΑΠΟΔΕΙΞΗ ΕΠΙΣΤΡΟΦΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α.Π.ΕΠΙΣΤ-Δ.Α", "-", InvoiceSign.Minus));
            add(new InvoiceType(236, "ΠΙΣΤΩΤΙΚΟ ΤΙΜΟΛΟΓΙΟ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "ΠΙΣΤ.Τ-Δ.Α", "-", InvoiceSign.Minus));
            add(new InvoiceType(237, "ΦΟΡΤΩΤΙΚΗ - ΤΙΜΟΛΟΓΙΟ (Παροχή Υπηρεσιών)", "ΦΟΡΤ-Τ.Π.Υ", "-", InvoiceSign.Plus));
            add(new InvoiceType(238, "ΒΙΒΛΙΟ ΑΠΟΘΗΚΕΥΣΗΣ - ΤΙΤΛΟΣ ΑΠΟΘΗΚΕΥΣΗΣ", "Β.ΑΠΟΘ-ΤΙΤ.ΑΠΟΘ", "-", InvoiceSign.Zero));
            add(new InvoiceType(239, "ΕΙΣΙΤΗΡΙΟ - ΑΠΟΔΕΙΞΗ ΜΕΤΑΦΟΡΑΣ", "ΕΙΣΙΤ.-ΑΠΟΔ.ΜΕΤ", "-", InvoiceSign.Plus));
            add(new InvoiceType(240, "ΣΥΓΚΕΝΤΡΩΤΙΚΗ ΦΟΡΤΩΤΙΚΗ", "ΣΥΓΚ.ΦΟΡΤ.", "Άρθρο 16 παρ. 13", InvoiceSign.Plus));
            // The reference field of 242 holds a note rather than a reference, as several other
            // entries do.
            add(new InvoiceType(242, "ΒΙΒΛΙΟ ΕΙΣΕΡΧΟΜΕΝΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Β.Ε.Α.-Α.Π.Υ.", "Μόνο για πλυντήρια", InvoiceSign.Plus));
            add(new InvoiceType(245, "ΤΙΜΟΛΟΓΙΟ (Αγοράς Αγροτικών Προϊόντων) - ΕΚΚΑΘΑΡΙΣΗ", "Τ(ΑΓ.ΑΓΡ.)-ΕΚΚ", "-", InvoiceSign.Minus));
            add(new InvoiceType(246, "ΑΠΟΔΕΙΞΗ ΚΑΙ ΗΜΕΡΟΛΟΓΙΟ ΜΕΤΑΦΟΡΑΣ", "ΑΠΟΔ & ΗΜ.ΜΕΤΑΦ", "Άρθρο 16", InvoiceSign.Plus));
            add(new InvoiceType(247, "ΜΗΤΡΩΟ ΜΑΘΗΤΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "ΜΗΤΡ.ΜΑΘ-Α.Π.Υ.", "10 παρ. 5β, 13, 19 παρ. 4", InvoiceSign.Plus));
            add(new InvoiceType(251, "ΑΠΟΔΕΙΞΗ ΑΥΤΟΠΑΡΑΔΟΣΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "ΑΠ.ΑΥΤΟΠΑΡ-Δ.Α.", "-", InvoiceSign.Plus));
            add(new InvoiceType(252, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΜΙΣΘΩΤΗΡΙΟ ΣΥΜΒΟΛΑΙΟ ΑΥΤΟΚΙΝΗΤΩΝ", "ΑΠΥ-ΜΙΣΘΩΤΗΡΙΟ", "Αθεώρητο από 1-1-03 (ΠΟΛ 1166/2002)", InvoiceSign.Plus));
            add(new InvoiceType(253, "ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ - ΑΠΟΔ. ΛΙΑΝΙΚΗΣ ΠΩΛΗΣΗΣ - ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "ΔΑ-ΑΛΠ-ΑΠΥ", "-", InvoiceSign.Plus));
            // 254 and 259 share the short name Β.ΕΠΙΣΚ.ΑΣΘ-ΑΠΥ, so a short name does not identify
            // a single code either; their notes differ.
            add(new InvoiceType(254, "ΒΙΒΛΙΟ ΕΠΙΣΚΕΨΗΣ ΑΣΘΕΝΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Β.ΕΠΙΣΚ.ΑΣΘ-ΑΠΥ", "Άρθρο 10 παρ. 5δ & άρθρο 19 παρ. 4 (Διαγνωστικά)", InvoiceSign.Plus));
            add(new InvoiceType(257, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΤΙΜΟΛΟΓΙΟ (Πώλησης) - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α.Π.Υ-Τ.Π.-Δ.Α.", "-", InvoiceSign.Plus));
            add(new InvoiceType(258, "ΑΠΟΔΕΙΞΗ ΠΩΛΗΣΗΣ ΕΙΣΙΤΗΡΙΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "ΑΠ.ΠΩΛ.ΕΙΣ.-ΑΠΥ", "ΠΟΛ 1102/93", InvoiceSign.Plus));
            add(new InvoiceType(259, "ΒΙΒΛΙΟ ΕΠΙΣΚΕΨΗΣ ΑΣΘΕΝΩΝ - ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ (ιατροί, οδοντίατροι)", "Β.ΕΠΙΣΚ.ΑΣΘ-ΑΠΥ", "Ιατροί, οδοντίατροι", InvoiceSign.Plus));
            add(new InvoiceType(260, "ΒΙΒΛΙΟ ΕΡΓΩΝ - ΤΙΜΟΛΟΓΙΟ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Β.ΕΡΓ-ΤΙΜ-ΔΑ", "Άρθρο 10 παρ. 5ιζ & άρθρο 19 παρ. 4 & ΠΟΛ 1219/96", InvoiceSign.Plus));
            add(new InvoiceType(267, "ΤΙΜΟΛΟΓΙΟ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ - ΣΥΝΟΔΕΥΤΙΚΟ ΔΙΟΙΚΗΤΙΚΟ ΕΓΓΡΑΦΟ", "Τ-Δ.Α.-ΣΥΝ.Δ.ΕΓ", "-", InvoiceSign.Plus));
            add(new InvoiceType(268, "ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ", "ΑΠΥ-ΔΕΛ.ΠΟΣ.ΠΑΡ", "1070526/496/0015/30-7-1999 (Ελαιουργεία)", InvoiceSign.Plus));
            // 270 and 272, the plain purchase invoice and its dispatch-note form, are Minus like
            // the other purchase invoices.
            add(new InvoiceType(270, "ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ", "ΤΙΜ.ΑΓΟΡ", "12 παρ. 5", InvoiceSign.Minus));
            add(new InvoiceType(272, "ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "ΤΙΜ.ΑΓ.-Δ.Α.", "12 παρ. 5, 11 παρ. 1", InvoiceSign.Minus));
            add(new InvoiceType(279, "ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - ΔΕΛ. ΠΟΣΟΤ. ΠΑΡΑΛΑΒΗΣ - ΔΕΛ. ΑΠΟΣΤΟΛΗΣ", "Α.Π.Υ-Δ.Π.Π-Δ.Α", "ΠΟΛ 1151/06-06-2001 (ελαιοτριβεία)", InvoiceSign.Plus));
            add(new InvoiceType(295, "ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ - ΤΙΜΟΛΟΓΙΟ ΑΓΟΡΑΣ", "ΔΠΠ-ΤΙΜ ΑΓΟΡ", "-", InvoiceSign.Minus));
            // 298 and 299 are Zero; their combinations with a service receipt (301, 302, 306, 307)
            // are Plus, while those with only a dispatch note (303, 304) stay Zero.
            add(new InvoiceType(298, "ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΔΟΣΗΣ (ΕΚΜ DVD κ.λ.π.)", "ΔΠΠ/Δ ΕΚΜ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Zero));
            add(new InvoiceType(299, "ΔΕΛΤΙΟ ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ (ΕΚΜ DVD κ.λ.π.)", "ΔΠΠ/Λ ΕΚΜ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Zero));
            add(new InvoiceType(301, "Δ. ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ - ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ (ΕΚΜ DVD κ.λ.π.)", "ΔΠοσ.Παρ-ΑΠΥ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Plus));
            add(new InvoiceType(302, "Δ. ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΔΟΣΗΣ - ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ (ΕΚΜ DVD κ.λ.π.)", "ΔΠοσ Π/δ-ΑΠΥ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Plus));
            add(new InvoiceType(303, "Δ. ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΔΟΣΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ (ΕΚΜ DVD κ.λ.π.)", "ΔΠοσ.Παρ-ΔΑ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Zero));
            add(new InvoiceType(304, "Δ. ΠΟΣΟΤΙΚΗΣ ΠΑΡΑΛΑΒΗΣ - ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ (ΕΚΜ DVD κ.λ.π.)", "ΔΠοσ Παρ-ΔΑ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Zero));
            add(new InvoiceType(306, "(ΕΚΜ DVD) Δ. ΑΠΟΣΤΟΛΗΣ - Δ. ΠΟΣΟΤ. ΠΑΡΑΛΑΒΗΣ - ΑΠΟΔ. ΠΑΡ. ΥΠΗΡΕΣΙΩΝ", "ΔΠΠ-ΔΑ-ΑΠΥ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Plus));
            add(new InvoiceType(307, "(ΕΚΜ DVD) Δ. ΑΠΟΣΤΟΛΗΣ - Δ. ΠΟΣΟΤ. ΠΑΡΑΔΟΣΗΣ - ΑΠΟΔ. ΠΑΡ. ΥΠΗΡΕΣΙΩΝ", "ΔΠΠΔ-ΔΑ-ΑΠΥ DVD", "ΠΟΛ 1063/13-04-05 και ΠΟΛ 1088/13-06-05", InvoiceSign.Plus));
            add(new InvoiceType(308, "ΑΠΟΔ. ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ - Β. ΕΙΣΕΡΧΟΜΕΝΩΝ - Β. ΣΤΑΘΜΕΥΣΗΣ", "ΑΠΥ-Β.ΣΤΑ-Β.ΕΙΣ", "Άρθρο 10 παρ. 5θ, 5ι", InvoiceSign.Plus));
            add(new InvoiceType(310, "ΠΑΡΑΔΟΣΗ ΚΤΙΣΜΑΤΩΝ", "ΠΑΡΑΔ.ΚΤΙΣΜΑΤΩΝ", "ΠΟΛ 1039/09-03-2006", InvoiceSign.Plus));
            add(new InvoiceType(313, "ΒΙΒΛΙΟ ΠΕΛΑΤΩΝ - ΑΠΟΔΕΙΞΗ ΠΑΡΟΧΗΣ ΥΠΗΡΕΣΙΩΝ", "Β.ΠΕΛ-ΑΠΥ", "Άρθρο 10 παρ. 5ε", InvoiceSign.Plus));
            add(new InvoiceType(316, "ΔΕΛΤΙΟ ΕΠΙΣΚΕΥΗΣ", "ΔΕΛΤ.ΕΠΙΣΚΕΥΗΣ", "Άρθρο 10 παρ. 5 περ. ζ", InvoiceSign.Zero));
            add(new InvoiceType(317, "ΣΥΓΚΕΝΤΡΩΤΙΚΟ ΔΕΛΤΙΟ ΕΠΙΣΤΡΟΦΗΣ", "Σ.Δ.Ε.", "Άρθρο 29 παρ. 3 του Ν. 3522/06", InvoiceSign.Zero));
            add(new InvoiceType(328, "ΕΙΣΙΤΗΡΙΟ ΕΚΔΗΛΩΣΕΩΝ", "ΕΙΣΙΤ.ΕΚΔΗΛ", "Ν.3870/2010 άρθρο 1 §5", InvoiceSign.Plus));
            // 329 joins a service invoice, Plus as 162, with a farm-product purchase invoice,
            // Minus as 58, so neither fixed sign fits and it gets a sign value of its own.
            add(new InvoiceType(329, "ΤΙΜΟΛΟΓΙΟ (Παροχ. Υπηρ.) - ΤΙΜ. (Αγοράς Αγρ. Προϊόντων) - ΔΕΛ. ΑΠΟΣΤ.", "ΤΠ-Τ(ΑΓ.ΑΓΡ)-ΔΑ", "-", InvoiceSign.PlusVatPlusServiceValueMinusPurchValue));
            // The last three codes, 500 to 502, carry "-" in place of short name and reference and
            // are all Zero.
            add(new InvoiceType(500, "ΔΙΑΦΟΡΑ ΒΙΒΛΙΑ", "-", "-", InvoiceSign.Zero));
            add(new InvoiceType(501, "ΛΟΙΠΑ ΣΤΟΙΧΕΙΑ", "-", "-", InvoiceSign.Zero));
            add(new InvoiceType(502, "ΑΝΤΙΤΥΠΟ", "-", "-", InvoiceSign.Zero));
        }
    }
}
