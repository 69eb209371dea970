/*
 * Runs every test unit that EvriRio's AssemblyScanner finds in the assembly holding Cv. Each
 * outcome is collected as a line of text, and the test fails unless every line reports Passed.
 */
using System.Collections.Generic;
using EvriRio;
using AssemblyScanner = EvriRio.UnitTesting.AssemblyScanner;
using TestResult = EvriRio.UnitTesting.TestResult;
using TestUnit = EvriRio.UnitTesting.TestUnit;
using Xunit;

namespace Tests.EvriRio
{
    public class InSourceTestUnitsTests
    {
        /// <summary>EvriRio's own test units (src/Tests), found and run by its AssemblyScanner.</summary>
        [Fact]
        public void EveryInSourceTestMethodPasses()
        {
            var outcomes = new List<string>();
            foreach (TestUnit unit in AssemblyScanner.FindTestUnits(typeof(Cv).Assembly))
            {
                // One instance is shared by all of the unit's methods, which run in the order
                // Methods lists them.
                object instance = unit.CreateClassInstance();
                foreach (var method in unit.Methods)
                {
                    TestResult result = unit.RunTestMethod(instance, method);
                    // The message and exception are included in the line so that a failing assert
                    // shows them.
                    outcomes.Add(result.ClassName + "." + result.MethodName + ": " + result.Outcome + " " + result.Message + " " + result.Exception);
                }
            }
            // An empty list would mean the scanner found nothing, which fails here instead of
            // passing vacuously.
            Assert.NotEmpty(outcomes);
            Assert.All(outcomes, outcome => Assert.Contains(": Passed ", outcome));
        }
    }
}
