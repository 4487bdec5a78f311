/*
 * Declares the types a plugin host builds on: plugin descriptors and attributes, an engine
 * interface with its events and managers, entity enums, report queries, a workspace that holds an
 * engine and a root extension, and config pages, page collections, modules and page extensions.
 * Method bodies are empty or return fixed values, and properties only store what callers assign,
 * so data moves only through callers setting and reading properties. The one chain that yields
 * objects is ReportManager.CreateReportQuery, which returns an EntityConfigurationQuery whose
 * Query gives a new QueryCompletedEventArgs with Data null and Success false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorvolin.Lantedor.Sdk.Entities;
using Lorvolin.Lantedor.Sdk.Media;
using Lorvolin.Lantedor.Sdk.Queries;
using Lorvolin.Lantedor.Sdk.Workspace.Extensions;
using Lorvolin.Lantedor.Sdk.Workspace.Modules;
using Lorvolin.Lantedor.Sdk.Workspace.Monitors;
using Lorvolin.Lantedor.Sdk.Workspace.Pages;

namespace Lorvolin.Lantedor.Sdk.Plugin
{
    public class PluginDescriptor
    {
        public virtual String Name { get; set; }
        public virtual String Description { get; set; }
        public virtual Guid PluginGuid { get; set; }
        public virtual String SpecificDefaultConfig { get; set; }
        public virtual ImageSource Icon { get; set; }
        /// <summary>
        /// A property named ToString hides the inherited object.ToString method when code refers to
        /// PluginDescriptor by this type, while calls through object still reach the method.
        /// </summary>
        public virtual String ToString { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class PluginProperty : Attribute
    {
        /// <summary>
        /// The argument is not stored, so the attribute carries no data that reflection could read
        /// back.
        /// </summary>
        public PluginProperty(object obj)
        {
        }
    }
}

namespace Lorvolin.Lantedor.Sdk.Queries
{
    public enum ReportType
    {
        EntityConfiguration,
    }

    public class QueryCompletedEventArgs : EventArgs
    {
        public DataTable Data { get; set; }
        public Boolean Success { get; set; }
    }

    public class EntityConfigurationQuery
    {
        /// <summary>
        /// Starts as an empty list, so EntityTypes is never null unless a caller assigns null
        /// through the setter.
        /// </summary>
        private List<EntityType> m_lstEntTypes = new List<EntityType>();
        public List<EntityType> EntityTypes {
            get {
                return m_lstEntTypes;
            }
            set {
                // Replaces the list reference rather than copying items, so the caller's list and
                // the query share later changes.
                m_lstEntTypes = value;
            }
        }
        /// <summary>
        /// Builds new args on each call without reading EntityTypes, leaving Data null and Success
        /// false.
        /// </summary>
        public QueryCompletedEventArgs Query() { return new QueryCompletedEventArgs(); }
    }
}

namespace Lorvolin.Lantedor.Sdk {
    public enum ApplicationType
    {
        ConfigTool
    }
    public interface IEngine
    {
        event EventReceivedHandler EventReceived;
        event LoggedOnEventHandler LoggedOn;
        event LoggedOffEventHandler LoggedOff;
        event EntityInvalidatedEventHandler EntityInvalidated;
        /// <summary>
        /// Two overloads: by type it returns a list, by id it returns a single Entity.
        /// </summary>
        List<Entity> GetEntity(EntityType cnf);
        Entity GetEntity(Guid id);
        TransactionManager TransactionManager { get; set; }
        ReportManager ReportManager { get; set; }
        ActionManager ActionManager { get; set; }
        int LangType { get; set; }
        int DayType { get; set; }
        int TimeType { get; set; }
    }
}
namespace Lorvolin.Lantedor.Sdk.Entities
{
    public enum EntityType
    {
        Role = 0,
        Camera = 1,
        Unit = 2,
        /// <summary>
        /// The values are explicit, so casting an int maps only 0, 1, 2 and 53 to names; other ints
        /// give unnamed values.
        /// </summary>
        FmUnit = 53
    }
    public enum State
    {
        Running = 0
    }
    public enum RoleType
    {
        Plugin = 0,
    }
}
namespace Lorvolin.Lantedor.Sdk
{
    public delegate void EventReceivedHandler(object sender, EventReceivedEventArgs e);
    public delegate void LoggedOnEventHandler(object sender, LoggedOnEventArgs e);
    public delegate void LoggedOffEventHandler(object sender, LoggedOffEventArgs e);
    public delegate void EntityInvalidatedEventHandler(object sender, EntityInvalidatedEventArgs e);

    public class TransactionManager
    {
        public void CreateTransaction() { }
        public void CommitTransaction() { }
    }

    public class ReportManager
    {
        /// <summary>
        /// The report type is ignored, and each call returns a distinct query with its own empty
        /// EntityTypes list.
        /// </summary>
        public Queries.EntityConfigurationQuery CreateReportQuery(Queries.ReportType type)
        {
            return new Queries.EntityConfigurationQuery();
        }
    }
}

namespace Lorvolin.Lantedor.Sdk.Workspace
{
    public class Workspace
    {
        /// <summary>
        /// Sdk reads null until a caller assigns an engine.
        /// </summary>
        private IEngine m_ifEngine = null;

        public ApplicationType ApplicationType { get; set; }
        public IEngine Sdk { get { return m_ifEngine; } set { m_ifEngine = value; } }
        public Extensions.RootExtension RootExtension { get; set; }
    }
}

namespace Lorvolin.Lantedor.Sdk.Workspace.Monitors
{
    public class Monitor
    {
        public Pages.PageCollection Pages { get; set; }
        public Object ActivePage { get; set; }
    }
}

namespace Lorvolin.Lantedor.Sdk.Media
{
    /// <summary>
    /// No explicit values, so Speed1X is 0 through SpeedThirdX at 12; the slow speeds follow
    /// Speed100X, so numeric order is not speed order.
    /// </summary>
    public enum PlaySpeed
    {
        Speed1X,
        Speed2X,
        Speed4X,
        Speed6X,
        Speed8X,
        Speed10X,
        Speed20X,
        Speed40X,
        Speed100X,
        SpeedHalfX,
        SpeedOneEigthX,
        SpeedQuarterX,
        SpeedThirdX,
    }
}

namespace Lorvolin.Lantedor.Sdk.Workspace.Pages
{
    public class ConfigPage : DependencyObject
    {
        protected object View { get; set; }
        protected Workspace Workspace { get; set; }
        protected Boolean IsVisible { get; set; }
        protected Boolean IsDirty { get; set; }
        protected virtual EntityType EntityType { get; set; }
        protected virtual Guid Entity { get; set; }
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
        /// This public overload neither sets the Workspace property nor calls the protected
        /// parameterless Initialize.
        /// </summary>
        public void Initialize(Workspace sdk)
        {
        }

    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class Page : Attribute
    {
        public Page()
        {
        }

        public Page(object obj)
        {
            // Kept in the private field only; no member reads it back.
            m_obj = obj;
        }

        public Guid Type { get; set; }
        public Workspace Workspace { get; set; }
        public Object View { get; set; }

        protected virtual void Initialize() { }
        protected virtual void Deserialize(byte[] data) { }
        protected virtual byte[] Serialize() { return null; }

        private object m_obj = null;
    }

    public class PageCollection : ICollection<Page>
    {
        public void Add(Page item)
        {
        }

        /// <summary>
        /// This overload accepts a ConfigPage, which is a DependencyObject and not a Page
        /// attribute, so it is not part of ICollection&lt;Page&gt;.
        /// </summary>
        public void Add(ConfigPage item)
        {

        }

        public void Clear()
        {
        }

        public bool Contains(Page item)
        {
            return true;
        }

        public void CopyTo(Page[] array, int arrayIndex)
        {
        }

        public int Count {
            get; set;
        }

        public bool IsReadOnly {
            get; set;
        }

        public bool Remove(Page item)
        {
            return false;
        }

        public IEnumerator<Page> GetEnumerator()
        {
            return null;
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both return the same value.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    public class PageDescriptor
    {
        /// <summary>
        /// Read-only and virtual, so a page descriptor gets its own name only by overriding this
        /// getter.
        /// </summary>
        public virtual String Name {
            get { return m_strName; }
        }
        public virtual Guid Type { get; set; }
        public virtual ImageSource Icon { get; set; }
        public virtual ImageSource Thumbnail { get; set; }
        public virtual Guid CategoryId { get; set; }

        private String m_strName = "";
    }
}

namespace Lorvolin.Lantedor.Sdk.Workspace.Modules
{
    /// <summary>
    /// Load and Unload are virtual no-ops; a derived module puts its start-up and tear-down there,
    /// reaching the host through Workspace.
    /// </summary>
    public class Module : DependencyObject
    {
        public Workspace Workspace { get; set; }

        public virtual void Load() { }
        public virtual void Unload() { }
    }
}

namespace Lorvolin.Lantedor.Sdk.Workspace.Extensions
{
    /// <summary>
    /// The common base of the three extensions below, which lets RootExtension.Register and
    /// Unregister take any of them.
    /// </summary>
    public class IPageExtension
    {
    }

    public class CustomPageExtension : IPageExtension
    {
        public CustomPageExtension(Object obj)
        {
            m_obj = obj;
        }
        public void Initialize(Workspace work)
        {
        }
        private Object m_obj = null;
    }

    public class PageGroupExtension : IPageExtension
    {
        /// <summary>
        /// All five arguments are discarded; the instance holds no state.
        /// </summary>
        public PageGroupExtension(Guid guid1, Guid guid2, String msg, BitmapImage image, int i)
        {
        }
        public void Initialize(Workspace work)
        {
        }
    }

    public class RootExtension : IPageExtension
    {
        /// <summary>
        /// No registry is kept, so Register and Unregister leave nothing to query afterwards.
        /// </summary>
        public void Register(IPageExtension page)
        {
        }

        public void Unregister(IPageExtension page)
        {
        }
    }
}
