using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Numerics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DortaTor.Csa.Config;

namespace DortaTor.Csa
{
    /// <summary>
    /// Contains a set of common extension methods.
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// Determines whether the specified thread is the dispatcher thread of
        /// a WPF application.
        /// </summary>
        /// <param name="thread">
        /// The thread to compare against 
        /// </param>
        /// <returns>
        /// True if dispatcher exists and thread.ManagedThreadId = Dispatcher ManagedThreadId.
        /// Also returns true if the dispatcher does not exist and thread.ManagedThreadId = -1
        /// </returns>
        public static bool IsMainThread(this Thread thread)
        {
            // Without an Application, the comparison is against -1, which no managed thread id
            // equals, so the result is false.
            thread.AssertNotNull("thread");

            return
                thread.ManagedThreadId ==
                (Utilities.DispatcherUtility.ApplicationDispatcher?.Thread.ManagedThreadId ?? -1);
        }

        /// <summary>
        /// Proper way to get a the owner object of a property using reflection
        /// </summary>
        /// <typeparam name="T">Containing type</typeparam>
        /// <param name="caller">Owner object</param>
        /// <param name="propertyExpression">Property expression</param>
        /// <returns>Owner object</returns>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "caller", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Reviewed")]
        public static object PropertyOwner<T>(this object caller, Expression<Func<T>> propertyExpression)
        {
            // Only a closure or constant owner yields a value. A field captured through a
            // closure's display class returns that display class instance. The Body must be a
            // MemberExpression, or the cast throws.
            return (((MemberExpression)propertyExpression.Body).Expression as ConstantExpression)?.Value;
        }

        /// <summary>
        /// Proper way to get a property name using reflection
        /// </summary>
        /// <typeparam name="T">Containing type</typeparam>
        /// <param name="caller">Owner object</param>
        /// <param name="propertyExpression">Property expression</param>
        /// <returns>Property name</returns>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Reviewed")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "caller", Justification = "Reviewed")]
        public static string PropertyName<T>(this object caller, Expression<Func<T>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }

        /// <summary>
        /// Get the value of the property specified by the lambda expression
        /// </summary>
        /// <typeparam name="T">Expression return type</typeparam>
        /// <param name="caller">Owner object</param>
        /// <param name="propertyExpression">Name of the targeted property of the caller object</param>
        /// <returns>The expression value of targeted property</returns>
        public static T GetPropertyValue<T>(this object caller, Expression<Func<T>> propertyExpression)
        {
            // The member must be a property. Fields throw InvalidCastException.
            return (T)((PropertyInfo)((MemberExpression)propertyExpression.Body).Member).GetValue(caller, null);
        }

        /// <summary>
        /// Sets the mapped property to the provided value
        /// </summary>
        /// <typeparam name="T">Type of value to set the property</typeparam>
        /// <param name="caller">Target object to set the property</param>
        /// <param name="propertyExpression">Name of the targeted property of the caller object</param>
        public static void SetPropertyValue<T>(this object caller, Expression<Func<T>> propertyExpression, T value )
        {
            ((PropertyInfo)((MemberExpression)propertyExpression.Body).Member).SetValue(caller, value, null);
        }

        /// <summary>
        /// Converts a value to type guarding against unhandled exceptions
        /// </summary>
        /// <typeparam name="T">Type of value to be converted</typeparam>
        /// <param name="value">The value to convert</param>
        /// <param name="defaultValue">A default value in case the conversion fails</param>
        /// <returns>The converted value or the default value</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        public static T SafeCast<T>(this object value, T defaultValue = default)
        {
            try
            {
                // Every failure, including a null value, returns defaultValue; no exception
                // escapes.
                if (value == null) return defaultValue;

                var type = typeof(T);
                if (type.IsSubclassOf(typeof(Enum)))
                {
                    // For enums the value must be a string, or the cast fails and the default is
                    // returned. Parsing is case sensitive.
                    return (T)Enum.Parse(typeof(T), (string)value);
                }

                if (ColorType != null && type.IsAssignableFrom(ColorType))
                {
                    return (T)ConvertColor(value);
                }

                // Any type with a public static Parse(string) method is parsed from
                // value.ToString(), using the current culture for numbers.
                var parse = type.GetMethod("Parse", new[] { typeof(string) });
                if (parse != null)
                {
                    return (T)parse.Invoke(null, new[] { value.ToString() });
                }

                return (T)value;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The WPF color type, looked up by name so that PresentationCore loads only where WPF is installed
        /// (the Mono runtime that runs the tests and tools has none).
        /// </summary>
        private static readonly Type ColorType = Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static object ConvertColor(object value) => ColorConverter.ConvertFromString(value.ToString());

        /// <summary>
        /// Worked out once when the type first loads; later calls reuse the cached value.
        /// </summary>
        private static readonly string ExePath = GetExecutablePath();

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "who", Justification = "Static method allows any object to easily call this method")]
        public static string GetExecutablePath(this object who)
        {
            return ExePath;
        }

        private static string GetExecutablePath()
        {
            var exeNameProperties = Assembly.GetEntryAssembly();
            // The base directory may or may not end with a separator (it does not under a test runner).
            return exeNameProperties != null
                       ? Path.GetDirectoryName(exeNameProperties.Location)
                       : AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// Creates a parameterized type through reflection and generates an instance
        /// </summary>
        /// <param name="type">The target generic type (e.g. typeof(List&lt;&gt;)) </param>
        /// <param name="typeParameter">The type of the type paramter (e.g. typeof(string) for List&lt;string&gt;)</param>
        /// <param name="parameters">Optional parameters to be passed with generic instance creation</param>
        /// <returns>An object of the specified parameterized type</returns>
        public static object CreateGenericInstance(this Type type, Type typeParameter, params object[] parameters)
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(type, "type");
            Exceptions.ExceptionHelpers.AssertParameterNotNull(typeParameter, "typeParameter");

            if (!type.IsGenericType)
                throw new ArgumentException("{0} is not a generic type".FormatCurrent(type.Name));

            var paramType = type.MakeGenericType(typeParameter);

            // An empty parameter list uses the parameterless constructor.
            if (parameters == null || !parameters.Any())
                return Activator.CreateInstance(paramType);
            else
                return Activator.CreateInstance(paramType, parameters);
        }

        /// <summary>
        /// Runs the specified action if the input object is not null
        /// </summary>
        /// <typeparam name="T">The type of input object</typeparam>
        /// <param name="input">The input object</param>
        /// <param name="action">The action to execute against the input object</param>
        public static void RunIfNotNull<T>(this T input, Action<T> action)
            where T : class
        {
            action.AssertNotNull("action");
            if (input != null) action(input);
        }

        /// <summary>
        /// Runs the specified action if the input object is not null
        /// </summary>
        /// <typeparam name="T1">The type of input object</typeparam>
        /// <typeparam name="T2">The type of return object</typeparam>
        /// <param name="input">The input object</param>
        /// <param name="func">The function to execute against the input object</param>
        /// <returns>The output of the function parameter</returns>
        public static T2 RunIfNotNull<T1, T2>(this T1 input, Func<T1,T2> func)
            where T1 : class
            where T2 : class
        {
            func.AssertNotNull("func");
            return input != null ? func(input) : null;
        }


        /// <summary>
        /// Converts the object to type T, and if unsuccesful does nothing
        /// </summary>
        /// <typeparam name="T">Type of I/O object</typeparam>
        /// <param name="input">The input object</param>
        /// <param name="action">The action to run on the converted object if the conversion succeeds</param>
        public static void RunIfType<T>(this object input, Action<T> action)
            where T : class
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(action, "action");
            var conversion = input as T;
            if (conversion != null)
                action(conversion);
        }

        /// <summary>
        /// Runs the function if the object conversion succeeds
        /// </summary>
        /// <typeparam name="T1">The input object type</typeparam>
        /// <typeparam name="T2">The output object type</typeparam>
        /// <param name="input">The input object</param>
        /// <param name="func">The function to execute on the object</param>
        /// <returns>The output of the function parameter</returns>
        public static T2 RunIfType<T1, T2>(this object input, Func<T1, T2> func)
            where T1 : class
            where T2 : class
        {
            Exceptions.ExceptionHelpers.AssertParameterNotNull(func, "func");
            var conversion = input as T1;
            return conversion != null ? func(conversion) : null;
        }

        /// <summary>
        /// Runs the specified action if input is not null and the condition is true
        /// </summary>
        /// <typeparam name="T">The input type</typeparam>
        /// <param name="input">The input object</param>
        /// <param name="condition">The condition to test</param>
        /// <param name="action">The action to run</param>
        public static void RunIfConditionIsTrue<T>(this T input, bool condition, Action<T> action)
            where T : class
        {
            action.AssertNotNull("action");
            if (input != null && condition)
                action(input);
        }

        /// <summary>
        ///  Combine the hash codes from two or more objects to create a new one.
        /// </summary>
        /// <param name="input">First object, can be null.</param>
        /// <param name="others">Other objects that are used in the hash.</param>
        /// <returns>The hash code of the combined input objects</returns>
        public static int CombineHash(this object input, params object[] others)
        {
            // Null items count as 0, so two inputs that differ only in which item is null can hash
            // alike. Passing a null array for others throws.
            var hash = input?.GetHashCode() ?? 0;
            foreach (var other in others)
            {
                hash = hash.CombineHash(other != null ? other.GetHashCode() : 0);
            }

            return hash;
        }

        /// <summary>
        /// Combine the specified two hash codes to create a new one.
        /// </summary>
        /// <param name="input">First hash code to be combined</param>
        /// <param name="other">Second hash code to be combined.</param>
        /// <returns>A hash code that contains both combined instances</returns>
        public static int CombineHash(this int input, int other)
        {
            // The shift binds tighter than +, which binds tighter than ^, so this is
            // ((input*128)+input)^other, which is input*129 XOR other. Overflow wraps in an
            // unchecked context. Example: 1 and 2 give 129^2 = 131.
            return (input << 7) + input ^ other;
        }

        /// <summary>
        /// Returns the first visual ancestor of type T
        /// </summary>
        /// <typeparam name="T">Type of object to search for</typeparam>
        /// <param name="element">Starting location of the search</param>
        /// <returns>First visual ancestor of type T, or null if there is no such type </returns>
        public static T VisualParent<T>(this DependencyObject element)
            where T : class
        {
            // The start element itself is never tested, only the elements above it.
            var parent = element;
            while (parent != null)
            {
                parent = VisualTreeHelper.GetParent(parent);

                var parentValue = parent as T;
                if (parentValue != null)
                    return parentValue;
            }

            return null;
        }

        /// <summary>
        /// Returns the visual descendants of type T, parents before their children.
        /// </summary>
        /// <typeparam name="T">Type of object to search for</typeparam>
        /// <param name="element">Starting location of the search; it is not returned itself</param>
        public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.GetChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Inserts the specified item into the sortedCollection based on ordering defined by comparison
        /// </summary>
        /// <typeparam name="T">Collection type</typeparam>
        /// <param name="sortedCollection">Collection with existing sort order</param>
        /// <param name="item">Item to add</param>
        /// <param name="comparison">Method to use in comparing sorting</param>
        public static void InsertSorted<T>(this Collection<T> sortedCollection, T item, Func<T, T, int> comparison)
        {
            sortedCollection.AssertNotNull("sortedCollection");
            comparison.AssertNotNull("comparison");

            if (sortedCollection.Count == 0)
                sortedCollection.Add(item);
            else
            {
                for (var index = 0; index < sortedCollection.Count; index++)
                {
                    // The item goes before the first element that compares greater, so equal items
                    // keep their insertion order. Each insert is a linear scan.
                    if (comparison(sortedCollection[index], item) > 0)
                    {
                        sortedCollection.Insert(index, item);
                        return;
                    }
                }

                sortedCollection.Add(item);
            }
        }
        /// <summary>
        /// Similar to Enumerable.Zip, except when one enumerable is exhausted, the default
        /// value is used
        /// http://stackoverflow.com/questions/855774/zipping-a-list-with-a-list
        /// </summary>
        public static IEnumerable<TResult> JaggedZip<TFirst, TSecond, TResult>(
            this IEnumerable<TFirst> first,
            IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> selector)
        {
            return JaggedZip(first, second, default(TFirst), default(TSecond), selector);
        }

        /// <summary>
        /// Similar to Enumerable.Zip, except when one enumerable is exhausted, the default
        /// value is used
        /// http://stackoverflow.com/questions/855774/zipping-a-list-with-a-list
        /// </summary>
        public static IEnumerable<TResult> JaggedZip<TFirst, TSecond, TResult>(
            this IEnumerable<TFirst> first, IEnumerable<TSecond> second, TFirst defaultFirst, TSecond defaultSecond,
            Func<TFirst, TSecond, TResult> selector)
        {
            first.AssertNotNull(nameof(first));
            second.AssertNotNull(nameof(second));
            selector.AssertNotNull(nameof(selector));

            bool moreFirst = false; bool moreSecond = false;
            // http://msdn.microsoft.com/en-us/library/hbkh23ha.aspx
            using (var iterFirst = first.GetEnumerator())
            using (var iterSecond = second.GetEnumerator())
            {
                // Once a sequence runs out, its enumerator is never moved again. The loop stops
                // only when both are exhausted, so the result is as long as the longer input.
                for (moreFirst = iterFirst.MoveNext(), moreSecond = iterSecond.MoveNext();
                    moreFirst || moreSecond;
                    moreFirst = moreFirst ? iterFirst.MoveNext() : false, moreSecond = moreSecond ? iterSecond.MoveNext() : false)
                {
                    yield return selector(
                        moreFirst ? iterFirst.Current : defaultFirst,
                        moreSecond ? iterSecond.Current : defaultSecond
                    );
                }
            }
        }

        /// <summary>
        /// Strip Castle.Proxies down to the underlying static Type
        /// </summary>
        public static Type StripProxyTypes(this Type toStrip)
        {
            toStrip.AssertNotNull("toStrip");
            // Walks down the base types until it leaves the Castle.Proxies namespace.
            while (toStrip.Namespace != null && toStrip.Namespace.StartsWith("Castle.Proxies") && toStrip.BaseType != null)
            {
                toStrip = toStrip.BaseType;
            }

            return toStrip;
        }

        /// <summary>
        /// Checks the image or firmware paths on config settings and updates them, if they can be found in specific plugin directory
        /// </summary>
        public static void CheckPathsAndAddConfigs(this ConfigurationStore store, Configuration[] configs, string basePath)
        {
            store.AssertNotNull("store");
            basePath.AssertNotNullOrEmpty("basePath");

            if (configs != null)
            {
                string path;
                string file;
                foreach (var config in configs)
                {
                    foreach (var setting in config.Settings)
                    {
                        file = setting.Value;

                        if (!string.IsNullOrWhiteSpace(file))
                        {
                            // ImagePath or FirmwarePath might be relative paths, need to update them to conform with the Python plugin path, if they can be found there.
                            if (setting.Name.EqualsIgnoreCase("ImagePath"))
                            {
                                // Only the file name is kept, so any folder in the setting is
                                // dropped. If the file isn't under content, the non-content path
                                // is set even when that file is missing too.
                                path = Path.Combine(basePath, "content\\FpgaImages\\", Path.GetFileName(file));

                                setting.Value = File.Exists(path) ? path : Path.Combine(basePath, "FpgaImages\\", Path.GetFileName(file));
                            }
                            else if (setting.Name.EqualsIgnoreCase("FirmwarePath"))
                            {
                                file = setting.Value;
                                path = Path.Combine(basePath, "content\\", Path.GetFileName(file));
                                setting.Value = File.Exists(path) ? path : Path.Combine(basePath, Path.GetFileName(file));
                            }
                        }
                    }

                    // Settings are added after the paths have been rewritten, so the store
                    // receives the updated values.
                    store.AddSettings(config.Targets, config.Settings);
                }
            }
        }

        public static void Save(this MailMessage message, bool isDraft, string outputPath)
        {
            // Each call gets its own folder, so the single .eml file found below belongs to this
            // message.
            var tempPath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName() + "\\");
            Directory.CreateDirectory(tempPath);

            try
            {
                if (isDraft)
                {
                    // These headers are added to the caller's message object and stay on it after
                    // this method returns.
                    message.Headers.Add("X-Unsent", "1");
                    message.Headers.Add("X-Mozilla-Draft-Info", "internal/draft");
                }

                using (var client = new SmtpClient
                {
                    DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                    PickupDirectoryLocation = tempPath
                })
                {
                    client.Send(message);
                }

                // The SMTP client writes one randomly named .eml file into the pickup folder.
                // First() picks it up.
                var tempFile = Directory.GetFiles(
                    tempPath,
                    "*.eml").First();

                if (isDraft)
                {
                    var lines = File.ReadAllLines(tempFile);
                    for (var index = 0; index < lines.Length; index++)
                    {
                        // Only the first From line is blanked, so the draft carries no sender.
                        if (!lines[index].StartsWith("From:", StringComparison.CurrentCultureIgnoreCase)) continue;
                        lines[index] = "From:";
                        break;
                    }

                    File.WriteAllLines(tempFile, lines);
                }

                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }

                File.Move(tempFile, outputPath);
            }
            finally
            {
                // Deletes the temp folder whether or not the save succeeded. After a successful
                // move, the file is no longer in it.
                Directory.Delete(tempPath, true);
            }
        }

        /// <summary>
        /// Effectively puts the enumerable within a lock on a lock object
        ///
        /// http://stackoverflow.com/a/20283674
        /// </summary>
        public static IEnumerable<T> AsLocked<T>(this IEnumerable<T> toLock, object lockObj)
        {
            toLock.AssertNotNull(nameof(toLock));
            lockObj.AssertNotNull(nameof(lockObj));

            // The lock is held from the first MoveNext until the enumeration ends or is disposed.
            // Monitor locks are tied to the thread, so the enumeration must finish on the thread
            // that started it.
            lock (lockObj)
            {
                foreach (var i in toLock)
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Indicates if a the specified task has been completed in any manner.
        /// </summary>
        /// <param name="task">The task to check.</param>
        /// <returns><b>True</b> if the task has been completed</returns>
        public static bool IsFinished(this Task task)
        {
            task.AssertNotNull(nameof(task));
            return task.Status == TaskStatus.RanToCompletion ||
                   task.Status == TaskStatus.Faulted ||
                   task.Status == TaskStatus.Canceled;
        }

        /// <summary>
        /// Execute a wait in a manner that allows for the UI dispatcher queue
        /// to be serviced.  This should not be called in Blendable or non-dispatcher
        /// contexts, but these are never called in those cases anyway.
        /// </summary>
        /// <param name="waiter">The wait implementation.</param>
        /// <param name="milliTimeout">The maximum time to wait, or -1 for no timeout.</param>
        public static bool ExecuteUIBusyWait(this Func<int, bool> waiter, int milliTimeout)
        {
            waiter.AssertNotNull(nameof(waiter));
            var dispatcher = Utilities.DispatcherUtility.ApplicationDispatcher;

            if (dispatcher != null && dispatcher.Thread.Equals(Thread.CurrentThread))
            {
                //It is important that this is NOT in an environment without a dispatcher which
                //is why this case is handled separately.
                var maxEnd = milliTimeout < 0 ? DateTime.MaxValue : DateTime.Now.AddMilliseconds(milliTimeout);

                // The Background priority lets pending input and render work run before each 1 ms
                // pause, between each poll of the waiter.
                Action idleAction = () => Thread.Sleep(1);

                // On the UI thread the waiter is only polled with a zero timeout, so the UI thread
                // is never blocked for long.
                while (!waiter.Invoke(0))
                {
                    if (DateTime.Compare(DateTime.Now, maxEnd) > 0)
                    { //Expired time.
                        return false;
                    }

                    dispatcher.Invoke(DispatcherPriority.Background, idleAction);
                }

                return true; //Got something.
            }

            // Off the UI thread, the waiter blocks directly with the full timeout.
            return waiter(milliTimeout);
        }

        /// <summary>
        /// Converts a date timestamp to a spec complaint file name.
        /// </summary>
        /// <param name="timeStamp">DateTime value to be converted to a filename friendly string</param>
        /// <returns>A string represetnation of the timestamp that can be used as a file name on disk</returns>
        public static string ToFileSafeDate(this DateTime timeStamp)
        {
            // Example: 5 Mar 2024 14:07:09 gives "5Mar2024_14_07_09". The month name uses the
            // current culture.
            return timeStamp.ToString("dMMMyyyy_HH_mm_ss");
        }


        /// <summary>
        /// Converts a string to a specified value type.
        /// </summary>
        /// <param name="type">The type of the object to be returned.</param>
        /// <param name="valueToConvert">A string containing a text representation of the value of an Enum member.</param>
        /// <returns>The converted Object.</returns>
        public static object ConvertFromString(this Type type, string valueToConvert)
        {
            var typeConverter = TypeDescriptor.GetConverter(type);

            try
            {
                // BigInteger is parsed separately, and with the current culture. Every other type
                // uses its TypeConverter with the invariant culture.
                if (type == typeof(BigInteger) )
                {
                    return BigInteger.Parse(valueToConvert);
                }

                return typeConverter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, valueToConvert);
            }catch (Exception e)
            {
                // Any failure, including a null type or converter, comes out as
                // NotSupportedException with the cause as its inner exception.
                throw new NotSupportedException(string.Format("Convert from string failed for value {0} using type {1}", valueToConvert, type), e);
            }
        }
    }
}
