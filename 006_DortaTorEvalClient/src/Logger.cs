using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public class Logger : ILogger
    {
        /// <summary>
        /// With no strategy given, every call is logged.
        /// </summary>
        public Logger(ILoggingStrategy loggingStrategy = null)
        {
            LoggingStrategy = loggingStrategy ?? new LogAllCallsLoggingStrategy();
        }

        public ILoggingStrategy LoggingStrategy { get; set; }

        private List<LogEntry> callLog = new List<LogEntry>();
        public IReadOnlyCollection<LogEntry> Log { get { return callLog; } }

        /// <summary>
        /// Parameters are deep-cloned before storing, so later changes by the caller do not alter
        /// the logged values. The entry's own array is changed in place.
        /// </summary>
        public void RecordLogEntry(LogEntry logEntry)
        {
            for (int i = 0; i < logEntry.ParameterArray.Length; i++) {
                logEntry.ParameterArray[i] = DeepClone(logEntry.ParameterArray[i]);
            }

            LoggingStrategy.RecordLogEntry(callLog, logEntry);
        }

        /// <summary>
        /// Value types and strings are returned as they are. Arrays are copied element by element,
        /// and other classes are copied through their public fields only.
        /// </summary>
        public static object DeepClone(object obj)
        {
            if (obj == null)
                return obj;

            var objType = obj.GetType();
            if (!objType.IsClass || objType.Equals(typeof(string)))
                return obj;

            if (objType.IsArray) {
                var input = obj as Array;
                // The output gets the same rank and the same length in each dimension as the
                // input.
                var sizePerRank = Enumerable.Range(0, input.Rank);
                var output = Array.CreateInstance(objType.GetElementType(), sizePerRank.Select(rank => input.GetLength(rank)).ToArray());

                // coordinates array gives us the coordinate indices for N-dimensional arrays
                var coordinates = new int[input.Rank];
                var coordsDone = false;

                // perform an N-dimensional copy using the coordinates array
                while (!coordsDone) {
                    // get and set the value without reference
                    if(0 < input.Length)
                        output.SetValue(DeepClone(input.GetValue(coordinates)), coordinates);
                    // Coordinates count up like an odometer with the last dimension moving
                    // fastest. For a [2,3] array the order is (0,0),(0,1),(0,2),(1,0) and so on.
                    coordinates[coordinates.Length - 1]++;

                    // get the correct coordinates array indices by rolling over
                    for(int dimension = coordinates.Length - 1; dimension >= 0; dimension--) {
                        // get the size of this dimension
                        int size = input.GetLength(dimension);

                        // check for an index past the end of this dimension
                        if (coordinates[dimension] >= size) {
                            if (dimension > 0) {
                                // if this isn't the lowest dimension, roll it over and increment the 1 higher dimension's index
                                coordinates[dimension] = 0;
                                coordinates[dimension - 1]++;
                            } else {
                                // if we're in the topmost dimension, then we're done here!
                                coordsDone = true;
                            }
                        }
                    }
                }

                return output;
            } else {
                // We need to recursively clone every public field in the class
                // A class without a public parameterless constructor cannot be copied this way,
                // so it is returned as it is.
                if (objType.GetConstructor(Type.EmptyTypes) == null)
                    return obj;
                var clone = Activator.CreateInstance(objType);
                foreach (var f in obj.GetType().GetFields()) {
                    var tempFieldVal = f.GetValue(obj);
                    if (f.FieldType.IsClass) {
                        tempFieldVal = DeepClone(tempFieldVal);
                    }

                    f.SetValue(clone, tempFieldVal);
                }

                return clone;
            }
        }
    }
}
