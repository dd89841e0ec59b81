/*
 * Keeps configurable items under unique string keys. The settings constructor creates a fresh
 * TItem for each setting, calls Configure with it, and stores it through Add under the setting's
 * Key, so a repeated key throws InvalidOperationException while the collection is being built. Get
 * throws instead of returning a default when a key is missing. Assert runs each stored item's own
 * Assert.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Model
{
    public class ConfigurableCollection<TItem, TSettings> where TItem : IConfigurable<TSettings>, new()
                                                          where TSettings : IKeyedSettings
    {
        /// <summary>
        /// The default string comparer is ordinal and case-sensitive, so "a" and "A" are separate
        /// keys.
        /// </summary>
        private Dictionary<string, TItem> _items;

        public ConfigurableCollection()
        {
            _items = new Dictionary<string, TItem>();
        }

        public ConfigurableCollection(IEnumerable<TSettings> settings)
        {
            _items = new Dictionary<string, TItem>();

            Assertion.NotNull(settings, () => settings);

            foreach (var setting in settings)
            {
                // The new() constraint lets the collection build each item itself before
                // configuring it.
                var item = new TItem();
                item.Configure(setting);
                Add(setting.Key, item);
            }
        }

        public TItem Get(string key)
        {
            // Get does not check the key first, so a null key makes TryGetValue throw
            // ArgumentNullException.
            if (_items.TryGetValue(key, out TItem item))
            {
                return item;
            }

            throw new System.InvalidOperationException($"Unable to retrieve item '{key}'.");
        }

        public bool Contains(string key)
        {
            Assertion.NotNullOrWhiteSpace(key, () => key);
            return _items.ContainsKey(key);
        }

        public void Add(string key, TItem item)
        {
            Assertion.NotNullOrWhiteSpace(key, () => key);
            Assertion.NotNull(item, () => item);

            // Checked here so a duplicate gets a message naming the collection rather than the
            // dictionary's own exception.
            if (Contains(key)) throw new System.InvalidOperationException($"The configurable collection already contains an item with key '{key}'.");
            _items.Add(key, item);
        }

        public void Assert()
        {
            // Dictionary enumeration order is not specified, so items are checked in no guaranteed
            // order.
            foreach (var item in _items.Values)
            {
                item.Assert();
            }
        }
    }
}
