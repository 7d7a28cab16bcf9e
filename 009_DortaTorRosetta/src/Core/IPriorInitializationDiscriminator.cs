/*
 * Contract deciding whether a value must be initialized beforehand, with separate rules for
 * vertical array elements, horizontal array elements, struct fields and method parameters.
 */
namespace DortaTor.Rosetta.Core
{

    public interface IPriorInitializationDiscriminator
    {

        bool VerticalArrayElementRequiresPriorInitialization(System.Type type, object obj);
        bool HorizontalArrayElementRequiresPriorInitialization(System.Type type, object obj);
        bool StructFieldRequiresPriorInitialization(System.Reflection.FieldInfo fieldInfo, object obj);
        bool MethodParameterRequiresPriorInitialization(System.Reflection.ParameterInfo paramInfo, object obj);

    }

}
