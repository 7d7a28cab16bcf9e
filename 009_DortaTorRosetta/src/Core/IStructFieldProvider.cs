/*
 * Contract listing FieldInfo entries, taken either from an object or from a type.
 */
using System;
using System.Reflection;

namespace DortaTor.Rosetta.Core
{

    public interface IStructFieldProvider
    {

        FieldInfo[] FieldEnumerator(object obj);

        FieldInfo[] FieldEnumerator(Type type);

    }

}
