/*
 * A validation rule that converts the value to int and passes when it lies between min and max
 * inclusive. Its default messages depend on the bounds in the same way as LengthRule's.
 */
using EvriRio.Api.BusinessLayer.Interfaces;
using System;

namespace EvriRio.Api.BusinessLayer.Validation
{
    class NumRangeRule : ValidationRule
    {
        private int min;
        private int max;

        public NumRangeRule(ValidationScenario scenario,
                            string propertyName,
                            int min,
                            int max,
                            string customErrorMessage = null)
            : base(scenario, propertyName, customErrorMessage)
        {
            this.min = min;
            this.max = max;
        }

        protected override bool testValue(object value)
        {
            // Convert.ToInt32 turns null into 0 and rounds fractions, so 10.6 becomes 11 and fails
            // a 1-to-10 range. Values that cannot be converted, or that fall outside the int
            // range, throw.
            int value2 = Convert.ToInt32(value);
            return (value2 >= min) && (value2 <= max);
        }

        protected override string getDefaultErrorMessage(string propertyCaption)
        {
            if (min == max)
                return "Η τιμή του \"" + propertyCaption + "\" πρέπει ισούται με " + min;
            
            if ((min != int.MinValue) && (max == int.MaxValue))
                return "Η τιμή του \"" + propertyCaption + "\" πρέπει να είναι ίση ή μεγαλύτερη του " + min;
            
            if ((min == int.MinValue) && (max != int.MaxValue))
                return "Η τιμη του \"" + propertyCaption + "\" πρέπει να είναι μικρότερη ή ίση του " + max;

            return "Η τιμή του \"" + propertyCaption + "\" πρέπει να είναι από " + min + " έως και " + max;
        }
    }
}
