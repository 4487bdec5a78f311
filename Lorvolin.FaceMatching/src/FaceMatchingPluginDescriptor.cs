using System;
using Genetec.Sdk;
using Genetec.Sdk.Plugin;
using Genetec.Sdk.Entities;

namespace Lorvolin.FaceMatching
{
    /// <summary>
    /// Responsible for describing the plugin. needed for the runtime.
    /// </summary>
    public class FaceMatchingPluginDescriptor : PluginDescriptor
    {
        /// <summary>
        /// GUID of the plugin.
        /// </summary>
        public static readonly Guid PluginIdentifier = new Guid("{050C3EB5-D075-4BD3-8172-66D8BB82680B}");

        /// <summary>
        /// Name of the plugin.
        /// </summary>
        private static string _Name { get { return Properties.Resources.STR_PLUGIN_NAME; } }

        /// <summary>
        /// Description of the plugin.
        /// </summary>
        private static string _Description { get { return Properties.Resources.STR_PLUGIN_DESCRIPTION; } }

        /// <summary>
        /// Name and description are read from resources when the host asks for them.
        /// </summary>
        public override string Name
        {
            get
            {
                return _Name;
            }
        }

        public override string Description
        {
            get
            {
                return _Description;
            }
        }

        /// <summary>
        /// This identifier ties saved configuration and the host's plug-in registration together,
        /// so it must not change between builds.
        /// </summary>
        public override Guid PluginGuid
        {
            get
            {
                return PluginIdentifier;
            }
        }

        /// <summary>
        /// Returning null means the plug-in supplies no default specific configuration to the host.
        /// </summary>
        public override string SpecificDefaultConfig { get { return null; } }
    }
}
