/*
 * Binds pins between a source GPIO port and a target GPIO port, using a stored list of source-pin
 * to target-pin pairs. AddMapping builds that list. CheckAndCreatePortBindings then finds one port
 * on each provider by its id pattern and hands every stored pair to the target port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Device.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips
{
    internal class GpioPortMapping
    {
        public GpioPortMapping(string sourcePortUniqueId, string targetPortUniqueId)
        {
            this.SourcePortUniqueId = sourcePortUniqueId;
            this.TargetPortUniqueId = targetPortUniqueId;
        }

        public string SourcePortUniqueId { get; private set; }

        public string TargetPortUniqueId { get; private set; }

        /// <summary>
        /// Each provider uses only the first port whose id matches its pattern. If either side has
        /// no match, no pin binding is made.
        /// </summary>
        public void CheckAndCreatePortBindings(IGpioPortProvider source, IGpioPortProvider target)
        {
            var sourcePort = source.Ports.FirstOrDefault(p => this.HasMappings(p.UniqueId, this.SourcePortUniqueId));
            if (sourcePort == null)
            {
                return;
            }

            var targetPort = target.Ports.FirstOrDefault(p => this.HasMappings(p.UniqueId, this.TargetPortUniqueId));
            if (targetPort == null)
            {
                return;
            }

            foreach (var mapping in this.mappings)
            {
                targetPort.CheckAndCreatePinBindings(sourcePort, mapping.SourcePin, mapping.TargetPin);
            }
        }

        /// <summary>
        /// Keeps at most one pair per source pin and per target pin, compared case-insensitively.
        /// The first pair that shares either pin is reused, and any other clashing pairs are
        /// removed. Example: with (A→1) and (B→2), AddMapping("A","2") keeps (A→1) and removes
        /// (B→2), and the kept pair then becomes (A→2).
        /// </summary>
        public void AddMapping(string sourcePin, string targetPin)
        {
            var newMapping = this.mappings.FirstOrDefault(m => m.SourcePin.Equals(sourcePin, StringComparison.OrdinalIgnoreCase) || m.TargetPin.Equals(targetPin, StringComparison.OrdinalIgnoreCase));
            this.mappings.RemoveAll(m => m != newMapping && (m.SourcePin.Equals(sourcePin, StringComparison.OrdinalIgnoreCase) || m.TargetPin.Equals(targetPin, StringComparison.OrdinalIgnoreCase)));

            if (newMapping == null)
            {
                newMapping = new Mapping { SourcePin = sourcePin, TargetPin = targetPin };
                this.mappings.Add(newMapping);
            }
            else
            {
                newMapping.SourcePin = sourcePin;
                newMapping.TargetPin = targetPin;
            }
        }

        /// <summary>
        /// A pattern with a leading '*' matches by suffix and one with a trailing '*' matches by
        /// prefix, both through the ordinal helpers. Any other pattern needs a case-insensitive
        /// exact match.
        /// </summary>
        private bool HasMappings(string uniqueId, string matchId)
        {
            if (matchId.StartsWith("*"))
            {
                return uniqueId.EndsWithOrdinal(matchId.TrimStart('*'));
            }

            if (matchId.EndsWith("*"))
            {
                return uniqueId.StartsWithOrdinal(matchId.TrimEnd('*'));
            }

            return string.Equals(uniqueId, matchId, StringComparison.OrdinalIgnoreCase);
        }

        private List<Mapping> mappings = new List<Mapping>();

        private class Mapping
        {
            public string SourcePin { get; set; }

            public string TargetPin { get; set; }
        }
    }
}
