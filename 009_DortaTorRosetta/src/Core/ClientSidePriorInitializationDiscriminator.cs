/*
 * Variant of the default rules in which a vertical array element needs prior initialization
 * exactly when the grafeas judges it an array. Every other case keeps the default rules.
 */
using DortaTor.Rosetta.Grafoi;
using System;

namespace DortaTor.Rosetta.Core {
    public class ClientSidePriorInitializationDiscriminator : DefaultPriorInitializationDiscriminator {
        public ClientSidePriorInitializationDiscriminator(GrafeasBase grafeas) : base(grafeas) {
        }

        public override bool VerticalArrayElementRequiresPriorInitialization(Type type, object obj) {
            return _grafeas.IsArray(type, obj);
        }
    }
}
