using System;
using System.Linq;

namespace EvriRio
{
    /// <summary>
    /// Some mathematical supplements for .NET functionality.
    /// </summary>
    public static class QuarofenMath
    {
        /// <summary>
        /// Rounds to nearest, .5 rounds up. So QuarofenMath.Round(0.5m, 0) = 1
        /// </summary>
        public static decimal Round(this decimal value, int decimalDigits)
        {
            // decimal.Round defaults to banker's rounding (2.5 gives 2); AwayFromZero makes 2.5
            // give 3 and -2.5 give -3.
            return decimal.Round(value, decimalDigits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// If the number is within the given range, the number is returned unchanged.
        /// Otherwise, if the number is lower than the lowest limit, it is replaced by it.
        /// Otherwise, if the number is higher than the highest limit, it is replaced by it.
        /// </summary>
        public static int InRange(int num, int lowest, int highest)
        {
            if (num < lowest) { return lowest; }
            if (num > highest) { return highest; }
            return num;
        }
        /// <summary>
        /// If the number is within the given range, the number is returned unchanged.
        /// Otherwise, if the number is lower than the lowest limit, it is replaced by it.
        /// Otherwise, if the number is higher than the highest limit, it is replaced by it.
        /// </summary>
        public static decimal InRange(decimal num, decimal lowest, decimal highest)
        {
            if (num < lowest) { return lowest; }
            if (num > highest) { return highest; }
            return num;
        }

        /// <summary>
        /// amount goes from clean to mixed
        /// vat_percent is in the form 17 (for 17%)
        /// </summary>
        public static decimal AddVat(decimal amount, decimal vat_percent)
        {
            // 24 percent gives a multiplier of 1.24, so 100 becomes 124.
            decimal vat_multiplier = 1 + vat_percent / 100;
            return amount * vat_multiplier;
        }
        /// <summary>
        /// amount goes from mixed to clean
        /// vat_percent is in the form 17 (for 17%)
        /// </summary>
        public static decimal RemoveVat(decimal amount, decimal vat_percent)
        {
            decimal vat_multiplier = 1 + vat_percent / 100;
            // 124 at 24 percent gives 100; the result is not rounded and may carry many decimals.
            return amount / vat_multiplier;
        }
        /// <summary>
        /// amount is mixed
        /// vat_percent is in the form 17 (for 17%)
        /// </summary>
        public static decimal GetVatFromMixed(decimal amount, decimal vat_percent)
        {
            // Same as amount times rate over (100 + rate): 124 at 24 percent gives 24.
            return amount - RemoveVat(amount, vat_percent);
        }
        /// <summary>
        /// amount is clean
        /// vat_percent is in the form 17 (for 17%)
        /// </summary>
        public static decimal GetVatFromClean(decimal amount, decimal vat_percent)
        {
            decimal vat_multiplier = vat_percent / 100;
            return amount * vat_multiplier;
        }
        
        /// <summary>
        /// Applies the discount.
        /// Discount: eg 5 means 5%, 15 means 15% etc
        /// </summary>
        /// <returns>the resulting discounted amount</returns>
        public static decimal ApplyDiscount(decimal amount, decimal disc_percent)
        {
            // Percentages above 100 give a negative result; 100 gives zero.
            decimal disc_multiplier = (100 - disc_percent) / 100;
            return amount * disc_multiplier;
        }
        public static decimal ApplyDiscount(decimal amount, decimal disc1_percent, decimal disc2_percent)
        {
            // Discounts compound rather than add: 10 then 10 percent turns 100 into 81, not 80.
            amount = ApplyDiscount(amount, disc1_percent);
            amount = ApplyDiscount(amount, disc2_percent);
            return amount;
        }
        public static decimal ApplyDiscount(decimal amount, decimal disc1_percent, decimal disc2_percent, decimal disc3_percent)
        {
            amount = ApplyDiscount(amount, disc1_percent);
            amount = ApplyDiscount(amount, disc2_percent);
            amount = ApplyDiscount(amount, disc3_percent);
            return amount;
        }
        /// <summary>
        /// Returns the amount of the discount for the given initial amount
        /// and applied discount percentage
        /// </summary>
        public static decimal GetDiscAmount(decimal initial_amount, decimal disc_percent)
        {
            decimal disc_multiplier = disc_percent / 100;
            return initial_amount * disc_multiplier;
        }
        /// <summary>
        /// The opposite of ApplyDiscount
        /// Returns the discount percentage that converts initialAmount into finalAmount
        /// Returns -1 in case the finalAmount is higher than the initialAmount
        /// </summary>
        public static decimal GetDiscPercentage(decimal initial_amount, decimal final_amount)
        {
            // Equal amounts are checked first so a zero-to-zero call returns 0 without dividing.
            if (final_amount == initial_amount) { return decimal.Zero; }
            if (initial_amount == decimal.Zero) { return decimal.Zero; }
            decimal diff = initial_amount - final_amount;
            if (diff < decimal.Zero) { return -1; }
            // 100 to 81 gives 19, the single discount equivalent to a 10 plus 10 percent chain.
            return diff / initial_amount * 100;
        }
        /// <summary>
        /// Opposite of ApplyDiscount (reversal)
        /// </summary>
        /// <param name="discounted_amount">final amount with discount applied</param>
        /// <param name="disc_percent">in the form 10 for 10%</param>
        /// <returns>original amount before discount was applied</returns>
        public static decimal UnapplyDiscount(decimal discounted_amount, decimal disc_percent)
        {
            decimal disc_multiplier = (100 - disc_percent) / 100;
            // A 100 percent discount cannot be reversed; decimal.MaxValue is returned instead of
            // dividing by zero.
            if (disc_multiplier == decimal.Zero) { return decimal.MaxValue; }
            return discounted_amount / disc_multiplier;
        }

        /// <summary>
        /// Spreads an extra charge over a line proportionally: with a subtotal of 200, an extra
        /// charge of 20 and an amount of 50, the result is 55.
        /// </summary>
        public static decimal ApplyEpibar(decimal amount, decimal subsTotal, decimal epsubsTotal)
        {
            // Only a zero extra charge is guarded; a zero subTotal with a non-zero charge throws
            // DivideByZeroException.
            if (epsubsTotal == decimal.Zero) { return amount; }
            decimal fraction = epsubsTotal / subsTotal;
            decimal epibar = amount * fraction;
            return amount + epibar;
        }
    }
}
