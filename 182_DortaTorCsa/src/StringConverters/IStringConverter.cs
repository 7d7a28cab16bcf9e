/*
 * Converts values of one target type to and from strings, and gives an example of the expected
 * string format.
 */
using System;

namespace DortaTor.Csa.StringConverters
{
    public interface IStringConverter
    {
        Type TargetType { get; }
        string ExampleFormat { get; }
        object FromString(string serialized);
        string ToString(object instance);
    }
}
