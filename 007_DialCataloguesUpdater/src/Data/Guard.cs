/*
 * Throws when a condition holds, building the caller's chosen exception type from one message
 * string. The null and empty checks wrap that test. Their params overloads first fail on a null
 * array and then check each element in turn.
 */
using System;

namespace Dial.Catalogues.Updater.Data
{
    internal static class Guard
    {
        public static void CheckForNull(object target)
        {
            CheckForNull(target, string.Empty);
        }

        public static void CheckForNull(object target, string message)
        {
            Against<ArgumentNullException>(target == null, message);
        }

        public static void CheckForNull(params object[] targets)
        {
            Against<ArgumentException>(targets == null, "Arguments are null");

            foreach (object target in targets)
            {
                CheckForNull(target);
            }
        }

        public static void CheckForNullOrEmpty(string value)
        {
            CheckForNullOrEmpty(value, string.Empty);
        }

        public static void CheckForNullOrEmpty(string value, string message)
        {
            // Whitespace-only strings fail as well as null and empty ones.
            Against<ArgumentException>(string.IsNullOrWhiteSpace(value), message);
        }

        public static void CheckForNullOrEmpty(params string[] targets)
        {
            Against<ArgumentException>(targets == null, "Arguments are null");

            foreach (string target in targets)
            {
                CheckForNullOrEmpty(target);
            }
        }


        public static void Against<TException>(bool condition, string message) where TException : Exception
        {
            if (condition)
            {
                // Activator picks the TException constructor that takes one string. For
                // ArgumentNullException that constructor takes a parameter name, so the message
                // lands there.
                throw (TException)Activator.CreateInstance(typeof(TException), new object [] { message } );
            }
        }
    }
}
