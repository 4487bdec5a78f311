// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the workspace the host hands to
// the plug-ins (engine, monitor and its pages) and the bases of modules, pages, page descriptors,
// config pages and page extensions. Plain objects: whoever plays the host creates the Workspace,
// lets a Module register its page extensions and config pages there (Register), and opens them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Genetec.Sdk.Workspace.Extensions;
using Genetec.Sdk.Workspace.Monitors;
using Genetec.Sdk.Workspace.Pages;

namespace Genetec.Sdk
{
    /// <summary>
    /// The host program that loads the plug-ins.
    /// </summary>
    public enum ApplicationType
    {
        Client,
        ConfigTool,
    }
}

namespace Genetec.Sdk.Workspace
{
    /// <summary>
    /// The hosting application as the plug-ins see it.
    /// </summary>
    public class Workspace
    {
        public IEngine Sdk { get; set; }

        public ApplicationType ApplicationType { get; set; }

        public Monitor ActiveMonitor { get; } = new Monitor();

        /// <summary>
        /// Page groups and page launchers registered by the modules.
        /// </summary>
        public List<PageExtension> PageExtensions { get; } = new List<PageExtension>();

        /// <summary>
        /// Config pages registered by the modules.
        /// </summary>
        public List<ConfigPage> ConfigPages { get; } = new List<ConfigPage>();

        /// <summary>
        /// Registers a page group or page launcher and initializes it with this workspace.
        /// </summary>
        public void Register(PageExtension extension)
        {
            extension.Initialize(this);
            PageExtensions.Add(extension);
        }

        /// <summary>
        /// Registers a config page and initializes it with this workspace.
        /// </summary>
        public void Register(ConfigPage configPage)
        {
            configPage.Initialize(this);
            ConfigPages.Add(configPage);
        }
    }

}

namespace Genetec.Sdk.Workspace.Monitors
{
    /// <summary>
    /// A monitor of the host: the pages open on it and the one shown.
    /// </summary>
    public class Monitor
    {
        public PageCollection Pages { get; } = new PageCollection();

        public Page ActivePage { get; set; }
    }
}

namespace Genetec.Sdk.Workspace.Modules
{
    /// <summary>
    /// A plug-in's module: the host sets Workspace, then calls Load.
    /// </summary>
    public abstract class Module
    {
        public Workspace Workspace { get; set; }

        public virtual void Load()
        {
        }
    }
}

namespace Genetec.Sdk.Workspace.Pages
{
    /// <summary>
    /// Pages open on a monitor.
    /// </summary>
    public class PageCollection : Collection<Page>
    {
    }

    /// <summary>
    /// Names the descriptor of a page class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PageAttribute : Attribute
    {
        public PageAttribute(Type descriptor)
        {
            Descriptor = descriptor;
        }

        public Type Descriptor { get; private set; }
    }

    /// <summary>
    /// Describes a page: its name, type, category and images.
    /// </summary>
    public abstract class PageDescriptor
    {
        public virtual string Name { get; }

        public virtual Guid Type { get; }

        public virtual Guid CategoryId { get; }

        public virtual ImageSource Icon { get; }

        public virtual ImageSource Thumbnail { get; }

        /// <summary>
        /// The stand-in keeps no privileges: every user may open every page.
        /// </summary>
        public virtual bool HasPrivilege()
        {
            return true;
        }

        public virtual void Initialize(IEngine sdk)
        {
        }
    }

    /// <summary>
    /// A page of the host; its view is shown on a monitor.
    /// </summary>
    public abstract class Page : DependencyObject
    {
        public object View { get; protected set; }

        public Workspace Workspace { get; private set; }

        /// <summary>
        /// The type of the page, from the descriptor its Page attribute names.
        /// </summary>
        public Guid Type { get; private set; }

        /// <summary>
        /// Called by the host when it opens the page.
        /// </summary>
        public void Initialize(Workspace workspace)
        {
            Workspace = workspace;
            PageAttribute attribute = (PageAttribute)Attribute.GetCustomAttribute(GetType(), typeof(PageAttribute));
            if (attribute != null)
            {
                Type = ((PageDescriptor)Activator.CreateInstance(attribute.Descriptor)).Type;
            }
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual byte[] Serialize()
        {
            return null;
        }

        protected virtual void Deserialize(byte[] data)
        {
        }
    }

    /// <summary>
    /// A page of the config tool that edits one entity of its EntityType.
    /// </summary>
    public abstract class ConfigPage : DependencyObject
    {
        public object View { get; protected set; }

        public Workspace Workspace { get; private set; }

        public bool IsVisible { get; protected set; }

        public bool IsDirty { get; protected set; }

        protected abstract EntityType EntityType { get; }

        protected abstract Guid Entity { set; }

        /// <summary>
        /// Called by the host when the page is registered.
        /// </summary>
        public void Initialize(Workspace workspace)
        {
            Workspace = workspace;
            Initialize();
        }

        /// <summary>
        /// Called by the host when an entity is selected: the page takes it and, when it shows for
        /// it, refreshes and activates.
        /// </summary>
        public void Open(Guid entity)
        {
            Entity = entity;
            if (IsVisible)
            {
                Refresh();
                Activate();
            }
        }

        protected virtual void Initialize()
        {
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
    }
}

namespace Genetec.Sdk.Workspace.Extensions
{
    /// <summary>
    /// An entry of the host's page list: a page group or a page launcher.
    /// </summary>
    public abstract class PageExtension
    {
        /// <summary>
        /// What the host shows for the entry.
        /// </summary>
        protected readonly PageExtensionInfo m_instance = new PageExtensionInfo();

        public Workspace Workspace { get; private set; }

        public virtual bool IsGroup
        {
            get { return false; }
        }

        public abstract bool CanExecute();

        public abstract void Execute();

        public virtual void Initialize(Workspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Initializes the entry of a page launcher from the page's descriptor.
        /// </summary>
        protected void Initialize(Workspace workspace, PageDescriptor descriptor)
        {
            Workspace = workspace;
            if (descriptor != null)
            {
                m_instance.Id = descriptor.Type;
                m_instance.Category = descriptor.CategoryId;
                m_instance.Name = descriptor.Name;
                m_instance.Icon = descriptor.Icon;
            }
        }
    }

    /// <summary>
    /// Id, category, name, icon and priority of a page list entry.
    /// </summary>
    public class PageExtensionInfo
    {
        public Guid Id { get; set; }

        public Guid Category { get; set; }

        public string Name { get; set; }

        public ImageSource Icon { get; set; }

        public int Priority { get; set; }
    }
}
