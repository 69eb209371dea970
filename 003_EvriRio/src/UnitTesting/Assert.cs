/*
 * Provides static assertions for the test runner. Each one first increments the shared
 * CallsCounter and, on failure, throws AssertionFailedException. Pass, Fail, Ignore and
 * Inconclusive always throw their own exception types to end a test early. RunTestMethod maps each
 * of these exception types to an outcome, so their names are the contract between the two files.
 * The protected helpers describe, objectsAreEqual and doublesAreEqual supply the value text in
 * messages, null-aware equality and a relative-tolerance comparison of doubles.
 */
using System;

namespace EvriRio.UnitTesting {
	public class Assert {
		/// <summary>
		/// The increment comes before each check, so passing and failing calls both count. Contains
		/// and DoesNotContain with a null collection count twice because they also call Fail.
		/// Nothing here resets the counter, so it adds up across every test run in the process.
		/// </summary>
		public static int CallsCounter = 0;

		/// <summary>
		/// Ends the test at once: RunTestMethod reports TestPassedException as Passed with this
		/// message. With a null message the args are ignored and no formatting happens.
		/// </summary>
		public static void Pass(string message = null, params object[] args) {
			CallsCounter++;
			if (message != null)
				message = string.Format(message, args);
			throw new TestPassedException(message);
		}

		/// <summary>
		/// Unlike assertionFailed there is no default text, so a null message builds the exception
		/// with a null message, and the runtime then supplies its generic wording.
		/// </summary>
		public static void Fail(string message = null, params object[] args) {
			CallsCounter++;
			if (message != null)
				message = string.Format(message, args);
			throw new TestFailedException(message);
		}

		/// <summary>
		/// RunTestMethod reports this exception as Ignored. Inconclusive below works the same way
		/// but maps to the Inconclusive outcome.
		/// </summary>
		public static void Ignore(string message = null, params object[] args) {
			CallsCounter++;
			if (message != null)
				message = string.Format(message, args);
			throw new TestIgnoredException(message);
		}

		public static void Inconclusive(string message = null, params object[] args) {
			CallsCounter++;
			if (message != null)
				message = string.Format(message, args);
			throw new TestInconclusiveException(message);
		}

		/// <summary>
		/// The runtime type must equal exceptionType exactly, so derived types fail: expecting
		/// ArgumentException when ArgumentNullException is thrown fails the check. When the check
		/// passes, the caught exception is returned for further checks; on failure assertionFailed
		/// throws before the return.
		/// </summary>
		public static Exception Throws(Type exceptionType, TestDelegate code, string message = null, params object[] args) {
			CallsCounter++;
			Exception exception = null;
			try {
				code();
			} catch (Exception ex) {
				exception = ex;
			}
			Type exceptionType2 = exception == null ? null : exception.GetType();
			if (exception == null || exceptionType2 != exceptionType)
				assertionFailed("Code did not throw exception of type " + exceptionType.ToString(), message, args);
			return exception;
		}

		/// <summary>
		/// The failure text names System.Exception because no specific type is expected.
		/// </summary>
		public static Exception Catch(TestDelegate code, string message = null, params object[] args) {
			CallsCounter++;
			// Unlike Throws, any exception type passes here, including derived types.
			Exception exception = null;
			try {
				code();
			} catch (Exception ex) {
				exception = ex;
			}
			if (exception == null)
				assertionFailed("Code did not throw exception of type " + typeof(Exception).ToString(), message, args);
			return exception;
		}

		/// <summary>
		/// The exception is only recorded, and its type and message do not appear in the failure
		/// text.
		/// </summary>
		public static void DoesNotThrow(TestDelegate code, string message = null, params object[] args) {
			CallsCounter++;
			Exception exception = null;
			try {
				code();
			} catch (Exception ex) {
				exception = ex;
			}
			if (exception != null)
				assertionFailed("Code did throw an exception", message, args);
		}

		/// <summary>
		/// The checks from here on share one pattern: count, test, then call assertionFailed with a
		/// default text that a caller-supplied message replaces entirely.
		/// </summary>
		public static void IsTrue(bool condition, string message = null, params object[] args) {
			CallsCounter++;
			if (!condition)
				assertionFailed("Condition is not true", message, args);
		}

		public static void IsFalse(bool condition, string message = null, params object[] args) {
			CallsCounter++;
			if (condition)
				assertionFailed("Condition is not false", message, args);
		}

		public static void IsNull(object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj != null)
				assertionFailed("Object is not null", message, args);
		}

		public static void IsNotNull(object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj == null)
				assertionFailed("Object is null", message, args);
		}

		/// <summary>
		/// The integer and decimal overloads compare exactly. describe boxes each value, so
		/// AreEqual(3, 4) fails with "Items are not equal ((Int32)3, (Int32)4)".
		/// </summary>
		public static void AreEqual(int a, int b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreEqual(long a, long b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreEqual(uint a, uint b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreEqual(ulong a, ulong b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreEqual(decimal a, decimal b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		/// <summary>
		/// Doubles are compared with doublesAreEqual's relative tolerance, so AreEqual(0.1 + 0.2,
		/// 0.3) passes even though == would say false.
		/// </summary>
		public static void AreEqual(double a, double b, string message = null, params object[] args) {
			CallsCounter++;
			if (!doublesAreEqual(a, b))
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		/// <summary>
		/// Equality goes through a.Equals(b), so boxed values of different types differ: an int 1
		/// and a long 1 passed as object are not equal.
		/// </summary>
		public static void AreEqual(object a, object b, string message = null, params object[] args) {
			CallsCounter++;
			if (!objectsAreEqual(a, b))
				assertionFailed("Items are not equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(int a, int b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(long a, long b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(uint a, uint b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(ulong a, ulong b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(decimal a, decimal b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(double a, double b, string message = null, params object[] args) {
			CallsCounter++;
			if (doublesAreEqual(a, b))
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqual(object a, object b, string message = null, params object[] args) {
			CallsCounter++;
			if (objectsAreEqual(a, b))
				assertionFailed("Items are equal (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		/// <summary>
		/// The parameters are typed object, so != compares references. Each boxing makes a new
		/// object, so SameAs(5, 5) fails.
		/// </summary>
		public static void SameAs(object a, object b, string message = null, params object[] args) {
			CallsCounter++;
			if (a != b)
				assertionFailed("Items are not the same reference (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void NotSameAs(object a, object b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == b)
				assertionFailed("Items are the same reference (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		/// <summary>
		/// Null fails this check, unlike IsNullOrEmpty. IsNotEmpty and IsNotNullOrEmpty below test
		/// the same condition and differ only in their text.
		/// </summary>
		public static void IsEmpty(string str, string message = null, params object[] args) {
			CallsCounter++;
			if (str == null || str.Length > 0)
				assertionFailed("String is not empty (" + describe(str) + ")", message, args);
		}

		public static void IsNotEmpty(string str, string message = null, params object[] args) {
			CallsCounter++;
			if (str == null || str.Length == 0)
				assertionFailed("String is empty (" + describe(str) + ")", message, args);
		}

		public static void IsNullOrEmpty(string str, string message = null, params object[] args) {
			CallsCounter++;
			if (!(str == null || str.Length == 0))
				assertionFailed("String is not null or empty (" + describe(str) + ")", message, args);
		}

		public static void IsNotNullOrEmpty(string str, string message = null, params object[] args) {
			CallsCounter++;
			if (str == null || str.Length == 0)
				assertionFailed("String is null or empty (" + describe(str) + ")", message, args);
		}

		/// <summary>
		/// needle comes first and haystack second. A null in either fails Contains, while
		/// DoesNotContain below passes when either is null.
		/// </summary>
		public static void Contains(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle == null || haystack == null || !haystack.Contains(needle))
				assertionFailed("String " + describe(haystack) + " does not contain " + describe(needle), message, args);
		}

		public static void DoesNotContain(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle != null && haystack != null && haystack.Contains(needle))
				assertionFailed("String " + describe(haystack) + " contains " + describe(needle), message, args);
		}

		/// <summary>
		/// With no comparison argument, string.StartsWith and EndsWith compare by the current
		/// culture's rules, unlike the ordinal Contains.
		/// </summary>
		public static void StartsWith(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle == null || haystack == null || haystack.Length < needle.Length || !haystack.StartsWith(needle))
				assertionFailed("String " + describe(haystack) + " does not start with " + describe(needle), message, args);
		}

		public static void DoesNotStartWith(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle != null && haystack != null && haystack.StartsWith(needle))
				assertionFailed("String " + describe(haystack) + " starts with " + describe(needle), message, args);
		}

		public static void EndsWith(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle == null || haystack == null || haystack.Length < needle.Length || !haystack.EndsWith(needle))
				assertionFailed("String " + describe(haystack) + " does not end with " + describe(needle), message, args);
		}

		public static void DoesNotEndWith(string needle, string haystack, string message = null, params object[] args) {
			CallsCounter++;
			if (needle != null && haystack != null && haystack.EndsWith(needle))
				assertionFailed("String " + describe(haystack) + " ends with " + describe(needle), message, args);
		}

		/// <summary>
		/// The null check throws from assertionFailed, so ToLowerInvariant is never called on null.
		/// "ABC" and "abc" both lower to "abc" and pass.
		/// </summary>
		public static void AreEqualIgnoreCase(string a, string b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == null || b == null)
				assertionFailed("Cannot compare null strings (" + describe(a) + ", " + describe(b) + ")", message, args);
			if (!a.ToLowerInvariant().Equals(b.ToLowerInvariant()))
				assertionFailed("Two strings are not equal ignoring case (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		public static void AreNotEqualIgnoreCase(string a, string b, string message = null, params object[] args) {
			CallsCounter++;
			if (a == null || b == null)
				assertionFailed("Cannot compare null strings (" + describe(a) + ", " + describe(b) + ")", message, args);
			if (a.ToLowerInvariant().Equals(b.ToLowerInvariant()))
				assertionFailed("Two strings are equal ignoring case (" + describe(a) + ", " + describe(b) + ")", message, args);
		}

		/// <summary>
		/// A null collection counts as not empty. The failure text shows only the type name and
		/// item count, not the elements.
		/// </summary>
		public static void IsEmpty(System.Collections.ICollection collection, string message = null, params object[] args) {
			CallsCounter++;
			if (collection == null || collection.Count > 0)
				assertionFailed("Collection is not empty (" + describe(collection) + ")", message, args);
		}

		public static void IsNotEmpty(System.Collections.ICollection collection, string message = null, params object[] args) {
			CallsCounter++;
			if (collection == null || collection.Count == 0)
				assertionFailed("Collection is empty (" + describe(collection) + ")", message, args);
		}

		/// <summary>
		/// A null collection goes through Fail, so the result is TestFailedException rather than
		/// AssertionFailedException, with no default text. Otherwise the loop scans linearly with
		/// objectsAreEqual and stops at the first match.
		/// </summary>
		public static void Contains(Object item, System.Collections.ICollection collection, string message = null, params object[] args) {
			CallsCounter++;
			if (collection == null)
				Fail(message, args);
			bool containsItem = false;
			foreach (Object o in collection) {
				if (objectsAreEqual(o, item)) {
					containsItem = true;
					break;
				}
			}
			if (!containsItem)
				assertionFailed("Collection does not contain item (" + describe(collection) + ", " + describe(item) + ")", message, args);
		}

		public static void DoesNotContain(object item, System.Collections.ICollection collection, string message = null, params object[] args) {
			CallsCounter++;
			if (collection == null)
				Fail(message, args);
			bool containsItem = false;
			foreach (Object o in collection) {
				if (objectsAreEqual(o, item)) {
					containsItem = true;
					break;
				}
			}
			if (containsItem)
				assertionFailed("Collection contains item (" + describe(collection) + ", " + describe(item) + ")", message, args);
		}

		/// <summary>
		/// IsInstanceOfType also accepts derived types and implemented interfaces. A null object
		/// always fails here and always passes IsNotInstanceOf.
		/// </summary>
		public static void IsInstanceOf(Type type, object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj == null || !type.IsInstanceOfType(obj))
				assertionFailed("Object is not an instance of " + type.Name + " (" + describe(obj) + ")", message, args);
		}

		public static void IsNotInstanceOf(Type type, object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj != null && type.IsInstanceOfType(obj))
				assertionFailed("Object is an instance of " + type.Name + " (" + describe(obj) + ")", message, args);
		}

		/// <summary>
		/// The direction is obj's runtime type accepting `type`: with obj = new object() and type =
		/// typeof(string) the check passes, while obj = "x" and type = typeof(object) fails.
		/// </summary>
		public static void IsAssignableFrom(Type type, object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj == null ||  !obj.GetType().IsAssignableFrom(type))
				assertionFailed("Object is not assignable from " + type.Name + " (" + describe(obj) + ")", message, args);
		}

		public static void IsNotAssignableFrom(Type type, object obj, string message = null, params object[] args) {
			CallsCounter++;
			if (obj != null && obj.GetType().IsAssignableFrom(type))
				assertionFailed("Object is assignable from " + type.Name + " (" + describe(obj) + ")", message, args);
		}

		/// <summary>
		/// The integer overloads compare exactly, so Greater(5, 5) fails.
		/// </summary>
		public static void Greater(int value, int threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value <= threshold)
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Greater(long value, long threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value <= threshold)
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Greater(uint value, uint threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value <= threshold)
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Greater(ulong value, ulong threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value <= threshold)
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Greater(decimal value, decimal threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value <= threshold)
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		/// <summary>
		/// Values within the relative tolerance of doublesAreEqual count as equal and fail Greater,
		/// so Greater(0.1 + 0.2, 0.3) fails.
		/// </summary>
		public static void Greater(double value, double threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold || doublesAreEqual(value, threshold))
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		/// <summary>
		/// The float arguments widen to double before the tolerance check.
		/// </summary>
		public static void Greater(float value, float threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold || doublesAreEqual(value, threshold))
				assertionFailed("Value is less or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(int value, int threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value >= threshold)
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(long value, long threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value >= threshold)
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(uint value, uint threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value >= threshold)
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(ulong value, ulong threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value >= threshold)
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(decimal value, decimal threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value >= threshold)
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(double value, double threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold || doublesAreEqual(value, threshold))
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void Less(float value, float threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold || doublesAreEqual(value, threshold))
				assertionFailed("Value is greater or equal to threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(int value, int threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(long value, long threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(uint value, uint threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(ulong value, ulong threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(decimal value, decimal threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		/// <summary>
		/// The double and float overloads of GreaterOrEqual and LessOrEqual compare exactly, with
		/// no tolerance. So LessOrEqual(0.1 + 0.2, 0.3) fails, while Less with the same values also
		/// fails because of tolerance.
		/// </summary>
		public static void GreaterOrEqual(double value, double threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void GreaterOrEqual(float value, float threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value < threshold)
				assertionFailed("Value is less than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(int value, int threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(long value, long threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(uint value, uint threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(ulong value, ulong threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(decimal value, decimal threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(double value, double threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		public static void LessOrEqual(float value, float threshold, string message = null, params object[] args) {
			CallsCounter++;
			if (value > threshold)
				assertionFailed("Value is greater than threshold (" + describe(value) + ", " + describe(threshold) + ")", message, args);
		}

		/// <summary>
		/// This hides the inherited static object.Equals, so a call written as Assert.Equals(a, b)
		/// throws InvalidOperationException instead of quietly returning a bool. RunTestMethod
		/// reports it as ExceptionDuringTest.
		/// </summary>
		public new static bool Equals(object a, object b) {
			throw new InvalidOperationException("Assert.Equals should not be used for Assertions");
		}

		/// <summary>
		/// Returning void and always throwing, this hides object.ReferenceEquals in the same way.
		/// SameAs is the reference check.
		/// </summary>
		public static void ReferenceEquals(object a, object b) {
			throw new InvalidOperationException("Assert.ReferenceEquals should not be used for Assertions");
		}

		/// <summary>
		/// The caller's message replaces the default text; it is not appended. For example,
		/// IsTrue(false, "count {0}", 3) fails with "count 3". A malformed format string makes
		/// string.Format throw FormatException, which is reported as ExceptionDuringTest.
		/// </summary>
		protected static void assertionFailed(string defaultMessage, string message, object[] args) {
			string result = defaultMessage;
			if (message != null)
				result = string.Format(message, args);
			throw new AssertionFailedException(result);
		}

		/// <summary>
		/// The order of checks matters. Strings, bools and collections are handled before the
		/// value-type branch, so a bool prints as plain "true" and a List&lt;int&gt; with 3 items
		/// prints as "List`1 (3 items)". Other value types get a type prefix such as "(Double)1.5".
		/// </summary>
		protected static string describe(object o) {
			if (o == null)
				return "null";
			if (o is string) {
				string oAsString = (string)o;
				return "\"" + oAsString + "\"";
			}
			if (o is bool)
				return ((bool)o) == false ? "false" : "true";
			if (o is System.Collections.ICollection) {
				System.Collections.ICollection oAsCollection = (System.Collections.ICollection)o;
				return oAsCollection.GetType().Name + " (" + oAsCollection.Count + " items)";
			}
			if (o.GetType().IsValueType)
				return "(" + o.GetType().Name + ")" + o.ToString();
			return o.ToString();
		}

		/// <summary>
		/// After both null cases are handled, a.Equals(b) decides, using the first operand's Equals
		/// method.
		/// </summary>
		protected static bool objectsAreEqual(object a, object b) {
			if (a == null && b == null)
				return true;
			if ((a == null && b != null) || (a != null && b == null))
				return false;
			return a.Equals(b);
		}

		/// <summary>
		/// The finite case allows a difference up to 1e-15 times the larger magnitude. For 0.1 +
		/// 0.2 against 0.3 the difference is about 5.6e-17 and the limit is 3e-16, so they are
		/// equal. There is no absolute floor: 0 and 1e-300 differ, because the limit becomes
		/// 1e-315.
		/// </summary>
		protected static bool doublesAreEqual(double a, double b) {
			bool areEqual = false;
			// The special values are keyed on a and handled first, because infinity minus infinity
			// and any arithmetic on NaN give NaN, and NaN never satisfies <=. Here NaN equals NaN,
			// unlike ==.
			if (double.IsPositiveInfinity(a))
				areEqual = double.IsPositiveInfinity(b);
			else if (double.IsNegativeInfinity(a))
				areEqual = double.IsNegativeInfinity(b);
			else if (double.IsNaN(a))
				areEqual = double.IsNaN(b);
			else {
				var deltaClipping = Math.Abs(a - b);
				var clippingError = Math.Max(Math.Abs(a), Math.Abs(b)) * 1e-15;
				areEqual = deltaClipping <= clippingError;
			}
			return areEqual;
		}
	}

	/// <summary>
	/// These exception classes are internal and reach tests only through Assert. RunTestMethod maps
	/// AssertionFailedException and TestFailedException to Failed, and the other three to their
	/// matching outcomes.
	/// </summary>
	class AssertionFailedException : Exception {
		public AssertionFailedException() : base() { }
		public AssertionFailedException(string message) : base(message) { }
	}

	class TestFailedException : Exception {
		public TestFailedException() : base() { }
		public TestFailedException(string message) : base(message) { }
	}

	class TestPassedException : Exception {
		public TestPassedException() : base() { }
		public TestPassedException(string message) : base(message) { }
	}

	class TestIgnoredException : Exception {
		public TestIgnoredException() : base() { }
		public TestIgnoredException(string message) : base(message) { }
	}

	class TestInconclusiveException : Exception {
		public TestInconclusiveException() : base() { }
		public TestInconclusiveException(string message) : base(message) { }
	}

	/// <summary>
	/// FindTestUnits asks for this attribute with inherit set to true, and AttributeUsage leaves
	/// Inherited at its default of true, so a subclass of a marked class is also picked up.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	class TestClassAttribute : System.Attribute {
		public TestClassAttribute() : base() { }
	}

	/// <summary>
	/// The method scan also passes inherit as true, so an override of a marked method in a base
	/// class qualifies.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	class TestMethodAttribute : System.Attribute {
		public TestMethodAttribute() : base() { }
	}
}
