/*
 * Decides whether a value must be set up in a separate step before generated code uses it,
 * covering method parameters, struct fields and both kinds of array element. Every case shares one
 * core rule: a non-null struct, or an array the grafeas does not count as trivial, needs prior
 * initialization. A method parameter also qualifies when the grafeas reports that the method
 * assigns to it, or when AllMethodParametersRequirePriorInitialization is set.
 */
using DortaTor.Rosetta.Grafoi;
using System;
using System.Reflection;

namespace DortaTor.Rosetta.Core {
    public class DefaultPriorInitializationDiscriminator : IPriorInitializationDiscriminator {
        protected readonly GrafeasBase _grafeas;

        public bool AllMethodParametersRequirePriorInitialization { get; set; }

        public DefaultPriorInitializationDiscriminator(GrafeasBase grafeas) {
            this._grafeas = grafeas;
        }

        protected virtual bool CoreRequiresPriorInitialization(Type type, object obj) {
            // A ref or out parameter type such as int& is unwrapped to int, so the rule judges the
            // referenced type.
            if (type.IsByRef) {
                type = type.GetElementType();
            }

            // A null struct value does not count, so for example a null boxed struct argument
            // falls through to the array test.
            if(_grafeas.IsStruct(type, obj) && obj != null) {
                return true;
            } else if (type.IsArray && !_grafeas.IsTrivialArray(obj as Array)) {
                return true;
            }

            return false;
        }

        public virtual bool HorizontalArrayElementRequiresPriorInitialization(Type type, object obj) {
            return CoreRequiresPriorInitialization(type, obj);
        }

        public virtual bool MethodParameterRequiresPriorInitialization(ParameterInfo paramInfo, object obj) {
            // The tests short-circuit left to right. Setting the switch makes every parameter need
            // prior initialization whatever its type or value.
            return _grafeas.MethodParameterIsAssignedTo(paramInfo, obj)
                   || CoreRequiresPriorInitialization(paramInfo.ParameterType, obj)
                   || AllMethodParametersRequirePriorInitialization;
        }

        public virtual bool StructFieldRequiresPriorInitialization(FieldInfo fieldInfo, object obj) {
            return CoreRequiresPriorInitialization(fieldInfo.FieldType, obj);
        }

        public virtual bool VerticalArrayElementRequiresPriorInitialization(Type type, object obj) {
            return CoreRequiresPriorInitialization(type, obj);
        }
    }
}
