/*
 * Adds a key to a configuration key/value collection when its indexer returns null, and otherwise
 * overwrites that element's value.
 */
namespace DortaTor.Csa
{
    using System.Configuration;

    public static class KeyValueConfigurationCollectionExtensions
    {
        public static void SetOrAdd(this KeyValueConfigurationCollection collection, string key, string value)
        {
            if (collection[key] == null)
            {
                collection.Add(key, value);
            }
            else
            {
                collection[key].Value = value;
            }
        }
    }
}
