using Unity.Config;

namespace Unity.Classes.Components
{
    static class ComponentManager
    {
        public static string webServerRoot
        {
            get { return Settings.webServerRoot; }
        }
    }
}
