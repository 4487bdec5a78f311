// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the base of a plug-in's
// descriptor, which the host reads. Only the members the project overrides.
using System;

namespace Genetec.Sdk.Plugin
{
    /// <summary>
    /// Describes a plug-in to the host.
    /// </summary>
    public abstract class PluginDescriptor
    {
        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract Guid PluginGuid { get; }

        /// <summary>
        /// Settings text a new role of the plug-in starts with.
        /// </summary>
        public virtual string SpecificDefaultConfig
        {
            get { return null; }
        }
    }
}
