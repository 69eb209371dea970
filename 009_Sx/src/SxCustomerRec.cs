/*
 * Customer record whose inherited PersonCode is mapped to the CUSTNO column, plus typed access to
 * salesman and price-list code columns.
 */
namespace Sx
{
    using EvriRio;
    using Em;

    public class SxCustomerRec : SxPersonRec
    {
        public SxCustomerRec( Table table )
            : base( table )
        {
            Clear();
        }

        public string CustNo { get { return strField( "CUSTNO" ); } set { setField( "CUSTNO", value ); } }
        /// <summary>
        /// Code that works through the base SxPersonRec reads and writes CUSTNO via this override.
        /// </summary>
        public override string PersonCode { get { return CustNo; } set { CustNo = value; } }
        public string SalesMan { get { return strField( "SALESMN" ); } set { setField( "SALESMN", value ); } }
        public string PriceCode { get { return strField( "PRICECODE" ); } set { setField( "PRICECODE", value ); } }
    }
}
