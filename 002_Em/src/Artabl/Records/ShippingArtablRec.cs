namespace Em.Artabl.Records
{
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα Τρόποι Διακίνησης
	/// </summary>
  class ShippingArtablRec : ArtablRec
  {
    public ShippingArtablRec(Table table)
      : base(table)
    { }

    // Κατηγορία διακίνησης (για Intrastat)
    public string IntrastatTransferType { get { return QuarofenStr.SubStr(PaPar01, 0, 1); } }

  }
}
