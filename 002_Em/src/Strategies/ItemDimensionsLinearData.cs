/*
 * Holds one linear combination of item dimension codes (size, color and a third code) together
 * with an amount. SetDimension and GetDimension reach the three codes through ItemDimension, so
 * callers can loop over the dimensions generically.
 */
namespace Em.Strategies
{
    public class ItemDimensionsLinearData
    {
        public string SizeCode = string.Empty;
        public string ColorCode = string.Empty;
        public string ThirdCode = string.Empty;

        public decimal Amount = 0;

        public void SetDimension(ItemDimension dimension, string value)
        {
            // Any other dimension value is ignored, and all codes stay unchanged.
            if (dimension == ItemDimension.Color)
                this.ColorCode = value;
            else if (dimension == ItemDimension.Size)
                this.SizeCode = value;
            else if (dimension == ItemDimension.Third)
                this.ThirdCode = value;
        }
        public string GetDimension(ItemDimension dimension)
        {
            if (dimension == ItemDimension.Color)
                return this.ColorCode;
            else if (dimension == ItemDimension.Size)
                return this.SizeCode;
            else if (dimension == ItemDimension.Third)
                return this.ThirdCode;
            // Unmatched dimensions read as an empty string, the same as the fields' initial
            // values.
            return string.Empty;
        }
        public override string ToString()
        {
            return "Sz=" + this.SizeCode + ", Clr=" + this.ColorCode + ", 3d=" + this.ThirdCode + ", Amount=" + this.Amount;
        }
    }
}
