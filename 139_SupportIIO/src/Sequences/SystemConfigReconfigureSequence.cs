/*
 * For a SystemConfig context, syncs every attribute except the reconfigure parameter. It then
 * writes that parameter's value through the attribute controller, so the reconfigure write always
 * comes last. A context of another type fails the assertion before any sync.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;
using Support.IIO.Models;
using System;
using System.Linq;

namespace Support.IIO.Sequences
{
    [ContextName("SystemConfigReconfigure")]
    public class SystemConfigReconfigureSequence : DeviceSequenceTransaction
    {
        protected override void DoInvoke()
        {
            SystemConfig? configChip = Context as SystemConfig;
            configChip.AssertNotNull(nameof(configChip), $"Context must be a {nameof(SystemConfig)} chip!");

            configChip!.AttributesInfo.Except(new[] { configChip.ReconfigureSystemParameter }).ForEach(a => a.Sync());
            if (configChip.ReconfigureSystemParameter != null)
                configChip.AttributeController.WriteAttributeValue(configChip.ReconfigureSystemParameter.Attribute, configChip.ReconfigureSystemParameter.Data);
        }
    }
}
