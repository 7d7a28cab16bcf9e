using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains extension methods to check that an object is in a valid state.
    /// </summary>
    public static class ValidationExtensions
    {
        #region .NET Checking

        /// <summary>
        /// Asserts that an object is not null.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <param name="message">A message to supply with the exception being thrown.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        public static void AssertNotNull(this object instance, string name, string? message = null)
        {
            // Uses reference equality with null. A value-type argument is boxed and never null, so
            // the check always passes for it. The default message is "<name> cannot be null".
            if(instance == null)
            {
                throw new ArgumentNullException(name, message ?? name + " cannot be null");
            }
        }

        /// <summary>
        /// Asserts that a string is not null or empty.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <param name="message">A message to supply with the exception being thrown.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentException">Thrown when <paramref name="instance"/> is empty.</exception>
        public static void AssertNotNullOrEmpty(this string? instance, string name, string? message = null)
        {
            if(string.IsNullOrEmpty(instance))
            {
                // Reached for both null and empty. A null string throws ArgumentNullException on
                // this line, so the ArgumentException below is only for "". Whitespace-only
                // strings pass.
                instance.AssertNotNull(name, message);
                throw new ArgumentException(message ?? name + " cannot be empty", name);
            }
        }

        /// <summary>
        /// Asserts that an object is within a range.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="min">The minimum allowed value of <paramref name="instance"/>, inclusive.</param>
        /// <param name="max">The maximum allowed value of <paramref name="instance"/>, inclusive.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <typeparam name="T">The type of <paramref name="instance"/>.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="instance"/> is out of range.</exception>
        public static void AssertInRange<T>(this T instance, T min, T max, string name)
            where T : IComparable<T>
        {
            // Runs before CompareTo so a null reference fails as ArgumentNullException, not
            // NullReferenceException. For value types such as int it never fails.
            instance.AssertNotNull(name);

            // Both bounds are inclusive. With min 1 and max 10, the values 1 and 10 pass while 0
            // and 11 throw. If min is greater than max, every value throws.
            if(instance.CompareTo(min) < 0 || instance.CompareTo(max) > 0)
            {
                // Formatted with the current culture, so a double bound of 1.5 can appear as
                // "1,5".
                throw new ArgumentOutOfRangeException(name, "{0} must be in the range of {1} and {2}. Actual value = {3}".FormatCurrent(name, min, max, instance));
            }
        }

        /// <summary>
        /// Asserts that an object is greater than a certain value.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="min">The minimum allowed value of <paramref name="instance"/>, exclusive.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <typeparam name="T">The type of <paramref name="instance"/>.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="instance"/> is out of range.</exception>
        public static void AssertGreaterThan<T>(this T instance, T min, string name)
            where T : IComparable<T>
        {
            instance.AssertNotNull(name);

            // Exclusive bound: with min 0, the value 0 throws and 1 passes.
            if(instance.CompareTo(min) <= 0)
            {
                throw new ArgumentOutOfRangeException(name, "{0} must be greater than {1}. Actual value = {2}".FormatCurrent(name, min, instance));
            }
        }

        /// <summary>
        /// Asserts that an object is greater than a certain value.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="min">The minimum allowed value of <paramref name="instance"/>, inclusive.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <typeparam name="T">The type of <paramref name="instance"/>.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="instance"/> is out of range.</exception>
        public static void AssertGreaterThanOrEqualTo<T>(this T instance, T min, string name)
            where T : IComparable<T>
        {
            instance.AssertNotNull(name);

            // Inclusive bound: with min 0, the value 0 passes and -1 throws.
            if(instance.CompareTo(min) < 0)
            {
                throw new ArgumentOutOfRangeException(name, "{0} must be greater than or equal to {1}. Actual value = {2}".FormatCurrent(name, min, instance));
            }
        }

        /// <summary>
        /// Asserts that an object is less than a certain value.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="max">The maximum allowed value of <paramref name="instance"/>, exclusive.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <typeparam name="T">The type of <paramref name="instance"/>.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="instance"/> is out of range.</exception>
        public static void AssertLessThan<T>(this T instance, T max, string name)
            where T : IComparable<T>
        {
            instance.AssertNotNull(name);

            // Exclusive bound: with max 10, the value 10 throws and 9 passes.
            if(instance.CompareTo(max) >= 0)
            {
                throw new ArgumentOutOfRangeException(name, "{0} must be less than {1}. Actual value = {2}".FormatCurrent(name, max, instance));
            }
        }

        /// <summary>
        /// Asserts that an object is less than a certain value.
        /// </summary>
        /// <param name="instance">The object to check.</param>
        /// <param name="max">The maximum allowed value of <paramref name="instance"/>, inclusive.</param>
        /// <param name="name">The name of the variable that was checked.</param>
        /// <typeparam name="T">The type of <paramref name="instance"/>.</typeparam>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="instance"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="instance"/> is out of range.</exception>
        public static void AssertLessThanOrEqualTo<T>(this T instance, T max, string name)
            where T : IComparable<T>
        {
            instance.AssertNotNull(name);

            // Inclusive bound: with max 10, the value 10 passes and 11 throws.
            if(instance.CompareTo(max) > 0)
            {
                throw new ArgumentOutOfRangeException(name, "{0} must be less than or equal to {1}. Actual value = {2}".FormatCurrent(name, max, instance));
            }
        }

        #endregion

        #region File/Directory Checking

        /// <summary>
        /// Asserts that a directory exists.
        /// </summary>
        /// <param name="directory">The directory to verify.</param>
        /// <param name="name">The name of the parameter to supply in an exception, if one is to be thrown.</param>
        /// <param name="message">The message to supply of an exception, if one is thrown.</param>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory does not exist.</exception>
        public static void AssertDirectoryExists(this string directory, string name, string? message = null)
        {
            // Directory.Exists returns false instead of throwing for null, empty or inaccessible
            // paths, so all of those end up here. The message names the parameter, not the path.
            if(!Directory.Exists(directory))
            {
                throw new DirectoryNotFoundException(message ?? "Directory named " + name + " does not exist");
            }
        }

        /// <summary>
        /// Asserts that a file exists.
        /// </summary>
        /// <param name="file">The file path to check.</param>
        /// <param name="name">The name of the parameter to supply in an exception, if one is to be thrown.</param>
        /// <param name="message">The message to supply of an exception, if one is thrown.</param>
        /// <exception cref="FileNotFoundException">Thrown when the file does not exist.</exception>
        public static void AssertFileExists(this string file, string name, string? message = null)
        {
            // File.Exists returns false for a directory path, a null path or a path the process
            // cannot access, so all of those raise FileNotFoundException.
            if(!File.Exists(file))
            {
                throw new FileNotFoundException(message ?? "File " + name + " does not exist");
            }
        }

        #endregion
    }
}
