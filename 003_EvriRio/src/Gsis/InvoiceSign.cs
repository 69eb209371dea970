namespace EvriRio.Gsis
{
    /// <summary>
    /// Sign of an invoice for the tax-authority returns. Values are implicit: Zero 0, Plus 1, Minus
    /// 2, InverseOfCanceledInvoice 3, PlusVatPlusServiceValueMinusPurchValue 4, so do not reorder
    /// or insert members.
    /// </summary>
    public enum InvoiceSign
    {
        Zero,
        Plus, 
        Minus, 

        // τιμολόγιο που ακυρώθηκε, δημιουργείται δηλαδή το αντίθετο παραστατικό με αυτό που ακυρώθηκε
        // τα πεδία των ποσών ετίθενται αρνητικά, το προμ/πης ίδιο, ενώ το πεδίο SIGNS =
        // (αντίθετα με το τι ζητάει η κίνηση 'Ακυρωμένο'). Ο τύπος αναγνώρισης είναι ότι
        // το SIGNS = 3 
        InverseOfCanceledInvoice, 

        // Μεγάλες επιχειρήσεις, αγορές για προς μεταπώληση χωρίς και με ταυτόχρονη αγορά υπηρεσίας
        // σημειωτέον ότι εδώ, κατ'εξαίρεση πάω με το συγκεκριμένο enum διότι έτσι το ζητάει
        // η υπουργική απόφαση (και δε ξέρω αν υπήρχε κάποιο συγκεκριμένο αριθμός ανάγνωσης από
        // την κίνηση 'Ακυρωμένο' ή 'Αντίθετο')
        PlusVatPlusServiceValueMinusPurchValue,  
    }
}
