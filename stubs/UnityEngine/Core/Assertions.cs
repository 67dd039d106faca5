// Stand-in for Unity: UnityEngine.Assertions.Assert - a failed assertion logs an error (Debug.LogAssertion), or
// throws AssertionException when Assert.raiseExceptions is set, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public partial class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static partial class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            Debug.LogAssertion(userMessage == null ? message : message + "\n" + userMessage);
        }

        /// <summary>
        /// Unity marks its Assert methods conditional on UNITY_ASSERTIONS, so builds without that
        /// symbol drop the calls and their arguments; here every call always runs.
        /// </summary>
        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Assertion failed. Value was False", message); }
        public static void IsFalse(bool condition) => IsFalse(condition, null);
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Assertion failed. Value was True", message); }
        public static void IsNull<T>(T value) where T : class => IsNull(value, null);
        public static void IsNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object o ? o == null : value == null;
            if (!isNull) Fail("Assertion failed. Value was not Null", message);
        }
        public static void IsNotNull<T>(T value) where T : class => IsNotNull(value, null);
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object o ? o == null : value == null;
            if (isNull) Fail("Assertion failed. Value was Null", message);
        }
        public static void AreEqual<T>(T expected, T actual) => AreEqual(expected, actual, null);
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Assertion failure. Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) => AreNotEqual(expected, actual, null);
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Assertion failure. Values are equal.\nExpected: " + expected + " != " + actual, message);
        }
        public static void AreApproximatelyEqual(float expected, float actual) => AreApproximatelyEqual(expected, actual, 0.00001f, null);
        public static void AreApproximatelyEqual(float expected, float actual, string message) => AreApproximatelyEqual(expected, actual, 0.00001f, message);
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance) => AreApproximatelyEqual(expected, actual, tolerance, null);
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance, string message)
        {
            if (Math.Abs(expected - actual) > tolerance) Fail("Assertion failure. Values are not close enough.\nExpected: " + expected + " == " + actual, message);
        }
    }
}
