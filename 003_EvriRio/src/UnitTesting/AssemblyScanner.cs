/*
 * Finds test classes by reflection and runs single test methods. FindTestUnits keeps each loadable
 * type marked with TestClassAttribute that has a public parameterless constructor, and pairs it
 * with its methods marked TestMethodAttribute in a TestUnit. A runner then calls
 * CreateClassInstance and passes the instance and each method to RunTestMethod. That method turns
 * the exception type thrown by the Assert helpers into a TestOutcome.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvriRio.UnitTesting {
	public class AssemblyScanner {
		public static List<TestUnit> FindTestUnits(Assembly assembly) {
			List<TestUnit> result = new List<TestUnit>();
			Type[] types;
			try {
				types = assembly.GetTypes();
			} catch (ReflectionTypeLoadException ex) {
				// On a partial load failure the exception still carries the types that did load,
				// with null entries for the ones that failed, so the scan goes on with what it
				// has.
				types = ex.Types;
			}
			foreach (Type type in types) {
				if (type == null)
					continue;
				var typeAttributes = type.GetCustomAttributes(typeof(TestClassAttribute), true);
				if (typeAttributes == null || typeAttributes.Length == 0)
					continue;
				// CreateClassInstance calls this same constructor without checking it, so types
				// that lack one are dropped here.
				if (type.GetConstructor(Type.EmptyTypes) == null)
					continue;

				TestUnit unit = new TestUnit();
				unit.Type = type;
				// Static and non-public methods are scanned too, so a marked method of any
				// visibility is listed.
				MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
				foreach (MethodInfo method in methods) {
					var methodAttributes = method.GetCustomAttributes(typeof(TestMethodAttribute), true);
					if (methodAttributes == null || methodAttributes.Length == 0)
						continue;

					unit.Methods.Add(method);
				}
				// A class with no marked methods still produces a unit, with an empty method list.
				result.Add(unit);
			}
			return result;
		}
	}

	public enum TestOutcome {
		Ignored,
		Inconclusive,
		Passed,
		Failed,
		ExceptionDuringTest
	}

	public class TestResult {
		public string ClassName;
		public string MethodName;
		public TestOutcome Outcome;
		public string Message;
		public Exception Exception;

		public TestResult() {
		}

		public TestResult(string className, string methodName, TestOutcome outcome, string message, Exception exception) {
			this.ClassName = className;
			this.MethodName = methodName;
			this.Outcome = outcome;
			this.Message = message;
			this.Exception = exception;
		}
	}

	public class TestUnit {
		private Type type;
		private List<MethodInfo> methods = new List<MethodInfo>();

		public Type Type {
			get { return this.type; }
			set { this.type = value; }
		}

		public List<MethodInfo> Methods {
			get { return this.methods; }
		}

		public object CreateClassInstance() {
			return this.type.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
		}

		/// <summary>
		/// The class name in the result is the short runtime type name, without the namespace.
		/// </summary>
		public TestResult RunTestMethod(object instance, MethodInfo method) {
			try {
				try {
					// The delegate is bound by name to the instance as a parameterless void
					// method. If binding fails, the exception it throws reaches the last catch and
					// the test is reported as ExceptionDuringTest.
					Action action = (Action)Delegate.CreateDelegate(typeof(Action), instance, method.Name);
					action();
				}
				catch (TargetInvocationException ex) {
					// Unwrapping lets the catches below see the exception the test itself threw,
					// such as the ones raised by Assert.
					throw ex.InnerException;
				}
			}
			catch (AssertionFailedException ex) {
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Failed, ex.Message, ex);
			}
			catch (TestFailedException ex) {
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Failed, ex.Message, ex);
			}
			catch (TestInconclusiveException ex) {
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Inconclusive, ex.Message, ex);
			}
			catch (TestIgnoredException ex) {
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Ignored, ex.Message, ex);
			}
			catch (TestPassedException ex) {
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Passed, ex.Message, ex);
			}
			catch (Exception ex) {
				// Any other exception, including errors from the test's own code, gets an empty
				// message and keeps the exception for the caller to inspect.
				return new TestResult(instance.GetType().Name, method.Name, TestOutcome.ExceptionDuringTest, string.Empty, ex);
			}
			// Reaching this line means the method returned without throwing, which counts as
			// Passed with no message.
			return new TestResult(instance.GetType().Name, method.Name, TestOutcome.Passed, string.Empty, null);
		}
	}
}
