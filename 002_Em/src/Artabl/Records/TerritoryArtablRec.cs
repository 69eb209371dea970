namespace Em.Artabl.Records
{
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα ΤΕΡΙΤΟΡΙΟ
	/// </summary>
  class TerritoryArtablRec : ArtablRec
  {
    public TerritoryArtablRec(Table table)
      : base(table)
    { }

  }
}
