/*
 * Contract deciding whether an enum value can be handled, and rendering it as an explicit value
 * string using a type-name callback.
 */
using System;

namespace DortaTor.Rosetta.Core
{

    public interface IEnumValueProvider
    {

        bool CanHandle(Type type, object obj, Type grafeasType);

        string EnumToExplicitValue(Type type, object obj, Func<Type, object, string> typeNameGetter);

    }

}
