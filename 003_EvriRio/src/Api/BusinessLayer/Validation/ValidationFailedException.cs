/*
 * An exception carrying the object that failed validation, the scenario it was checked for and the
 * ValidationResult listing the errors; the factory's validateObject throws it.
 */
using System;

namespace EvriRio.Api.BusinessLayer.Validation
{
    class ValidationFailedException : Exception
    {
        private Object obj;
        private ValidationScenario scenario;
        private ValidationResult validationResult;

        /// <summary>
        /// The base Exception gets no message, so the details are only in these properties.
        /// </summary>
        public ValidationFailedException(Object obj, ValidationScenario scenario, ValidationResult validationResult)
        {
            this.obj = obj;
            this.scenario = scenario;
            this.validationResult = validationResult;
        }

        public Object Object
        {
            get { return obj; }
        }

        public ValidationScenario Scenario
        {
            get { return scenario; }
        }

        public ValidationResult ValidationResult
        {
            get { return validationResult; }
        }
    }
}
