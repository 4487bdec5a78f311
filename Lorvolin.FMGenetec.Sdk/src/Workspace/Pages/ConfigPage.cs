/*
 * Base for configuration pages, derived from DependencyObject. Subclasses keep the view,
 * workspace, visibility, dirty flag and edited entity in protected properties, and override the
 * empty Refresh, Save, Activate, Deactivate and Initialize hooks.
 */
using System;
using System.Windows;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FMGenetec.Sdk.Workspace.Pages
{
    public class ConfigPage : DependencyObject
    {

        protected object View
        {
            get;
            set;
        }
        
        protected Workspace Workspace
        {
            get;
            set;
        }

        protected bool IsVisible
        {
            get;
            set;
        }

        protected bool IsDirty
        {
            get;
            set;
        }

        protected virtual EntityType EntityType 
        { 
            get; 
            set; 
        }

        protected virtual Guid Entity 
        { 
            get; 
            set;
        }


        protected virtual void Refresh()
        {
        }
        protected virtual void Save()
        {

        }

        protected virtual void Activate()
        {
            
        }

        protected virtual void Deactivate()
        {
        }

        protected virtual void Initialize()
        {

        }

        /// <summary>
        /// Takes the workspace but neither stores it in Workspace nor calls the protected
        /// Initialize.
        /// </summary>
        public  void Initialize(Workspace sdk)
        {
        }
    }
}
