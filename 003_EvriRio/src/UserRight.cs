/*
 * Declares user permissions as one enum whose values run without gaps from 0 to 137 in declaration
 * order. Every member except None carries UserRightMetadata with a numeric code and a Greek label
 * made of comma-separated parts that go from area to screen to action; for example, Em_Txns_Sales
 * has code 109 and the label "Εμπορικό, Κινήσεις, Πωλήσεις". The code is a second numbering,
 * separate from the enum value: Retail has value 4 and code 7, and Em_Items_Fifo has value 80 and
 * code 311.
 */
using System.Collections.Generic;

namespace EvriRio
{
    /// <summary>
    /// Members are grouped by regions: general module rights first, then commercial rights split
    /// into files, transactions and journals, and a final region that after the item reports also
    /// holds the customer, vendor, account, report-designer, helper, closing and overview rights.
    /// </summary>
    public enum UserRight
    {
        /// <summary>
        /// None has no metadata, so it has neither a code nor a label; because it is 0, it is also
        /// the value a UserRight field holds before anything is assigned to it.
        /// </summary>
        None = 0,

        /// <summary>
        /// General module rights, all labelled with the prefix Γενικά; Em, Gl and Sx are the only
        /// members whose code equals their enum value.
        /// </summary>
        [UserRightMetadata(1, "Γενικά, Εμπορική Διαχείριση")]
        Em = 1,

        [UserRightMetadata(2, "Γενικά, Γενική Λογιστική")]
        Gl = 2,

        [UserRightMetadata(3, "Γενικά, Εσοδα - Εξοδα")]
        Sx = 3,

        /// <summary>
        /// Here the two numberings cross: Retail and Retail_Administration have values 4 and 5 but
        /// codes 7 and 8, while Kepyo and WebAccess below have values 6 and 7 but codes 5 and 6.
        /// </summary>
        [UserRightMetadata(7, "Γενικά, Εντατική Λιανική")]
        Retail = 4,

        [UserRightMetadata(8, "Γενικά, Εντατική Λιανική, Διαχείριση")]
        Retail_Administration = 5,

        [UserRightMetadata(5, "Γενικά, Συγκεντρωτικές ΚΕΠΥΟ")]
        Kepyo = 6,

        [UserRightMetadata(6, "Γενικά, Web Access")]
        WebAccess = 7,

        #region Εμπορικές Εντολές

        #region Αρχεία
        /// <summary>
        /// Commercial file rights; their codes rise from 101 to 108 in declaration order, except
        /// Warranties and Installations, which take 277 and 278 and sit before Em_File_Notes with
        /// 108.
        /// </summary>
        [UserRightMetadata(101, "Εμπορικό, Αρχεία, Αποθήκη")]
        Em_File_Items = 8,
        [UserRightMetadata(102, "Εμπορικό, Αρχεία, Πελάτες")]
        Em_File_Customers = 9,
        [UserRightMetadata(103, "Εμπορικό, Αρχεία, Προμηθευτές")]
        Em_File_Vendors = 10,
        [UserRightMetadata(104, "Εμπορικό, Αρχεία, Αξιόγραφα")]
        Em_File_Receivables = 11,
        [UserRightMetadata(105, "Εμπορικό, Αρχεία, Λογαριασμοί")]
        Em_File_Accounts = 12,
        [UserRightMetadata(107, "Εμπορικό, Αρχεία, Συνταγές")]
        Em_File_Recipes = 13,
        [UserRightMetadata(277, "Εμπορικό, Αρχεία, Εγγυήσεις")]
        Em_File_Warranties = 14,
        [UserRightMetadata(278, "Εμπορικό, Αρχεία, Εγκαταστάσεις")]
        Em_File_Installations = 15,
        [UserRightMetadata(108, "Εμπορικό, Αρχεία, Σχόλια παραστατικών")]
        Em_File_Notes = 16,
        #endregion

        #region Κινήσεις
        /// <summary>
        /// Transaction rights pair a base right with a sub-right whose label adds one more part:
        /// Em_Txns_Sales is code 109, and Em_Txns_Sales_Update_Printed is code 287 with the extra
        /// part "Μεταβολή εκτυπωμένου" (change of a printed document). Base codes rise from 109 to
        /// 121; the sub-rights and the later additions use codes from 273 to 298.
        /// </summary>
        [UserRightMetadata(109, "Εμπορικό, Κινήσεις, Πωλήσεις")]
        Em_Txns_Sales = 17,
        [UserRightMetadata(287, "Εμπορικό, Κινήσεις, Πωλήσεις, Μεταβολή εκτυπωμένου")]
        Em_Txns_Sales_Update_Printed = 18,
        [UserRightMetadata(110, "Εμπορικό, Κινήσεις, Αγορές")]
        Em_Txns_Purchases = 19,
        [UserRightMetadata(293, "Εμπορικό, Κινήσεις, Αγορές, Μεταβολή εκτυπωμένου")]
        Em_Txns_Purchases_Update_Printed = 20,
        [UserRightMetadata(111, "Εμπορικό, Κινήσεις, Εισπράξεις")]
        Em_Txns_Incomes = 21,
        /// <summary>
        /// For incomes and payments the sub-right label ends in a plain "Μεταβολή" (change), not in
        /// the printed-document wording used for sales, purchases, transfers and production.
        /// </summary>
        [UserRightMetadata(290, "Εμπορικό, Κινήσεις, Εισπράξεις, Μεταβολή")]
        Em_Txns_Incomes_Update = 22,
        [UserRightMetadata(112, "Εμπορικό, Κινήσεις, Πληρωμές")]
        Em_Txns_Payments = 23,
        [UserRightMetadata(294, "Εμπορικό, Κινήσεις, Πληρωμές, Μεταβολή")]
        Em_Txns_Payments_Update = 24,
        [UserRightMetadata(113, "Εμπορικό, Κινήσεις, Εισαγωγές")]
        Em_Txns_Imports = 25,
        [UserRightMetadata(114, "Εμπορικό, Κινήσεις, Εξαγωγές")]
        Em_Txns_Exports = 26,
        /// <summary>
        /// Declared between exports (114) and transfers (115) but numbered 298, so code order does
        /// not follow declaration order here.
        /// </summary>
        [UserRightMetadata(298, "Εμπορικό, Κινήσεις, Διορθώσεις αποθήκης")]
        Em_Txns_Corrections = 27,
        [UserRightMetadata(115, "Εμπορικό, Κινήσεις, Διακίνηση")]
        Em_Txns_Transfers = 28,
        [UserRightMetadata(296, "Εμπορικό, Κινήσεις, Διακίνηση, Μεταβολή εκτυπωμένου")]
        Em_Txns_Transfers_Update_Printed = 29,
        [UserRightMetadata(116, "Εμπορικό, Κινήσεις, Παραγωγή")]
        Em_Txns_Production = 30,
        [UserRightMetadata(297, "Εμπορικό, Κινήσεις, Παραγωγή, Μεταβολή εκτυπωμένου")]
        Em_Txns_Production_Update_Printed = 31,
        [UserRightMetadata(279, "Εμπορικό, Κινήσεις, Δ.Εργασίας")]
        Em_Txns_WorkNotes = 32,
        [UserRightMetadata(117, "Εμπορικό, Κινήσεις, Κινήσεις Αξιογράφων")]
        Em_Txns_AxiogrTxns = 33,
        [UserRightMetadata(118, "Εμπορικό, Κινήσεις, Οικονομικές κινήσεις")]
        Em_Txns_Economic = 34,
        [UserRightMetadata(119, "Εμπορικό, Κινήσεις, Markup")]
        Em_Txns_Markup = 35,
        /// <summary>
        /// Printing invoices (120) and printing a pick list (273) are separate members with
        /// separate codes.
        /// </summary>
        [UserRightMetadata(120, "Εμπορικό, Κινήσεις, Εκτύπωση παραστατικών")]
        Em_Txns_PrintInvoices = 36,
        [UserRightMetadata(273, "Εμπορικό, Κινήσεις, Εκτύπωση Pick List")]
        Em_Txns_PrintPickList = 37,
        [UserRightMetadata(121, "Εμπορικό, Κινήσεις, Κλείσιμο εκκρεμών")]
        Em_Txns_ClosePendings = 38,
        #endregion

        #region Ημερολόγια
        /// <summary>
        /// Journal rights: codes 122 to 133 rise through the list, while the corrections, transfer
        /// and production journals (306 to 308), Intrastat (299 to 301), bridge checks (302, 303),
        /// file export (310) and work notes (280) use later codes placed among them.
        /// </summary>
        [UserRightMetadata(122, "Εμπορικό, Ημερολόγια, Πωλήσεων")]
        Em_Journals_Sales = 39,
        [UserRightMetadata(123, "Εμπορικό, Ημερολόγια, Αγορών")]
        Em_Journals_Purchases = 40,
        [UserRightMetadata(124, "Εμπορικό, Ημερολόγια, Εισπράξεων")]
        Em_Journals_Incomes = 41,
        [UserRightMetadata(125, "Εμπορικό, Ημερολόγια, Πληρωμών")]
        Em_Journals_Payments = 42,
        [UserRightMetadata(126, "Εμπορικό, Ημερολόγια, Εισαγωγών")]
        Em_Journals_Imports = 43,
        [UserRightMetadata(127, "Εμπορικό, Ημερολόγια, Εξαγωγών")]
        Em_Journals_Exports = 44,
        [UserRightMetadata(306, "Εμπορικό, Ημερολόγια, Διορθώσεων")]
        Em_Journals_Corrections = 45,
        [UserRightMetadata(307, "Εμπορικό, Ημερολόγια, Διακίνησης")]
        Em_Journals_Diakinisi = 46,
        [UserRightMetadata(308, "Εμπορικό, Ημερολόγια, Παραγωγής")]
        Em_Journals_Paragogi = 47,
        [UserRightMetadata(128, "Εμπορικό, Ημερολόγια, Κινήσεων αξιογράφων")]
        Em_Journals_AxiogrTxns = 48,
        [UserRightMetadata(129, "Εμπορικό, Ημερολόγια, Οικονομικών κινήσεων")]
        Em_Journals_Economic = 49,
        [UserRightMetadata(130, "Εμπορικό, Ημερολόγια, Υποκαταστήματος")]
        Em_Journals_Branch = 50,
        /// <summary>
        /// The three Intrastat rights make showing the data, creating the export file and showing
        /// that file separate members.
        /// </summary>
        [UserRightMetadata(299, "Εμπορικό, Ημερολόγια, Intrastat Εμφάνιση δεδομένων")]
        Em_Journals_Intrastat_Show_Data = 51,
        [UserRightMetadata(300, "Εμπορικό, Ημερολόγια, Intrastat Δημιουργία αρχείου")]
        Em_Journals_Intrastat_Export_Data = 52,
        [UserRightMetadata(301, "Εμπορικό, Ημερολόγια, Intrastat Εμφάνιση αρχείου")]
        Em_Journals_Intrastat_Show_Exported = 53,
        [UserRightMetadata(302, "Εμπορικό, Ημερολόγια, Ελέγχου γέφυρας, Πωλήσεων")]
        Em_Journals_Bridge_Check_Sales = 54,
        [UserRightMetadata(303, "Εμπορικό, Ημερολόγια, Ελέγχου γέφυρας, Αγορών")]
        Em_Journals_Bridge_Check_Purchases = 55,
        [UserRightMetadata(310, "Εμπορικό, Ημερολόγια, Εξαγωγής σε αρχείο")]
        Em_Journals_Export = 56,
        [UserRightMetadata(131, "Εμπορικό, Ημερολόγια, Αξιόγραφα")]
        Em_Journals_Axiografa = 57,
        [UserRightMetadata(132, "Εμπορικό, Ημερολόγια, Ληξιάριο")]
        Em_Journals_Lixiario = 58,
        [UserRightMetadata(133, "Εμπορικό, Ημερολόγια, Cashflow")]
        Em_Journals_Cashflow = 59,
        [UserRightMetadata(280, "Εμπορικό, Ημερολόγια, Δελτίων Εργασίας")]
        Em_Journals_WorkNotes = 60,
        #endregion

        #region Εμπορεύματα
        /// <summary>
        /// Item report rights; codes run from 134 up, with later additions in the 270 to 311 range.
        /// </summary>
        [UserRightMetadata(134, "Εμπορικό, Αποθήκη, Ευρετήρια")]
        Em_Items_Evretiria = 61,

        /// <summary>
        /// Each item report right from Em_Items_Evretiria to Em_Items_EtikettesPartidon takes the
        /// next code, so for values 61 to 79 the code is the value plus 73: Timokatalogoi is value
        /// 62 with code 135, and EtikettesPartidon is value 79 with code 152.
        /// </summary>
        [UserRightMetadata(135, "Εμπορικό, Αποθήκη, Τιμοκατάλογοι")]
        Em_Items_Timokatalogoi = 62,

        [UserRightMetadata(136, "Εμπορικό, Αποθήκη, Απογραφή")]
        Em_Items_Apografi = 63,

        [UserRightMetadata(137, "Εμπορικό, Αποθήκη, Υπόλοιπα")]
        Em_Items_Ypoloipa = 64,

        [UserRightMetadata(138, "Εμπορικό, Αποθήκη, Ισοζύγιο Χρήσης")]
        Em_Items_IsozygioXrhshs = 65,

        [UserRightMetadata(139, "Εμπορικό, Αποθήκη, Ισοζύγιο Περιόδου")]
        Em_Items_IsozygioPeriodou = 66,

        [UserRightMetadata(140, "Εμπορικό, Αποθήκη, Καρτέλλες")]
        Em_Items_Kartelles = 67,

        [UserRightMetadata(141, "Εμπορικό, Αποθήκη, Προτεινόμενες Αγορές")]
        Em_Items_ProteinomenesAgores = 68,

        [UserRightMetadata(142, "Εμπορικό, Αποθήκη, Μικτό κέρδος")]
        Em_Items_MiktoKerdos = 69,

        [UserRightMetadata(143, "Εμπορικό, Αποθήκη, Πορεία Πωλήσεων")]
        Em_Items_PoreiaPoliseon = 70,

        [UserRightMetadata(144, "Εμπορικό, Αποθήκη, Μη ενεργά είδη")]
        Em_Items_MhEnergaEidh = 71,

        [UserRightMetadata(145, "Εμπορικό, Αποθήκη, Συντελεστές")]
        Em_Items_Syntelestes = 72,

        [UserRightMetadata(146, "Εμπορικό, Αποθήκη, Συντελεστές Καθ. Κέρδους")]
        Em_Items_SyntelestesKK = 73,

        [UserRightMetadata(147, "Εμπορικό, Αποθήκη, Ετικέττες")]
        Em_Items_Labels = 74,

        [UserRightMetadata(148, "Εμπορικό, Αποθήκη, Συνταγές")]
        Em_Items_Recipes = 75,
        
        /// <summary>
        /// The four lot (Παρτίδες) rights cover lots, lot balances, lot cards and lot labels, with
        /// codes 149 to 152.
        /// </summary>
        [UserRightMetadata(149, "Εμπορικό, Αποθήκη, Παρτίδες")]
        Em_Items_Partides = 76,

        [UserRightMetadata(150, "Εμπορικό, Αποθήκη, Υπόλοιπα παρτίδων")]
        Em_Items_YpoloipaPartidon = 77,

        [UserRightMetadata(151, "Εμπορικό, Αποθήκη, Καρτέλλες παρτίδων")]
        Em_Items_KartellesPartidon = 78,

        [UserRightMetadata(152, "Εμπορικό, Αποθήκη, Ετικέττες παρτίδων")]
        Em_Items_EtikettesPartidon = 79,
        
        /// <summary>
        /// Until root scheme version 10 this shared code 153 with Em_Customers_Evertiria below;
        /// UserTable's migration gives its own code to the users who held 153.
        /// </summary>
        [UserRightMetadata(311, "Εμπορικό, Αποθήκη, FIFO")]
        Em_Items_Fifo = 80,
        
        /// <summary>
        /// The serial-number and dimension rights use codes 292, 305, 274, 309 and 275 in that
        /// order, so codes stop rising within this stretch.
        /// </summary>
        [UserRightMetadata(292, "Εμπορικό, Αποθήκη, Σειριακοί Αριθμοί")]
        Em_Items_SerialNumbersReport = 81,
        
        [UserRightMetadata(305, "Εμπορικό, Αποθήκη, Ετικέττες σειριακών")]
        Em_Items_SerialNumbersLabels = 82,

        [UserRightMetadata(274, "Εμπορικό, Αποθήκη, Υπόλοιπα διαστάσεων")]
        Em_Items_DimensionsYpoloipa = 83,

        [UserRightMetadata(309, "Εμπορικό, Αποθήκη, Καρτέλλες διαστάσεων")]
        Em_Items_DimensionsKartelles = 84, 

        [UserRightMetadata(275, "Εμπορικό, Αποθήκη, Ετικέττες διαστάσεων")]
        Em_Items_DimensionsEtikettes = 85,
        
        /// <summary>
        /// Customer rights take codes 153 to 162 in declaration order, with KartellesSympsifiz
        /// (281) placed after Kartelles (156), and Warranties (282) and Installations (283) ending
        /// the group.
        /// </summary>
        [UserRightMetadata(153, "Εμπορικό, Πελάτες, Ευρετήρια")]
        Em_Customers_Evertiria = 86,

        [UserRightMetadata(154, "Εμπορικό, Πελάτες, Ισοζύγιο χρήσης")]
        Em_Customers_IsozygioXrisis = 87, 

        [UserRightMetadata(155, "Εμπορικό, Πελάτες, Ισοζύγιο περιόδου")]
        Em_Customers_IsozygioPeriodou = 88,

        [UserRightMetadata(156, "Εμπορικό, Πελάτες, Καρτέλλες")]
        Em_Customers_Kartelles = 89,

        [UserRightMetadata(281, "Εμπορικό, Πελάτες, Καρτέλλες συμψηφισμού")]
        Em_Customers_KartellesSympsifiz = 90,

        [UserRightMetadata(157, "Εμπορικό, Πελάτες, Καθυστέρηση υπολοίπων")]
        Em_Customers_KathisterisiYpoloipon = 91,
        
        [UserRightMetadata(158, "Εμπορικό, Πελάτες, Μη ενεργοί πελάτες")]
        Em_Customers_MhEnergoiPelates = 92,
        
        [UserRightMetadata(159, "Εμπορικό, Πελάτες, Πορεία πωλήσεων")]
        Em_Customers_PoreiaPolhseon = 93,

        [UserRightMetadata(160, "Εμπορικό, Πελάτες, Ανάλυση πωλήσεων")]
        Em_Customers_AnalysiPoliseon = 94,

        [UserRightMetadata(161, "Εμπορικό, Πελάτες, Ετικέττες")]
        Em_Customers_Etikettografos = 95,

        [UserRightMetadata(162, "Εμπορικό, Πελάτες, Ελεγχος ΑΦΜ")]
        Em_Customers_ElegxosAFM = 96,

        [UserRightMetadata(282, "Εμπορικό, Πελάτες, Εγγυήσεις")]
        Em_Customers_Warranties = 97,

        [UserRightMetadata(283, "Εμπορικό, Πελάτες, Εγκαταστάσεις")]
        Em_Customers_Installations = 98,

        /// <summary>
        /// The vendor rights and the account rights after them have no gaps: values 99 to 112 map
        /// to codes 163 to 176, and in each case the code is the value plus 64.
        /// </summary>
        [UserRightMetadata(163, "Εμπορικό, Προμηθευτές, Ευρετήρια")]
        Em_Vendors_Evertiria = 99,

        [UserRightMetadata(164, "Εμπορικό, Προμηθευτές, Ισοζύγιο χρήσης")]
        Em_Vendors_IsozygioXrisis = 100,
        
        [UserRightMetadata(165, "Εμπορικό, Προμηθευτές, Ισοζύγιο περιόδου")]
        Em_Vendors_IsozygioPeriodou = 101,
        
        [UserRightMetadata(166, "Εμπορικό, Προμηθευτές, Καρτέλλες")]
        Em_Vendors_Kartelles = 102,

        [UserRightMetadata(167, "Εμπορικό, Προμηθευτές, Καθυστέρηση υπολοίπων")]
        Em_Vendors_KathisterisiYpoloipon = 103,
        
        [UserRightMetadata(168, "Εμπορικό, Προμηθευτές, Μη ενεργοί προμηθευτές")]
        Em_Vendors_MhEnergoiPromitheutes = 104,

        [UserRightMetadata(169, "Εμπορικό, Προμηθευτές, Πορεία αγορών")]
        Em_Vendors_PoreiaAgoron = 105,

        [UserRightMetadata(170, "Εμπορικό, Προμηθευτές, Ανάλυση αγορών")]
        Em_Vendors_AnalysiAgoron = 106,

        [UserRightMetadata(171, "Εμπορικό, Προμηθευτές, Ετικέττες")]
        Em_Vendors_Etikettografos = 107,

        [UserRightMetadata(172, "Εμπορικό, Προμηθευτές, Ελεγχος ΑΦΜ")]
        Em_Vendors_ElegxosAFM = 108,
        
        [UserRightMetadata(173, "Εμπορικό, Λογαριασμοί, Ευρετήρια")]
        Em_Accounts_Evertiria = 109,

        [UserRightMetadata(174, "Εμπορικό, Λογαριασμοί, Ισοζύγιο χρήσης")]
        Em_Accounts_IsozygioXrisis = 110,
        
        [UserRightMetadata(175, "Εμπορικό, Λογαριασμοί, Ισοζύγιο περιόδου")]
        Em_Accounts_IsozygioPeriodou = 111,

        [UserRightMetadata(176, "Εμπορικό, Λογαριασμοί, Καρτέλλες")]
        Em_Accounts_Kartelles = 112,

        /// <summary>
        /// Running reports from the menu (177) and designing them (178) are distinct members, as
        /// are the matching external-data pair at 185 and 186.
        /// </summary>
        [UserRightMetadata(177, "Εμπορικό, Αναφορές, Εκτέλεση από το μενού")]
        Em_ReportGenerator_Execute = 113,
        
        [UserRightMetadata(178, "Εμπορικό, Αναφορές, Σχεδίαση")]
        Em_ReportGenerator_Design = 114,
        
        /// <summary>
        /// Helper rights take codes 179 to 187, except the storage-locations right, which has 304
        /// and follows Company, and the incoming-records right, which has 284 and comes at the end.
        /// </summary>
        [UserRightMetadata(179, "Εμπορικό, Βοηθητικά, Εταιρία")]
        Em_Helpful_Company = 115,

        [UserRightMetadata(304, "Εμπορικό, Βοηθητικά, Αποθηκευτικοί χώροι")]
        Em_Helpful_Warehouses = 116, 
        
        [UserRightMetadata(180, "Εμπορικό, Βοηθητικά, Εκτυπωτές")]
        Em_Helpful_Printers = 117,
        
        [UserRightMetadata(181, "Εμπορικό, Βοηθητικά, Θεώρηση χαρτιού")]
        Em_Helpful_Xarti = 118,
        
        [UserRightMetadata(182, "Εμπορικό, Βοηθητικά, Ελεγχος γέφυρας")]
        Em_Helpful_CheckBridge = 119,
        
        [UserRightMetadata(183, "Εμπορικό, Βοηθητικά, Παράμετροι")]
        Em_Helpful_Params = 120,
        
        [UserRightMetadata(184, "Εμπορικό, Βοηθητικά, Εκτύπωση παραμέτρων")]
        Em_Helpful_PrintParams = 121,

        [UserRightMetadata(185, "Εμπορικό, Βοηθητικά, Εξωτερικά δεδομένα, Εκτέλεση από το μενού")]
        Em_Helpful_ExternalData_Execute = 122,
        
        [UserRightMetadata(186, "Εμπορικό, Βοηθητικά, Εξωτερικά δεδομένα, Σχεδίαση")]
        Em_Helpful_ExternalData_Design = 123,
        
        [UserRightMetadata(187, "Εμπορικό, Βοηθητικά, Εξωτερικά δεδομένα, Ενημέρωση από Excel")]
        Em_Helpful_UpdateFromExcel = 124,

        [UserRightMetadata(284, "Εμπορικό, Βοηθητικά, Εισερχόμενες Εγγραφές")]
        Em_Helpful_ImportBridge = 125,

        /// <summary>
        /// Closing rights: changing year, company or storage location, opening and closing the
        /// year, and stock taking take codes 188 to 193; cash register totals take 285.
        /// </summary>
        [UserRightMetadata(188, "Εμπορικό, Κλεισίματα, Αλλαγή χρήσης")]
        Em_Closings_ChangeYear = 126, 
        
        [UserRightMetadata(189, "Εμπορικό, Κλεισίματα, Αλλαγή εταιρίας")]
        Em_Closings_ChangeCompany = 127, 
        
        [UserRightMetadata(190, "Εμπορικό, Κλεισίματα, Αλλαγή αποθ. χώρου")]
        Em_Closings_ChangeStorage = 128, 
        
        [UserRightMetadata(191, "Εμπορικό, Κλεισίματα, Ανοιγμα έτους")]
        Em_Closings_OpenYear = 129, 
        
        [UserRightMetadata(192, "Εμπορικό, Κλεισίματα, Κλείσιμο έτους")]
        Em_Closings_CloseYear = 130, 
        
        [UserRightMetadata(193, "Εμπορικό, Κλεισίματα, Απογραφή αποθήκης")]
        Em_Closings_ItemsInventory = 131, 

        [UserRightMetadata(285, "Εμπορικό, Κλεισίματα, Σύνολα Ταμειακών")]
        Em_Closings_CashRegistersTotals = 132, 

        /// <summary>
        /// The overview rights close the enum with values 133 to 137 and codes 194 to 198; the
        /// highest code in the enum is 311, on Em_Items_Fifo, not on the last member.
        /// </summary>
        [UserRightMetadata(194, "Εμπορικό, Λοιπά, Εικόνα πωλητών")]
        Em_Rest_SalesmenImage = 133, 
        
        [UserRightMetadata(195, "Εμπορικό, Λοιπά, Γενική εικόνα")]
        Em_Rest_GeneralImage = 134, 
        
        [UserRightMetadata(196, "Εμπορικό, Λοιπά, Εικόνα ΦΠΑ")]
        Em_Rest_VatImage = 135, 
        
        [UserRightMetadata(197, "Εμπορικό, Λοιπά, Εικόνα πωλήσεων")]
        Em_Rest_SalesImage = 136, 
        
        [UserRightMetadata(198, "Εμπορικό, Λοιπά, Εικόνα αγορών")]
        Em_Rest_PurchasesImage = 137, 

        #endregion

        #endregion
    }
}
