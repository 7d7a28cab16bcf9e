/*
 * Enum value provider that handles no enum. CanHandle always returns false, and
 * EnumToExplicitValue throws if it is called anyway.
 */
using DortaTor.Rosetta.Core;
using System;

namespace DortaTor.Rosetta.EnumValueProviders {
    public class TrivialEnumValueProvider : IEnumValueProvider {
        public bool CanHandle(Type type, object obj, Type grafeasType) => false;

        public string EnumToExplicitValue(Type type, object obj, Func<Type, object, string> typeNameGetter) => throw new NotImplementedException();
    }
}
