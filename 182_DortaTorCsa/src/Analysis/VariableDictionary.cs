using System;
using System.Collections;
using System.Text.RegularExpressions;
using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Analysis
{
    // This implements the DictionaryBase class to provide a Dictionary
    // collection from names and values for variables for expressions
    public class VariableDictionary : DictionaryBase
    {
        /// <summary>
        /// A name starts with a letter or underscore followed by word characters. Surrounding
        /// whitespace passes the check and is trimmed before storing.
        /// </summary>
        private const string Var = @"^\s*[a-zA-Z_]+\w*\s*$";

        private static Regex reVar;

        static VariableDictionary()
        {
            //const and statics initialization
            reVar = new Regex(VariableDictionary.Var);
        }

        // This is the Indexer to retrieve or assign the number value
        public double this[string key]
        {
            // Returns the value stored for the variable name
            get
            {
                // A missing name reads as null, and the unboxing cast then throws.
                return (double)Dictionary[key];
            }

            // Assigns the value to the variable name
            set
            {
                // The setter skips the name-format check and adds the name if it is absent.
                Dictionary[key] = value;
            }
        }

        // Returns a list of the variables
        public ICollection Keys
        {
            get
            {
                return base.Dictionary.Keys;
            }
        }

        // Removes an entry from the Dictionary corresponding to the key passed
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }

        // This checks to see if key is already in the Dictionary collection.
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        // If variable name is valid then the variable is added to the Dictionary
        public void Add(string key, double value)
        {
            // Validates that the name is a valid format and does not have spaces
            if (reVar.IsMatch(key))
            {
                try
                {
                    // Stored trimmed, so later lookups must use the trimmed name. A duplicate name
                    // raises ArgumentException, which is rethrown below as an expression
                    // exception.
                    Dictionary.Add(key.Trim(), value);
                }
                catch (ArgumentException e)
                {
                    throw new DortaTor.Csa.Exceptions.Exception<ExpressionExceptionArgs>(new ExpressionExceptionArgs("The variable \"" + key + "\" already exists. Please use a different name.", e));
                }
            }
            // Invalid name format
            else
            {
                throw new DortaTor.Csa.Exceptions.Exception<ExpressionExceptionArgs>(new ExpressionExceptionArgs("Invalid variable name format for \"" + key +"\""));
            }
        }
    }
}
