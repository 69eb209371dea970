/*
 * Purchase payoff row that stores its counterparty in VENDNO. It exposes that value through the
 * base class's PersonNo, so code written against PersonNo reads and writes the vendor code.
 */
using EvriRio;
using Em.Artabl;

namespace Em
{
    public class PurchPayoffRec : SalePurchPayoffRec
    {
        #region Constructors..

        public PurchPayoffRec(EvriRio.Table table)
            : base(table)
        {
            Clear();
        }
        #endregion Constructors.. 

        #region Prop..

        public string VendNo
        {
            get { return strField("VENDNO"); }
            set { setField("VENDNO", value); }
        }
        #endregion Prop.. 

        #region Overrides..

        public override string PersonNo
        {
            get
            {
                return VendNo;
            }
            set
            {
                VendNo = value;
            }
        }
        #endregion Overrides.. 
    }
}
