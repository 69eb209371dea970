namespace Em.Artabl.Records
{
  using System;
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα Τ.Δ. Φορολογ.Κίνησης
	/// </summary>
  public class SalesTypeArtablRec : ArtablRec
  {
    public SalesTypeArtablRec(Table table)
      : base(table)
    { }

    /// (αφορά τις αποδείξεις) Σημαία που καθορίζει αν η κίνηση θα επηρεάσει τα αθροιστικμά απο την εφαρμογή της
    public string ApografiPostingInfo { get { return strField("PA_PAR01"); } }
    /// <summary>
    /// Each posting string is read by character position: the sign at 0, then Y/N flags at 2, 4 and
    /// 6. The odd positions are left as separators, so all later offsets depend on this layout.
    /// </summary>
    public int ApografiPostingSign { get { return QuarofenStr.Sign(ApografiPostingInfo, 0); } }
    public bool ApografiPostingItemsQty { get { return QuarofenStr.Yes(ApografiPostingInfo, 2); } }
    public bool ApografiPostingItemsValue { get { return QuarofenStr.Yes(ApografiPostingInfo, 4); } }
    public bool ApografiPostingCustomer { get { return QuarofenStr.Yes(ApografiPostingInfo, 6); } }

    /// (αφορά τις προσφορές) Σημαία που καθορίζει αν η κίνηση θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string OfferPostingInfo { get { return strField("PA_PAR02"); } }
    /// <summary>
    /// Offers use the same layout as receipts and add one flag at position 8.
    /// </summary>
    public int OfferPostingSign { get { return QuarofenStr.Sign(OfferPostingInfo, 0); } }
    public bool OfferPostingItemsQty { get { return QuarofenStr.Yes(OfferPostingInfo, 2); } }
    public bool OfferPostingItemsValue { get { return QuarofenStr.Yes(OfferPostingInfo, 4); } }
    public bool OfferPostingCustomer { get { return QuarofenStr.Yes(OfferPostingInfo, 6); } }
    public bool OfferPostingAllowEditPrinted { get { return QuarofenStr.Yes(OfferPostingInfo, 8); } }

    /// (αφορά τις παραγγελίες) Σημαία που καθορίζει αν η κίνηση θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string OrderPostingInfo { get { return strField("PA_PAR03"); } }
    /// <summary>
    /// Orders use the same layout as offers, including the flag at position 8.
    /// </summary>
    public int OrderPostingSign { get { return QuarofenStr.Sign(OrderPostingInfo, 0); } }
    public bool OrderPostingItemsQty { get { return QuarofenStr.Yes(OrderPostingInfo, 2); } }
    public bool OrderPostingItemsValue { get { return QuarofenStr.Yes(OrderPostingInfo, 4); } }
    public bool OrderPostingCustomer { get { return QuarofenStr.Yes(OrderPostingInfo, 6); } }
    public bool OrderPostingAllowEditPrinted { get { return QuarofenStr.Yes(OrderPostingInfo, 8); } }

    /// (αφορά τα δελτία αποστολής) Σημαία που καθορίζει αν η κίνηση θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string DelApPostingInfo { get { return strField("PA_PAR04"); } }
    /// <summary>
    /// Delivery notes use only positions 0 to 6, with no flag at 8.
    /// </summary>
    public int DelApPostingSign { get { return QuarofenStr.Sign(DelApPostingInfo, 0); } }
    public bool DelApPostingItemsQty { get { return QuarofenStr.Yes(DelApPostingInfo, 2); } }
    public bool DelApPostingItemsValue { get { return QuarofenStr.Yes(DelApPostingInfo, 4); } }
    public bool DelApPostingCustomer { get { return QuarofenStr.Yes(DelApPostingInfo, 6); } }

    /// Σημαία που καθορίζει αν η κίνηση είναι λιανική ή κανονική και αν θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string LianikiPostingInfo { get { return strField("PA_PAR05"); } }
    /// <summary>
    /// Unlike the receipt, offer, order and delivery signs, this one passes a third argument to
    /// Sign. The same call with that argument is repeated in IsLianinki.
    /// </summary>
    public int LianikiPostingSign { get { return QuarofenStr.Sign(LianikiPostingInfo, 0, 1); } }
    public bool LianikiPostingItemsQty { get { return QuarofenStr.Yes(LianikiPostingInfo, 2); } }
    public bool LianikiPostingItemsValue { get { return QuarofenStr.Yes(LianikiPostingInfo, 4); } }
    public bool LianikiPostingCustomer { get { return QuarofenStr.Yes(LianikiPostingInfo, 6); } }

    /// Σημαία που καθορίζει αν η κίνηση είναι χονδρική ή κανονική και αν θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string XondrikiPostingInfo { get { return strField("PA_PAR06"); } }
    /// <summary>
    /// Same layout and three-argument Sign call as the retail string.
    /// </summary>
    public int XondrikiPostingSign { get { return QuarofenStr.Sign(XondrikiPostingInfo, 0, 1); } }
    public bool XondrikiPostingItemsQty { get { return QuarofenStr.Yes(XondrikiPostingInfo, 2); } }
    public bool XondrikiPostingItemsValue { get { return QuarofenStr.Yes(XondrikiPostingInfo, 4); } }
    public bool XondrikiPostingCustomer { get { return QuarofenStr.Yes(XondrikiPostingInfo, 6); } }

    /// Σημαία που καθορίζει αν η κίνηση είναι εξαγωγής ή κανονική και αν θα επηρεάσει τα αθροιστικά απο την εφαρμογή της
    public string ExagogiPostingInfo { get { return strField("PA_PAR07"); } }
    /// <summary>
    /// Position 6 here feeds ExagogiShowOnKartella, not a customer flag as in the other strings.
    /// </summary>
    public int ExagogiPostingSign { get { return QuarofenStr.Sign(ExagogiPostingInfo, 0, 1); } }
    public bool ExagogiPostingItemsQty { get { return QuarofenStr.Yes(ExagogiPostingInfo, 2); } }
    public bool ExagogiPostingItemsValue { get { return QuarofenStr.Yes(ExagogiPostingInfo, 4); } }
    /// <summary>
    /// The offset matches the Customer flags of the other strings, but here it sets whether the
    /// entry shows on the kartella.
    /// </summary>
    public bool ExagogiShowOnKartella { get { return QuarofenStr.Yes(ExagogiPostingInfo, 6); } }

    /// Σημαία που καθορίζει αν η κίνηση θα επηρεάσει τα αθροιστικά που κρατούνται στην κάρτα του πελάτη.
    public string CustomerPostingInfo { get { return strField("PA_PAR08"); } }
    /// <summary>
    /// The customer string is packed tighter. Sign is at 0 and update at 2, then the sygg sign at 3
    /// and flags at 4, 5, 7 and 8. The cash code is at 10 to 13, the series at 14 to 15 and the
    /// print flag at 16.
    /// </summary>
    public int CustomerPostingSign { get { return QuarofenStr.Sign(CustomerPostingInfo, 0); } }
    public bool CustomerPostingUpdate { get { return QuarofenStr.Yes(CustomerPostingInfo, 2); } }

    // Ειδικό σύγγραμμα
    public int CustomerPostingSyggSign { get { return QuarofenStr.Sign(CustomerPostingInfo, 3); } }
    public bool CustomerPostingSyggArTim { get { return QuarofenStr.Yes(CustomerPostingInfo, 4); } }
    public bool CustomerPostingSyggAxTim { get { return QuarofenStr.Yes(CustomerPostingInfo, 5); } }

    /// Ειδικό σύγγραμμα για την περίπτωση που ο κωδικός σύγγραμματος είναι κατευθείαν κωδικός ταμείου
    public bool CustomerPostingSyggArPis { get { return QuarofenStr.Yes(CustomerPostingInfo, 7); } }
    public bool CustomerPostingSyggAxPis { get { return QuarofenStr.Yes(CustomerPostingInfo, 8); } }
    /// <summary>
    /// Four characters, trimmed. For example "AB  " becomes "AB".
    /// </summary>
    public string CustomerPostingCashInvCode { get { return QuarofenStr.SubStr(CustomerPostingInfo, 10, 4).Trim(); } }
    /// <summary>
    /// Two characters at 14 to 15, directly after the four-character cash code.
    /// </summary>
    public string CustomerPostingCashSeira { get { return QuarofenStr.SubStr(CustomerPostingInfo, 14, 2).Trim(); } }
    public bool CustomerPostingCashPrint { get { return QuarofenStr.Yes(CustomerPostingInfo, 16); } }

    /// Πληροφορίες αναγωγής ανάμεσα σε διαφορετικές μονάδες μέτρησης
    public string ConversionInfo { get { return strField("PA_PAR09"); } }

    /// Σύμβολο της φόρμας εκτύπωσης που θα χρησιμοποιείται
    public string PrintFormInfo { get { return strField("PA_PAR10"); } }

    /// Μηχανογραφικός κωδικός νέας οθόνης εισαγωγής
    public string BridgeArthro { get { return strField("PA_PAR11"); } }

    /// Πληροφορίες σχετικών τύπων
    public string RelatedEkremei { get { return strField("PA_PAR12"); } }

    // Πρόβλεψη αρίθμησης
    public string Abbreviation { get { return QuarofenStr.SubStr(PaPar13, 0, 4).Trim(); } }
    /// <summary>
    /// Characters 4 to 5 of the thirteenth parameter are converted to an integer. The abbreviation
    /// holds 0 to 3 of the same string. The GSIS values that follow start at 6.
    /// </summary>
    public int SuggestedSeries { get { return Cv.ToInteger(QuarofenStr.SubStr(PaPar13, 4, 2)); } }

    /// Πληροφορίες σχετικής αρίθμησης
    public string RelatedNumbering { get { return strField("PA_PAR14"); } }

    /// Μηχανογραφικός κωδικός τύπου. Χρησιμοποιείται για έλεγχο, λογιστική ενθάμμωση και αντιστοιχία τυποποιημένων κωδικών printform
    public string BridgeCode { get { return strField("PA_PAR15"); } }

    /// Πληροφορίες Παράστατου Φορολογίας Εισοδήματος
    /// [0] 1 - το παραστατικό συμπεριλαμβάνεται στο ΜΥΦ
    /// [2] Λ - το παραστατικό είναι λιανικής 
    /// [4] Α - το παραστατικό είναι πιστωτικό κατά λιανικής 
    /// [6] Α - το παραστατικό είναι ακυρωτικό λιανικής
    public string MyfInfo { get { return strField("PA_PAR16"); } }
    public bool MyfInfoInclude { get { return QuarofenStr.Yes(MyfInfo, 0); } }
    /// <summary>
    /// Each class string accepts the Latin and Greek letters in both cases. This lets the setting
    /// be typed on either keyboard layout.
    /// </summary>
    public bool MyfInfoIsLianiki { get { return QuarofenStr.CharClass(MyfInfo, 2, "LlΛλ"); } }
    public bool MyfInfoIsCredit { get { return QuarofenStr.CharClass(MyfInfo, 4, "AaΑα"); } }
    public bool MyfInfoIsVoid { get { return QuarofenStr.CharClass(MyfInfo, 6, "AaΑα"); } }

    /// "true" αν ο τύπος παραστατικού είναι παραγγελία ανεξάρτητα αν ο πίνακας παραστατικών διασυνέδεσης συμπληρώθηκε σωστά.
    public bool IsOrder { get { return QuarofenStr.Sign(OrderPostingInfo, 0, 1) != 0 && (QuarofenStr.Yes(OrderPostingInfo, 2) || QuarofenStr.Yes(OrderPostingInfo, 4) || QuarofenStr.Yes(OrderPostingInfo, 6)); } }
    /// "true" αν ο τύπος παραστατικού είναι προσφορά ανεξάρτητα αν ο πίνακας παραστατικών διασυνέδεσης συμπληρώθηκε σωστά.
    public bool IsOffer { get { return QuarofenStr.Sign(OfferPostingInfo, 0, 1) != 0 && (QuarofenStr.Yes(OfferPostingInfo, 2) || QuarofenStr.Yes(OfferPostingInfo, 4) || QuarofenStr.Yes(OfferPostingInfo, 6)); } }
    /// "true" αν ο τύπος παραστατικού είναι παραστατικό λιανικής.
    public bool IsLianinki { get { return QuarofenStr.Sign(LianikiPostingInfo, 0, 1) != 0 && (QuarofenStr.Yes(LianikiPostingInfo, 2) || QuarofenStr.Yes(LianikiPostingInfo, 4) || QuarofenStr.Yes(LianikiPostingInfo, 6)); } }

    /// <summary>
    /// Always returns an empty string and does not read any parameter.
    /// </summary>
    public string GsisInfo { get { return string.Empty; } }

    /// <summary>
    /// Layout of parameter 13 from here on: GSIS code at 6 to 9, series at 10 to 13, then one
    /// character each at 14 and 15. The trimmed results may be empty.
    /// </summary>
    public string GsisInvCode { get { return QuarofenStr.SubStr(PaParGet(13), 6, 4).Trim(); } }
    public string GsisSeira { get { return QuarofenStr.SubStr(PaParGet(13), 10, 4).Trim(); } }
    public string IsKaysimo { get { return QuarofenStr.SubStr(PaParGet(13), 14, 1).Trim(); } }
    public string AfmNeeded { get { return QuarofenStr.SubStr(PaParGet(13), 15, 1).Trim(); } }
    /// <summary>
    /// The first character of parameter 17 holds the modification rule. It is not trimmed, so a
    /// space stays a space.
    /// </summary>
    public string ModificationAllowed { get { return QuarofenStr.SubStr(PaParGet(17), 0, 1); } }
    /// <summary>
    /// The three checks read the same character. N means always, D means by user right, O means
    /// never, each in Latin or Greek.
    /// </summary>
    public bool ModificationAllowed_Always { get { return QuarofenStr.Yes(ModificationAllowed); } }
    public bool ModificationAllowed_UserRight { get { return QuarofenStr.CharClass(ModificationAllowed, "ΔδDd"); } }
    public bool ModificationAllowed_Never { get { return QuarofenStr.CharClass(ModificationAllowed, "OoΟο"); } }
    /// <summary>
    /// The first two characters of parameter 18. The replacement code and series follow at 2 to 5
    /// and 6 to 9.
    /// </summary>
    public string IntrastatTxnType { get { return QuarofenStr.SubStr(PaParGet(18), 0, 2).Trim(); } }
    /// <summary>
    /// Up to 25 characters starting right after the modification character at position 0.
    /// </summary>
    public string FHMCode { get { return QuarofenStr.SubStr(PaParGet(17), 1, 25).Trim(); } }
    public string ReplaceCode { get { return QuarofenStr.SubStr(PaParGet(18), 2, 4).Trim(); } }
    public string ReplaceSeira { get { return QuarofenStr.SubStr(PaParGet(18), 6, 4).Trim(); } }

  }
}
