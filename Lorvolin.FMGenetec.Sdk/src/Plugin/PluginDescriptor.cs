using System;


namespace Lorvolin.FMGenetec.Sdk.Plugin
{
    /// <summary>
    /// Describes the plugin.
    /// </summary>
    public class PluginDescriptor
    {

        /// <summary>
        /// Name of plugin.
        /// </summary>
        public virtual string Name
        {
            // Every member is virtual, so a subclass can supply fixed values by overriding the
            // getters.
            get;
            set;
        }

        /// <summary>
        /// General description of the functions of the plugin.
        /// </summary>
        public virtual string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Plugins require a unique guid for identification.
        /// </summary>
        public virtual Guid PluginGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the default configuration for the plugin.
        /// </summary>
        public virtual string SpecificDefaultConfig
        {
            // Kept as raw text; this class never parses it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the icon for the plugin.
        /// </summary>
        public virtual System.Windows.Media.ImageSource Icon
        {
            // A WPF ImageSource that is not frozen can be used only on the thread that created it.
            get;
            set;
        }

        public virtual string ToString
        {
            get;
            set;
        }
    }
}
