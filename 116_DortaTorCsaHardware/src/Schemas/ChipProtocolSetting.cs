namespace DortaTor.Csa.Hardware.Schemas
{
    using System;
    using System.Collections.Generic;
    using System.Numerics;

    /// <summary>
    /// A wire protocol setting object for a chip.
    /// </summary>
    public class ChipProtocolSetting
    {
        /// <summary>
        /// Built lazily on first use. The build is not synchronized across threads, but rebuilding
        /// produces identical content.
        /// </summary>
        private static Dictionary<Type, string> typeNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipProtocolSetting"/> class.
        /// </summary>
        /// <param name="targets">The list of device names that this setting applies to.</param>
        /// <param name="name">The name of this setting.</param>
        /// <param name="type">The type of this setting.</param>
        internal ChipProtocolSetting(string targets, string name, Type type)
            : this(targets, name, GetTypeName(type))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipProtocolSetting"/> class.
        /// </summary>
        /// <param name="targets">The list of device names that this setting applies to.</param>
        /// <param name="name">The name of this setting.</param>
        /// <param name="typename">The type of this setting.</param>
        internal ChipProtocolSetting(string targets, string name, string typename)
        {
            this.Targets = targets;
            this.Name = name;
            this.Type = typename;
        }

        /// <summary>
        /// Gets list of device names that this setting applies to.
        /// </summary>
        public string Targets { get; private set; }

        /// <summary>
        /// Gets the name of this setting.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the type of this setting.
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Maps a CLR type to the setting type name. Every integer width, including BigInteger,
        /// maps to "int", and decimal maps to "double".
        /// </summary>
        internal static string GetTypeName(Type type)
        {
            typeNames = typeNames ?? BuildTypeNameLookup();

            // Unmapped types, such as float or byte, fall back to "string". A null type throws in
            // TryGetValue.
            if (!typeNames.TryGetValue(type, out var typeName))
            {
                return "string";
            }

            return typeName;
        }

        private static Dictionary<Type, string> BuildTypeNameLookup() =>
            new Dictionary<Type, string>
            {
                { typeof(short), "int" },
                { typeof(ushort), "int" },
                { typeof(int), "int" },
                { typeof(uint), "int" },
                { typeof(long), "int" },
                { typeof(ulong), "int" },
                { typeof(BigInteger), "int" },
                { typeof(bool), "bool" },
                { typeof(double), "double" },
                { typeof(decimal), "double" },
                { typeof(string), "string" },
            };
    }
}
