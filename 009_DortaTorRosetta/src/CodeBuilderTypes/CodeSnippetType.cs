/*
 * Flags that classify generated code snippets, one bit per kind, so kinds can be combined.
 */
using System;

namespace DortaTor.Rosetta.CodeBuilderTypes
{

    [Flags]
    public enum CodeSnippetType
    {

        Unknown = 0,
        Import = 1 << 0,
        AwaitInput = 1 << 1,
        Print = 1 << 2,
        Comment = 1 << 3,
        Sleep = 1 << 4,
        MethodInvocation = 1 << 5,
        ControlFlow = 1 << 6,
        MethodParameterInitialization = 1 << 7,
        CustomIncludeSection = 1 << 8,
        ReadFile = 1 << 9,
        MainMethodDefinition = 1 << 10,
        MethodDefinition = 1 << 11,
        NamespaceDefinition = 1 << 12,
        WarningComment = 1 << 13,
        UtilityFunction = 1 << 14,
        DeviceInitialization = 1 << 15,
        Boilerplate = 1 << 16,
        ErrorHandling = 1 << 17,
        WhiteSpace = 1 << 18,
        GlobalVariable = 1 << 19,
        DocumentationHeader = 1 << 20,
        VariableAssignment = 1 << 21,
        MainMethodInvocation = 1 << 22,
        StateChecking = 1 << 23,
        ScopeOpener = 1 << 24,
        ScopeClosure = 1 << 25,
        ClassDefinition = 1 << 26,
        MainClassDefinition = 1 << 27,

        /// <summary>
        /// Each closeout is the sum of three distinct bits, which equals their bitwise OR. HasFlag
        /// on ScopeClosure, Boilerplate or the matching definition bit is therefore true for it, so
        /// a closeout matches checks for any of its parts.
        /// </summary>
        NamespaceCloseout = ScopeClosure + Boilerplate + NamespaceDefinition,
        MainMethodCloseout = ScopeClosure + Boilerplate + MainMethodDefinition,
        MainClassCloseout = ScopeClosure + Boilerplate + MainClassDefinition
        
    }

}
