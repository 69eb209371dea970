namespace Em.Artabl.Records
{
  using EvriRio;

	/// <summary>
	/// Εγγραφή στον πίνακα Υποκατηγορίες Αποθήκης
	/// </summary>
  class SkkArtablRec : ArtablRec
  {
    public SkkArtablRec(Table table)
      : base(table)
    { }

    public decimal Percentage { get { return decField("PA_PAR01"); } }
  }
}
