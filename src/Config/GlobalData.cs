/*
 * Holds one setting record: an id, its value and an integer active flag.
 */
using Newtonsoft.Json;

namespace Unity.Config
{
    class GlobalData
    {
        public string id { get; set; }
        public string value { get; set; }

        public int active { get; set; }
    }
}
