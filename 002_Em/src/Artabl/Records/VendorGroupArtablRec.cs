namespace Em.Artabl.Records
{
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα Ομάδες Προμηθευτών
	/// </summary>
  class VendorGroupArtablRec : ArtablRec
  {
    public VendorGroupArtablRec(Table table)
      : base(table)
    { }

  }
}
