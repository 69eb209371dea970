/*
 * Vendor record whose inherited PersonCode is mapped to the VENDNO column, with typed access to
 * two more string columns.
 */
namespace Sx
{
    using EvriRio;

    public class SxVendorRec : SxPersonRec
    {
        public SxVendorRec( Table table )
            : base( table )
        {
            Clear();
        }

        public string VendNo { get { return strField( "VENDNO" ); } set { setField( "VENDNO", value ); } }
        /// <summary>
        /// Code that works through the base SxPersonRec reads and writes VENDNO via this override.
        /// </summary>
        public override string PersonCode { get { return VendNo; } set { VendNo = value; } }
        public string Antiprosopos { get { return strField( "ANTIPR" ); } set { setField( "ANTIPR", value ); } }
        public string PrPlhr { get { return strField( "PRPLHR" ); } set { setField( "PRPLHR", value ); } }
    }
}
