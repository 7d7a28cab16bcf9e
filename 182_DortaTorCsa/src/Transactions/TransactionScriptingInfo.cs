/*
 * Collects, by reflection, the scripting metadata of a Transaction subclass. It reads its
 * TransactionAttribute, or makes a scriptable one named after the type when none is present. For
 * scriptable types it then gathers every read-write property marked as scriptable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DortaTor.Csa.Transactions
{
    public class TransactionScriptingInfo
    {
        public TransactionScriptingInfo(Type transactionType)
        {
            // A null type also fails here, because IsAssignableFrom returns false for null.
            if (!typeof(Transaction).IsAssignableFrom(transactionType))
            {
                throw new InvalidDataException("TransactionScriptingInfo is valid only for transactions");
            }

            this.TransactionType = transactionType;

            this.TransactionAttributes = transactionType.GetCustomAttributes(true).OfType<TransactionAttribute>().FirstOrDefault();

            if (this.TransactionAttributes == null)
            {
                // If a custom TransactionAttribute is not supplied with one of the transaction, then the transaction is scriptable by default
                this.TransactionAttributes = new TransactionAttribute();
                this.TransactionAttributes.IsScriptable = true;
                this.TransactionAttributes.ScriptedName = transactionType.ComponentName();
            }

            // An explicit attribute with IsScriptable false ends construction here, so
            // PropertyAttributes stays null for such types.
            if (this.TransactionAttributes == null || !this.TransactionAttributes.IsScriptable)
            {
                return;
            }

            this.PropertyAttributes = new Dictionary<PropertyInfo, TransactionPropertiesAttribute>();

            // Properties lacking a getter or setter are skipped before their attributes are read.
            foreach (var property in transactionType.GetProperties().Where(x => x.CanRead && x.CanWrite))
            {
                var transactionProperty = property.GetCustomAttributes(true).OfType<TransactionPropertiesAttribute>().FirstOrDefault();

                // Unmarked properties are left out too, so a scriptable transaction can still
                // yield an empty dictionary.
                if (transactionProperty == null || !transactionProperty.IsScriptable)
                {
                    continue;
                }

                this.PropertyAttributes.Add(property, transactionProperty);
            }
        }

        public Type TransactionType { get; private set; }
        public TransactionAttribute TransactionAttributes { get; private set; }
        public Dictionary<PropertyInfo, TransactionPropertiesAttribute> PropertyAttributes { get; private set; }
    }
}
