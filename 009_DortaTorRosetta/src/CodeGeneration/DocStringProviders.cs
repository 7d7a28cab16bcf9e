// Written for the build: the DortaTor.CodeGeneration doc-string provider interfaces that GrafeasBase implements and
// hands its docstring requests on to.
namespace DortaTor.CodeGeneration.Documentation.DocStringProviders
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Makes each class-level docstring as a T; indentations defaults to 0 on every method.
    /// </summary>
    public interface IClassDocStringProvider<T>
    {
        T GetClassDocstring(Type classType, int indentations = 0);
        T GetClassFieldDocstring(Type classType, FieldInfo fieldInfo, int indentations = 0);
        /// <summary>
        /// Names the member by name and type instead of by a FieldInfo or PropertyInfo.
        /// </summary>
        T GetClassMemberDocstring(Type classType, string memberName, Type memberType, int indentations = 0);
        T GetClassPropertyDocstring(Type classType, PropertyInfo properyInfo, int indentations = 0);
    }

    public interface IConstructorDocStringProvider<T>
    {
        /// <summary>
        /// Makes the constructor's docstring from its reflection info; constructorName is an
        /// optional extra argument.
        /// </summary>
        T GetConstructorDocstring(Type classType, ConstructorInfo constructorInfo, int indentations = 0, string constructorName = "");
    }

    public interface IEnumDocStringProvider<T>
    {
        T GetEnumDocstring(Type enumType, int indentations = 0);
        T GetEnumValueDocstring(Type enumType, string enumValueName, int indentations = 0);
    }

    public interface IMethodDocStringProvider<T>
    {
        T GetMethodDocstring(MethodInfo methodInfo, int indentations = 0);
        T GetMethodParameterDocstring(MethodInfo methodInfo, ParameterInfo parameterInfo, int indentations = 0);
        /// <summary>
        /// Yields a docstring for each return value, paired with a tuple of that value's name, type
        /// and ParameterInfo.
        /// </summary>
        IEnumerable<((string retval, Type parameterType, ParameterInfo parameterInfo) retvals, T docstring)> GetMethodReturnDocstrings(MethodInfo methodInfo, int indentations = 0);
    }

    public interface IInlineRefDocStringProvider<T>
    {
        T GetInlineRefDocstring(string refName, int indentations = 0);
        /// <summary>
        /// Gives every inline reference's docstring keyed by its reference name, while
        /// GetInlineRefDocstring answers for one name.
        /// </summary>
        Dictionary<string, T> GetAllInlineRefsByName(int indentations = 0);
    }
}

namespace DortaTor.CodeGeneration.Documentation.Types
{
    using System.Collections.Generic;

    /// <summary>
    /// A provider that answers for every kind of docstring and can switch them on or off together.
    /// </summary>
    public interface IMultiTypeDocProvider<T>
    {
        /// <summary>
        /// Turns the output of docstrings on or off for every kind at once.
        /// </summary>
        bool WriteDocstrings { get; set; }
        /// <summary>
        /// Holds a T for each type name; its setter replaces the whole dictionary.
        /// </summary>
        IDictionary<string, T> ScraperContentByTypeName { get; set; }
    }
}
