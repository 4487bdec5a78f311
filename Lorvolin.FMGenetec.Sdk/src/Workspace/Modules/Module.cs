using System.Windows;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Modules
{
    /// <summary>
    /// A module performs a specific task and is part of a <see cref="Workspace"/>. 
    /// </summary>
    public class Module : DependencyObject
    {

        /// <summary>
        /// Gets the workspace reference
        /// </summary>
        /// <value>
        /// The workspace instance outside of the SDK.
        /// </value>
        public Workspace Workspace
        {
            // Only this class can assign Workspace, so it is unset until the module sets it
            // internally.
            get;
            private set;
        }

        /// <summary>
        /// Loads the module.
        /// </summary>
        public virtual void Load()
        {
        }

        /// <summary>
        /// Unloads the module.
        /// </summary>
        public virtual void Unload()
        {
        }

    }
}
