/*
 * Checks whether a cell value lies inside a column's inclusive minimum and maximum.
 * IsValueWithinMaxMin treats a column with either bound missing as unbounded. Otherwise it passes
 * the column's DataType to DoCheckMaxMinValid, which parses the cell and both bounds as that type
 * and compares them. Parse errors are not caught here and reach the caller.
 */
using System;

namespace DortaTor.Csa.Evaluation.UI.Device.Extensions
{
    public static class ColumnExtensions
    {
        /// <summary>
        /// Determines if the cell value is within the bounds of the MaxValue and MinValue properties of the specified column.
        /// </summary>
        /// <param name="column">Column object with max and min values.</param>
        /// <param name="cellValue">Cell value with data type to cast to to check against max and min values.</param>
        /// <returns>True if cell value is within bounds of the max, min values.</returns>
        public static bool IsValueWithinMaxMin(this Evaluation.UI.Device.Models.BindableMaxMinColumn column, object cellValue)
        {
            column.AssertNotNull(nameof(column));
            cellValue.AssertNotNull(nameof(cellValue));

            try
            {
                // A check needs both bounds. If either one is null or empty, any value is
                // accepted, even one that could not be parsed.
                if (string.IsNullOrEmpty(column.MaxValue) || string.IsNullOrEmpty(column.MinValue))
                {
                    return true;
                }

                var dataType = column.DataType;
                return ColumnExtensions.DoCheckMaxMinValid(column, dataType, cellValue);
            }
            catch (FormatException)
            {
                throw;
            }
        }

        private static bool DoCheckMaxMinValid(Evaluation.UI.Device.Models.BindableMaxMinColumn column, Type dataType, object cellValue)
        {
            try
            {
                // Only Int32, Decimal, Double and Byte are compared, and any other DataType skips
                // every branch and counts as valid. Each branch parses the cell text and both
                // bound strings with the current culture and compares inclusively, so with
                // MinValue "1" and MaxValue "10" a cell of 10 passes and 11 fails.
                if (dataType == typeof(Int32))
                {
                    Int32 cValue = Int32.Parse(cellValue.ToString());
                    Int32 minValue = Int32.Parse(column.MinValue.ToString());
                    Int32 maxValue = Int32.Parse(column.MaxValue.ToString());
                    if (cValue < minValue || cValue > maxValue)
                    {
                        return false;
                    }
                }

                if (dataType == typeof(Decimal))
                {
                    Decimal cValue = Decimal.Parse(cellValue.ToString());
                    Decimal minValue = Decimal.Parse(column.MinValue.ToString());
                    Decimal maxValue = Decimal.Parse(column.MaxValue.ToString());

                    if (cValue < minValue || cValue > maxValue)
                    {
                        return false;
                    }
                }

                if (dataType == typeof(Double))
                {
                    Double cValue = Double.Parse(cellValue.ToString());
                    Double minValue = Double.Parse(column.MinValue.ToString());
                    Double maxValue = Double.Parse(column.MaxValue.ToString());

                    if (cValue < minValue || cValue > maxValue)
                    {
                        return false;
                    }
                }

                if (dataType == typeof(Byte))
                {
                    // For text such as "300" or "-1", Byte.Parse throws OverflowException rather
                    // than FormatException, and that exception also propagates to the caller.
                    Byte cValue = Byte.Parse(cellValue.ToString());
                    Byte minValue = Byte.Parse(column.MinValue.ToString());
                    Byte maxValue = Byte.Parse(column.MaxValue.ToString());

                    if (cValue < minValue || cValue > maxValue)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (FormatException)
            {
                throw;
            }
        }
    }
}
