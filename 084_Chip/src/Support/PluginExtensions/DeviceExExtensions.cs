/*
 * Extension methods that let a device build and look up its private virtual parameters, and wire
 * them together through the device's private parameter binding set. Each CreateParameter-style
 * overload builds a virtual parameter, appends it to PrivateParameters and returns it. The
 * binding-aware overloads then pass that new parameter to a CreateForwardBinding overload. Every
 * binding helper ends in PrivateParameterBindings.CreateBinding with an ActionConverter built from
 * lambdas or caller-supplied actions. FindParameter reads back from PrivateParameters and
 * Parameters, and also tries names carrying the virtual prefix.
 */
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Converters;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using Path = System.IO.Path;

namespace Support.PluginExtensions
{
    public static class DeviceExExtensions
    {
        /// <summary>
        /// FindParameter prepends this to the requested name when both plain lookups fail, so
        /// "gain" is retried as "virtual-parameter-gain".
        /// </summary>
        public static string VirtualParameterPrefix { get; } = "virtual-parameter-";

        /// <summary>
        /// These flags are static, so one value is shared by every device and caller in the
        /// process; both start false.
        /// </summary>
        public static bool ADS7Connected { get; set; } = false;
        public static bool ADS8Connected { get; set; } = false;

        /// <summary>
        /// Find a parameter by name (either public or private)
        /// </summary>
        public static IDeviceParameter<T> FindParameter<T>(this IDeviceEx pthis, string name)
            where T : IComparable<T>
        {
            // Lookup order is private exact name, public exact name, private prefixed name, then
            // public prefixed name. The first match wins, so a private parameter hides a public
            // one with the same UniqueId.
            var param = pthis.PrivateParameters.FirstOrDefault(p => p.UniqueId == name);
            if (param == null)
            {
                param = pthis.Parameters.FirstOrDefault(p => p.UniqueId == name);
                if (param == null)
                {
                    // The two remaining lambdas capture the variable name, so they compare against
                    // the prefixed value assigned here.
                    name = VirtualParameterPrefix + name;
                    param = pthis.PrivateParameters.FirstOrDefault(p => p.UniqueId == name);
                    if (param == null)
                    {
                        // When no parameter matches under any of the four lookups, this leaves
                        // param null, so null is returned.
                        param = pthis.Parameters.FirstOrDefault(p => p.UniqueId == name);
                    }
                }
            }
            // The as cast yields null rather than throwing when a parameter was found but is not
            // an IDeviceParameter<T> for the requested T, so a type mismatch looks the same as a
            // missing name.
            return param as IDeviceParameter<T>;
        }

        // simple parameters
        public static VirtualParameterEx<T> CreateParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def)
            where T : IEquatable<T>, IComparable<T>
        {
            // The overloads differ only in which constructor they call; each adds the new object
            // to PrivateParameters before returning it, so FindParameter can see it at once.
            var parm = new VirtualParameterEx<T>(name, uid, def);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        public static VirtualParameterEx<T> CreateParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = new VirtualParameterEx<T>(name, uid, def, widgetType);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        public static VirtualParameter<T> CreateParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IValidator<T> validator)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = new VirtualParameter<T>(name, uid, def, validator);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }
        public static VirtualParameter<T> CreateParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IValidator<T> validator,
            Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = new VirtualParameter<T>(name, uid, def, validator, widgetType);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        // range parameters
        public static VirtualParameter<T> CreateParameterRange<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            T min, T max, T inc)
            where T : IEquatable<T>, IComparable<T>
        {
            // Built as VirtualParameterEx but returned through the VirtualParameter<T> type, so
            // callers need a cast to reach members that only VirtualParameterEx has.
            var parm = new VirtualParameterEx<T>(name, uid, def,
                min, max, inc);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }
        public static VirtualParameter<T> CreateParameterRange<T>(this IDeviceEx pthis,
            string name, string uid,
            T def, T min, T max, T inc,
            Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = new VirtualParameterEx<T>(name, uid, def, min, max, inc, widgetType);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        // enum value parameters
        public static VirtualParameterEx<T> CreateParameterEnum<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            params EnumerationElement<T>[] enums)
            where T : IEquatable<T>, IComparable<T>
        {
            // With params, callers can list enumeration elements inline; the next overload takes
            // an existing sequence plus a widget type instead.
            var parm = new VirtualParameterEx<T>(name, uid, def, enums);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        public static VirtualParameterEx<T> CreateParameterEnum<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IEnumerable<EnumerationElement<T>> enums,
            Widgets widgetType)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = new VirtualParameterEx<T>(name, uid, def, enums, widgetType);
            pthis.PrivateParameters.Add(parm);
            return parm;
        }

        // bindings
        public static VirtualParameterEx<T> CreateParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IDeviceParameter target)
            where T : IEquatable<T>, IComparable<T>
        {
            // The new parameter is the source and the given target receives its first value as T;
            // only a forward action is supplied to the converter.
            var parm = pthis.CreateParameter(name, uid, def);
            pthis.CreateForwardBinding<T>(target, parm);
            return parm;
        }

        public static VirtualParameterEx<T> CreateSourceParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IDeviceParameter target,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = pthis.CreateParameter(name, uid, def);
            // Same shape as above, but the caller's action decides how data moves from the new
            // parameter into target.
            pthis.CreateForwardBinding(target, parm, fwdAction);
            return parm;
        }
        public static VirtualParameterEx<T> CreateTargetParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IDeviceParameter source)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = pthis.CreateParameter(name, uid, def);
            // Roles are swapped here: the new parameter is the target, filled from the given
            // source.
            pthis.CreateForwardBinding<T>(parm, source);
            return parm;
        }
        public static VirtualParameterEx<T> CreateTargetParameter<T>(this IDeviceEx pthis,
            string name, string uid, T def,
            IDeviceParameter source,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
            where T : IEquatable<T>, IComparable<T>
        {
            var parm = pthis.CreateParameter(name, uid, def);
            pthis.CreateForwardBinding(parm, source, fwdAction);
            return parm;
        }

        public static void CreateBinding<T>(this IDeviceEx pthis,
            IDeviceParameter target, IDeviceParameter source)
            where T : IEquatable<T>, IComparable<T>
        {
            // Both directions read and write the first value as T with no conversion in between.
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => tgt.SetFirst(src.GetFirst<T>()),
                    (src, tgt) => tgt.SetFirst(src.GetFirst<T>())));
        }
        public static void CreateBinding(this IDeviceEx pthis, IDeviceParameter target, IDeviceParameter source,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> revAction)
        {
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter(fwdAction, revAction));
        }
        public static void CreateForwardBinding<T>(this IDeviceEx pthis,
            IDeviceParameter target, IDeviceParameter source)
            where T : IEquatable<T>, IComparable<T>
        {
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => tgt.SetFirst(src.GetFirst<T>())));
        }
        public static void CreateForwardBinding(this IDeviceEx pthis, IDeviceParameter target, IDeviceParameter source,
            Action<IDeviceParameterDataProvider, IDeviceParameterDataConsumer> fwdAction)
        {
            // Only the caller's forward action is given; null is passed in the reverse slot.
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter(fwdAction, null));
        }
        public static void CreateForwardBinding<TT, ST>(this IDeviceEx pthis, IDeviceParameter target, IDeviceParameter source,
            Func<ST, TT> action)
            where TT : IEquatable<TT>, IComparable<TT>
            where ST : IEquatable<ST>, IComparable<ST>
        {
            // Reads the source's first value as ST, converts it with action and stores the TT
            // result; e.g. int 3 with action x => x * 0.5m becomes 1.5m on the target.
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => tgt.SetFirst(action(src.GetFirst<ST>()))));
        }
        public static void CreateBinding<TT, ST>(this IDeviceEx pthis, IDeviceParameter target, IDeviceParameter source,
            Func<ST, TT> fwd, Func<TT, ST> rev)
            where TT : IEquatable<TT>, IComparable<TT>
            where ST : IEquatable<ST>, IComparable<ST>
        {
            // fwd maps ST into the target and rev maps the TT value back to ST, so the two should
            // be inverses; e.g. fwd x => x * 10 and rev y => y / 10 take 7 to 70 and back to 7.
            pthis.PrivateParameterBindings.CreateBinding(target, source,
                new ActionConverter((src, tgt) => tgt.SetFirst(fwd(src.GetFirst<ST>())),
                    (src, tgt) => tgt.SetFirst(rev(src.GetFirst<TT>()))));
        }

    }
}
