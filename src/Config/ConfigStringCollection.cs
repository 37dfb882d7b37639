/*
 * Adds Set variants of add, remove and clear that change the list and then assign this collection
 * to Settings.enabledPlugins, so the shared setting points at the instance last changed through
 * them.
 */
using System.Collections.Specialized;

namespace Unity.Config
{
    internal class ConfigStringCollection : StringCollection
    {
        public void AddAndSet(string value)
        {
            Add(value);
            Settings.enabledPlugins = this;
        }
        public void RemoveAndSet(string value)
        {
            Remove(value);
            Settings.enabledPlugins = this;
        }
        public void ClearAndSet()
        {
            Clear();
            Settings.enabledPlugins = this;
        }
    }
}
