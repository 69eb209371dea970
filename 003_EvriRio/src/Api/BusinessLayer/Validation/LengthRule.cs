/*
 * A validation rule that passes only when the value is a string whose length lies between min and
 * max, both inclusive. It builds a default message fitted to which bounds are set.
 */
using EvriRio.Api.BusinessLayer.Interfaces;

namespace EvriRio.Api.BusinessLayer.Validation
{
    class LengthRule : ValidationRule
    {
        private int min;
        private int max;

        public LengthRule(ValidationScenario scenario,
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
            if (value != null
                && value is string)
            {
                int value2 = ((string)value).Length;
                return (value2 >= min) && (value2 <= max);
            }

            // Null and any non-string, even a number, fail the rule.
            return false;
        }

        protected override string getDefaultErrorMessage(string propertyCaption)
        {
            // Bounds are checked in order: equal bounds, then only a lower bound (max is
            // int.MaxValue), then only an upper bound (min is int.MinValue), else both. With min 3
            // and max 10, the last message names both bounds.
            if (min == max)
                return "To πεδίο \"" + propertyCaption + "\" πρέπει να αποτελείται από " + min + " χαρακτήρες";
            
            if ((min != int.MinValue) && (max == int.MaxValue))
                return "Το πεδίο \"" + propertyCaption + "\" πρέπει να αποτελείται από τουλάχιστον " + min + " χαρακτήρες";
            
            if ((min == int.MinValue) && (max != int.MaxValue))
                return "Το πεδίο \"" + propertyCaption + "\" πρέπει να αποτελείται από το πολύ " + max + " χαρακτήρες";

            return "Το πεδίο \"" + propertyCaption + "\" πρέπει να αποτελείται από " + min + " έως " + max + " χαρακτήρες";
        }
    }
}
