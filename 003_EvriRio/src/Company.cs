/*
 * Maps a company row onto Id and Name values kept in the ID and NAME slots. It copies them from
 * SYSID and COMPANY after a load, and back before each insert or update. It renders the record as
 * an empty XML element with id and title attributes.
 */
using EvriRio.XML;

namespace EvriRio
{
  public class Company : Record
  {
    public Company(Table table)
      : base(table)
    {
    }

    public override Node ToTabletXmlNode(string tagName)
    {
      Node node = new Node(tagName);
      node.SetAttribute("id", this.Id);
      node.SetAttribute("title", this.Name);
      node.EmptyElement = true; // Disable full tagging...
      return node;
    }

    //-------
    // Custom 1:1 Memebers
    //-------
    private void unpackProperties()
    {
      this.Id = Cv.ToString(this["SYSID"]);
      this.Name = Cv.ToString(this["COMPANY"]);
    }

    private void packProperties()
    {
      this["SYSID"] = this.Id;
      this["COMPANY"] = this.Name;
    }

    private void clearProperties()
    {
      this.Id = string.Empty;
      this.Name = string.Empty;
    }


    protected override void onAfterLoad()
    {
      // Unpacking runs before the base hook, so anything raised there already sees Id and Name
      // filled.
      unpackProperties();
      base.onAfterLoad();
    }

    protected override void onAfterClear()
    {
      clearProperties();
      base.onAfterClear();
    }

    protected override void onBeforeInsert()
    {
      // Packing runs before the base call, so BeforeInsert handlers and the later InsertRec see
      // SYSID and COMPANY already set.
      packProperties();
      base.onBeforeInsert();
    }

    protected override void onBeforeUpdate()
    {
      packProperties();
      base.onBeforeUpdate();
    }


    //---- Embedded property definitions
    public string Id
    {
      get { return Cv.ToString(this["ID"]); }
      set { this["ID"] = value; }
    }
    public string Name
    {
      get { return Cv.ToString(this["NAME"]); }
      set { this["NAME"] = value; }
    }
  }
}
