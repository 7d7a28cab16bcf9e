/*
 * Declares the shared scripting contracts: a handler that turns a command string into a reply
 * string, scriptable items with a name and description, a provider that exposes them, and
 * enumerations for error codes, node kinds and parameter types.
 */
using System;

namespace DortaTor.Vector.Scripting
{
    public interface IScriptCommandHandler
    {
        string ProcessCommand(string command);
    }

    public interface IScriptable
    {
        string Name { set; get; }
        string Description { set; get; }
    }

    public interface IScriptableProvider
    {
        IScriptable[] ScriptItems { get; }
    }
    public enum ScriptExceptionCode
    {
        None,
        Unknown,
        Inner,
        Argument,
        ArgumentNull,
        Format,
        InvalidCast,
        Method,
        Object,
        Overflow,
        ParameterCount,
    }

    public enum ScriptNodeType
    {
        Config,
        Method,
        Object,
        Parameter,
        Return,
    }

    public enum ScriptParameterType
    {
        Void = 0,
        Bool,
        Byte,
        Char,
        Double,
        Float,
        Int,
        Long,
        Short,
        UInt,
        ULong,
        UShort,
        String,
        Custom,
        /// <summary>
        /// The value 0x8000 lies above every other member, so it can be combined with an element
        /// type; for example, Array | Int gives 0x8006.
        /// </summary>
        Array = 0x8000,
    }

}
