/*
 * Empty class: only a no-argument constructor, with no fields or behaviour.
 */
using Unity.Classes;
using Unity_Common_Lib;
using Unity.Extension;

namespace Unity.Config
{
    class PCSettings
    {
        public PCSettings()
        {

        }
    }
}
