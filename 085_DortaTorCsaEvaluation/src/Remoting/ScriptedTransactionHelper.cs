/*
 * Loads the DortaTor.Csa*.dll assemblies from one folder and keeps the public, non-abstract
 * Transaction types that TransactionInfo marks as scriptable. The constructor rejects scripted
 * names that collide when case is ignored or that contain a dot, and throws InvalidDataException
 * listing them. ScriptedTransactionApiCode turns the scriptable properties of each remaining
 * transaction into ParameterInfo lists and yields the code that ApiGenerators produces from them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DortaTor.Csa.Evaluation.Extensions;
using System.IO;
using DortaTor.Csa.Transactions;
using System.Reflection;

namespace DortaTor.Csa.Evaluation.Remoting
{
    public class ScriptedTransactionHelper
    {
        private readonly List<TransactionInfo> transactionInfo = new List<TransactionInfo>();
        private readonly ApiGenerators apiGenerators = new ApiGenerators();

        public ScriptedTransactionHelper(string binariesPath)
        {
            StringBuilder errs = new StringBuilder();
            // Only assemblies named DortaTor.Csa*.dll directly in binariesPath are loaded.
            // Subfolders are not searched.
            var dlls = Directory.GetFiles(binariesPath, "DortaTor.Csa*.dll", SearchOption.TopDirectoryOnly);
            foreach (string dll in dlls)
            {
                // Writes each assembly path to the console as it is loaded.
                System.Console.WriteLine(dll);
                var a = Assembly.LoadFrom(dll);
                var types = a.GetTypes().Where(t => t.IsPublic && t.IsAbstract == false && typeof(Transaction).IsAssignableFrom(t));
                var inprocTrans = types.Select(t => new TransactionInfo(t)).Where(t => t.IsScriptable);
                transactionInfo.AddRange(inprocTrans.ToList());
            }

            // Names are compared lowercased, so "Reset" and "reset" collide and produce "2
            // transactions using ScriptedName "reset".".
            transactionInfo.GroupBy(x => x.ScriptedName.ToLowerInvariant())
                    .Where(x => x.Count() > 1)
                    .ToList()
                    .ForEach(x=>errs.AppendLine($"{x.Count()} transactions using ScriptedName \"{x.Key}\"."));

            if (errs.Length > 0)
            {
                throw new InvalidDataException("Transaction ScriptedNames are not unique.\r\n" + errs?.ToString());
            }

            // The uniqueness check throws first, so errs is still empty here and holds only dot
            // errors.
            transactionInfo.Where(x => x.ScriptedName.Contains(".")).ToList().ForEach(x => errs.AppendLine($"Invalid ScriptedName \"{x.ScriptedName}\" for \"{x.TransactionType.ToString()}\"."));

            if (errs.Length > 0)
            {
                throw new InvalidDataException("Transaction ScriptedNames are not valid.\r\n" + errs.ToString());
            }
            
        }

        public IEnumerable<string> ScriptedTransactionApiCode()
        {
            // Transactions whose scripted name starts with "@" get no API code. The rest are
            // emitted in name order.
            var trans = transactionInfo.Where(x => !x.ScriptedName.StartsWithOrdinal("@", true)).OrderBy(x => x.ScriptedName);
            foreach (var t in trans)
            {
                Dictionary<PropertyInfo, TransactionPropertiesAttribute> props = new Dictionary<PropertyInfo, TransactionPropertiesAttribute>();
                // Every public property gets an entry, even without the attribute, where the value
                // is null. The next step removes those.
                t.TransactionType.GetProperties().ToList().ForEach(p => props.Add(p, p.GetCustomAttributes(true).OfType<TransactionPropertiesAttribute>().FirstOrDefault()));

                //Drop any properties that are not marked as scriptable...
                props.Where(p => p.Value == null || p.Value.IsScriptable == false).ToList().ForEach(p => props.Remove(p.Key));

                // This counts properties, not entries. The int and string entries of a
                // Verilog-format property therefore share one index, which CheckValidPropertyOrder
                // relies on when it sorts.
                int index = 0;
                var pinfo = new List<ParameterInfo>();
                foreach (var p in props.OrderBy(p => p.Value.ScriptOrder))
                {
                    string name = ProcessProperties.ProcessName(p.Key.Name);
                    pinfo.AddRange(ProcessProperties.GenerateParameterInfo(p.Value, name, index));
                    ++index;
                }

                // This runs lazily: no code is generated until the caller enumerates, and each
                // transaction's methods are yielded one after another.
                foreach (var code in apiGenerators.GenerateApiMethods(t, pinfo))
                {
                    yield return code;
                }
            }
        }

        

    }
}
