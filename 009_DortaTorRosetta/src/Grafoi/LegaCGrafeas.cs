/*
 * Writes C with narrower prior-initialization rules than CGrafeasBase. Only binary files,
 * ByRef-marked fields, and struct, by-ref or array parameters are set up ahead of time. Struct
 * fields that need no prior setup are built in place, so nested structs and arrays appear inside
 * their parent's initializer.
 */
using DortaTor.Rosetta.CodeProviders;
using System;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.Grafoi
{
    public class LegaCGrafeas : CGrafeas
    {
        protected override bool RequiresPriorInitialization(Type type, object obj)
        {
            // Structs and by-ref types no longer count here, so array elements of those types are
            // written in place.
            return IsBinaryFile(type, obj);
        }

        protected override bool RequiresPriorInitialization(FieldInfo fieldInfo, object obj)
        {
            // Only the ByRef mark matters; the field's type is not checked.
            return CGrafeasBase.IsByRef(fieldInfo);
        }

        protected override bool RequiresPriorInitialization(System.Reflection.ParameterInfo paramInfo, object obj)
        {
            Type type = paramInfo.ParameterType;
            // Unlike CGrafeasBase, strings are not tested on their own.
            return IsStruct(type, obj) || type.IsByRef || IsArray(type, obj);
        }

        protected override string PassToStruct(Func<bool, string> basename, FieldInfo fieldInfo, object obj, int indexer, int indents)
        {
            string reference;
            // When ReuseObjects is on, a value that was already written is referred to by its
            // existing name.
            if (ReuseObjects && TryGetValue(obj, out reference))
                return reference;

            if (null == obj)
                return Null(fieldInfo.FieldType, obj);

            if (IsString(obj))
                return ToExplicitValue(fieldInfo.FieldType, basename, obj, indexer, indents, PassToHorizontalArray);

            // Arrays are built in place with the horizontal layout.
            if (IsArray(fieldInfo.FieldType, obj))
            {
                Array array = obj as Array;

                Type elementType = fieldInfo.FieldType.GetElementType();

                var builder = new StringBuilder();
                ArrayBuilder(builder, basename, elementType, array, indexer, indents, PassToHorizontalArray);
                return builder.ToString();
            }

            if (IsStruct(fieldInfo.FieldType, obj))
            {
                // ByRef struct fields go to the inherited handling, since the field rule marks
                // them for prior initialization.
                if (CGrafeasBase.IsByRef(fieldInfo))
                    return base.PassToStruct(basename, fieldInfo, obj, indexer, indents);

                var builder = new StringBuilder();
                StructBuilder(builder, basename, fieldInfo.FieldType, obj, indexer, indents);
                return builder.ToString() + "\n" + Indents(indents);
            }

            return ToExplicitValue(fieldInfo.FieldType, basename, obj, indexer, indents, PassToHorizontalArray);
        }

        protected override string ToExplicitValue(Type type, Func<bool, string> basename, object obj, int indexer, int indents, Func<Func<bool, string>, Type, object, int, int, string> passToArray)
        {
            // Structs are built in place; all other values keep the inherited handling.
            if (IsStruct(type, obj))
            {
                var builder = new StringBuilder();
                StructBuilder(builder, basename, type, obj, indexer, indents);
                return builder.ToString();
            }
            return base.ToExplicitValue(type, basename, obj, indexer, indents, passToArray);
        }
    }
}
