using System;
using System.Linq;


namespace RENDABEX.Evaluation
{
    /// <summary>
    /// Represents a fractional component
    /// </summary>
    public class fraction : IEquatable<fraction>, IEquatable<double>, IComparable
    {
        /// <summary>
        /// Creates a new instance of <see cref="fraction"/> with the given numerator and denominator.
        /// </summary>
        /// <param name="numerator">The numerator (must be an integer)</param>
        /// <param name="denominator">The denominator (must be an integer)</param>
        /// <exception cref="System.ArgumentException">Thrown when the numerator or denominator are not integers.</exception>
        public fraction(decimal numerator, decimal denominator)
        {
            // Numerator and denominator are kept in decimal type, but they must be whole numbers
            // so that the GCD and reduction stay exact.
            if (!isInteger(numerator)) {
                throw new System.ArgumentException("The numerator must be an integer.");
            }

            if (!isInteger(denominator))
            {
                throw new System.ArgumentException("The denominator must be an integer.");
            }

            // The values are stored exactly as given, not reduced. Use Reduced to get the lowest
            // terms.
            Numerator = numerator;
            Denominator = denominator;

            // GCD must be computed before Reduced is first read, because Reduced divides by it.
            _evaluate();
        }

        /// <summary>
        /// Stores the value of _hasReduced.
        /// </summary>
        private bool _hasReduced;

        /// <summary>
        /// Stores the value of _reduced
        /// </summary>
        private fraction _reduced;

        /// <summary>
        /// Returns the reduced form of this fraction; that is the fraction with the numerator and denominator divided by their common factors.
        /// </summary>
        public fraction Reduced
        {
            get
            {
                // The reduced form is computed once and then cached. This is valid only because
                // Numerator and Denominator have private setters and never change after
                // construction.
                if (!_hasReduced)
                {
                    // For example, 6/8 has a GCD of 2, so it becomes 3/4. Building the new
                    // fraction runs _evaluate again, so the cached result has a GCD of 1.
                    _reduced = new fraction(Numerator / GCD, Denominator / GCD);
                    _hasReduced = true;
                }

                return _reduced;
            }
        }
         

        
        /// <summary>
        /// Gets the greatest common denominator between the Numerator and Denominator.
        /// </summary>
        public decimal GCD { get; private set; }

        /// <summary>
        /// Gets the numerator of the fractional component.
        /// </summary>
        public decimal Numerator { get; private set; }

        /// <summary>
        /// Gets the denominator of the fractional component.
        /// </summary>
        public decimal Denominator { get; private set; }


        /// <summary>
        /// Adds the given fractions.
        /// </summary>
        /// <param name="a">Fraction A</param>
        /// <param name="b">Fraction B</param>
        /// <returns>The sum of the given fractions in reduced format.</returns>
        public static fraction operator +(fraction a, fraction b)
        {
            // Both operands are reduced first to keep the decimal products small. For example, 1/2
            // + 1/3 = (3 + 2)/6 = 5/6. Very large products can still overflow decimal and throw.
            return new fraction((a.Reduced.Numerator * b.Reduced.Denominator) + (b.Reduced.Numerator * a.Reduced.Denominator), (a.Reduced.Denominator * b.Reduced.Denominator)).Reduced;
        }

        /// <summary>
        /// Subtracts the given fractions
        /// </summary>
        /// <param name="a">Fraction A</param>
        /// <param name="b">Fraction B</param>
        /// <returns>The result of subtracting Fraction B from Fraction A, reduced.</returns>
        public static fraction operator -(fraction a, fraction b)
        {
            // For example, 1/2 - 1/3 = (3 - 2)/6 = 1/6. A negative result keeps its sign in the
            // numerator.
            return (new fraction((a.Reduced.Numerator * b.Reduced.Denominator) - (b.Reduced.Numerator * a.Reduced.Denominator), (a.Reduced.Denominator * b.Reduced.Denominator)).Reduced);
        }

        /// <summary>
        /// Multiplies the given fractions
        /// </summary>
        /// <param name="a">Fraction A</param>
        /// <param name="b">Fraction B</param>
        /// <returns>The result of Fraction A multiplied by Fraction B, reduced</returns>
        public static fraction operator *(fraction a, fraction b)
        {
            // For example, 2/3 * 3/4 = 6/12, which reduces to 1/2.
            return (new fraction((a.Reduced.Numerator * b.Reduced.Numerator), (a.Reduced.Denominator * b.Reduced.Denominator)).Reduced);
        }

        /// <summary>
        /// Divides the given fractions
        /// </summary>
        /// <param name="a">Fraction A</param>
        /// <param name="b">Fraction B</param>
        /// <returns>The result of Fraction A / Fraction B, reduced</returns>
        public static fraction operator /(fraction a, fraction b)
        {
            // A zero numerator in b gives a zero denominator, and this is not rejected at this
            // point.
            return (new fraction((a.Reduced.Numerator * b.Reduced.Denominator), (a.Reduced.Denominator * b.Reduced.Numerator)).Reduced);
        }

        /// <summary>
        /// Returns the double value of this fraction.
        /// </summary>
        /// <param name="f">Fraction</param>
        public static implicit operator double(fraction f)
        {
            // The division is done in decimal before converting to double. A zero denominator
            // throws DivideByZeroException.
            return (double)(f.Reduced.Numerator / f.Reduced.Denominator);
        }

        /// <summary>
        /// Returns the decimal value of this fraction.
        /// </summary>
        /// <param name="f">Fraction</param>
        public static implicit operator decimal(fraction f)
        {
            return f.Reduced.Numerator / f.Reduced.Denominator;
        }

        /// <summary>
        /// Returns true if the given fractions are equal.
        /// </summary>
        public static bool operator ==(fraction f1, fraction f2)
        {
            // Equality compares the stored terms, not the values. So 1/2 == 2/4 is false unless
            // both sides have been reduced first. Operations that return Reduced results compare
            // consistently.
            if (ReferenceEquals(f1, null))
            {
                return ReferenceEquals(f2, null);
            }

            return f1.Equals(f2);
        }

        /// <summary>
        /// Returns true if the given fractions are not equal.
        /// </summary>
        public static bool operator !=(fraction f1, fraction f2)
        {
            return !(f1 == f2);
        }

        /// <summary>
        /// Returns true if the given fraction is equal to the given double.
        /// </summary>
        public static bool operator ==(fraction term1, double term2)
        {
            return term1.Equals(term2);
        }

        /// <summary>
        /// Returns true if the given fraction is equal to the given double.
        /// </summary>
        public static bool operator ==(double term1, fraction term2)
        {
            return term2.Equals(term1);
        }

        /// <summary>
        /// Returns true if the given fraction is not equal to the given double.
        /// </summary>
        public static bool operator !=(fraction term1, double term2)
        {
            return !term1.Equals(term2);
        }

        /// <summary>
        /// Returns true if the given fraction is not equal to the given double.
        /// </summary>
        public static bool operator !=(double term1, fraction term2)
        {
            return !term2.Equals(term1);
        }

        /// <summary>
        /// Converts the following into its string format
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The base string is replaced straight away. The output is always the unreduced
            // "Numerator/Denominator".
            string fString = base.ToString();
            
            fString = Numerator.ToString() + "/" + Denominator.ToString();

            return fString;
        }

        /// <summary>
        /// Does all the icky computational work involved with setting this value.
        /// I.E. calculates the lowest common divisor.
        /// </summary>
        protected virtual void _evaluate()
        {
            // If _gcd throws, GCD falls back to 1 so that construction still succeeds and Reduced
            // returns the same terms.
            try
            {
                GCD = _gcd(Numerator, Denominator);
            }
            catch (Exception)
            {
                GCD = 1;
            }
        }

        /// <summary>
        /// Returns the greatest common denominator of the given values.
        /// </summary>
        protected virtual decimal _gcd(decimal a, decimal b)
        {
            // This is Euclid's algorithm. For example, gcd(8, 6): 8 % 6 = 2, then 6 % 2 = 0, so
            // the result is 2. The result keeps the sign that the remainders give. If both inputs
            // are zero, the GCD is 0.
            while (b != 0)
            {
                decimal r = a % b;
                a = b;
                b = r;
            }

            return a;
        }

        /// <summary>
        /// Returns true if the given number is an integer.
        /// </summary>
        private bool isInteger(decimal d)
        {
            // A value is whole exactly when its ceiling equals its floor. For example, 2.5 gives 3
            // and 2, so it is rejected.
            return (Math.Ceiling(d) == Math.Floor(d));
        }

        #region IEquatable Implementation
        /// <summary>
        /// Returns true if the given object is equal to this fraction.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is fraction)
            {
                return Equals((fraction)obj);
            }
            else if (obj is double)
            {
                return Equals((double)obj);
            }


            return false;
        }

        /// <summary>
        /// Returns the hashcode for this fraction
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // This is consistent with Equals because both use the raw terms. It means 1/2 and 2/4
            // can hash differently.
            return Numerator.GetHashCode() ^ Denominator.GetHashCode();
        }


        /// <summary>
        /// Returns true if the given fraction is equal to this fraction.
        /// </summary>
        /// <param name="other">The fraction to compare.</param>
        public bool Equals(fraction other)
        {
            if(ReferenceEquals(other, null))
            {
                // Comparing against null ends up in object.Equals on a null argument, which
                // returns false.
                return base.Equals(other);
            }

            return ((Numerator == other.Numerator) && (Denominator == other.Denominator));
        }

        /// <summary>
        /// Returns true if the given double is equal to this fraction.
        /// </summary>
        /// <param name="other">The value to compare.</param>
        public bool Equals(double other)
        {
            // This is an exact double comparison, so values with no exact double form, such as
            // 1/3, rarely match a literal.
            return other == (double)(this);
        }
        #endregion

        #region IComparable Implementation
        /// <summary>
        /// Provides the default comparison mechanism for fractions in sorted collections.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(object other)
        {
            // Null sorts below every fraction.
            if (other == null)
            {
                // Anything is greater than null.
                return 1;
            }
            else if (other is double)
            {
                double thisValue = (double)this;
                double otherValue = (double)other;

                if (thisValue < otherValue)
                {
                    return -1;
                }
                else if (thisValue > otherValue)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else if (other is decimal)
            {
                decimal thisValue = (decimal)this;
                decimal otherValue = (decimal)other;

                if (thisValue < otherValue)
                {
                    return -1;
                }
                else if (thisValue > otherValue)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Any other type is cast to fraction. If it is not a fraction, the cast throws
                // InvalidCastException.
                decimal thisValue = (decimal)this;
                decimal otherValue = (decimal)(fraction)other;

                if (thisValue < otherValue)
                {
                    return -1;
                }
                else if (thisValue > otherValue)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

        }
        #endregion

    }
}
