/*
 * Maps device sequence ids to transaction attributes that mark them scriptable and hold their help
 * text, and resolves a sequence name string to one of those attributes. SearchSequence compares
 * the input with each key's string form and falls back to the Custom entry, so an unknown name
 * still yields an attribute.
 */
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Remoting
{
    public static class DeviceSequenceAttributeLookup
    {
        private static Dictionary<DeviceSequenceId, TransactionAttribute> availableAttributes = 
            new Dictionary<DeviceSequenceId, TransactionAttribute>()
            {
                {
                    DeviceSequenceId.Reset, new TransactionAttribute()
                    {
                        IsScriptable = true, ScriptedName = "@" + DeviceSequenceId.Reset,
                        HelpText =" A sequence to initiate a reset from software. " +
                                  "This should bring the device out of reset and establish basic communications "
                    }
                },
                {
                    DeviceSequenceId.DetectChips, new TransactionAttribute()
                    {
                        IsScriptable = true, ScriptedName = "@" + DeviceSequenceId.DetectChips,
                        HelpText =  " A sequence to detect chips that are present on a board, board level only "
                    }
                },
                {
                    DeviceSequenceId.ConfigureChannels, new TransactionAttribute()
                    {
                        IsScriptable = true, ScriptedName = "@" +DeviceSequenceId.ConfigureChannels,
                        HelpText  = " A sequence to configure channels for data capture "
                    }
                },

                {
                    DeviceSequenceId.Custom, new TransactionAttribute()
                    {
                        IsScriptable = true, HelpText =             
                        " No available help text for current transaction "
                    }
                }

            };


        public static TransactionAttribute SearchSequence(string input)
        {


            // Matches on the key's string form, so the input "DetectChips" selects the DetectChips
            // entry. The query is lazy and runs once for Any and again for FirstOrDefault.
            var matchedAttribute = availableAttributes.Keys.Where(n => n.ToString().EqualsOrdinal(input));

            if (matchedAttribute.Any())
            {
                return availableAttributes[matchedAttribute.FirstOrDefault()];
            }
            else
            {
                // Any input that matches no key gets the generic Custom attribute.
                return availableAttributes[DeviceSequenceId.Custom];
            }

        }
    } 
}
