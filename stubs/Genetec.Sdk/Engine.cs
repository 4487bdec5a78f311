// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the host program loads the
// plug-ins and hands them its engine. This is a plain in-memory engine: the caller adds the
// entities (roles, cameras, units ...), and lookups and queries answer from them. Only the members
// the project calls, plus the few the caller needs to fill and drive it (AddEntity, LogOn, RaiseEvent).
using System;
using System.Collections.Generic;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Queries;
using Genetec.Sdk.WeakEventManagers;

namespace Genetec.Sdk
{
    /// <summary>
    /// The engine the host hands to the plug-ins.
    /// </summary>
    public interface IEngine : INotifyLoggedOff, INotifyEntityInvalidated
    {
        event EventHandler<LoggedOnEventArgs> LoggedOn;
        event EventHandler<EventReceivedEventArgs> EventReceived;

        /// <summary>
        /// Gets the entity of that id, or null.
        /// </summary>
        Entity GetEntity(Guid guid);

        /// <summary>
        /// Gets the user logged on, or null.
        /// </summary>
        User LoggedUser { get; }

        ReportManager ReportManager { get; }

        TransactionManager TransactionManager { get; }
    }

    /// <summary>
    /// In-memory engine: entities live in a table keyed by their id. It starts with the system
    /// configuration entity, whose HierarchicalChildren the caller fills.
    /// </summary>
    public class Engine : IEngine
    {
        private readonly Dictionary<Guid, Entity> m_entities = new Dictionary<Guid, Entity>();

        public event EventHandler<LoggedOnEventArgs> LoggedOn;
        public event EventHandler<LoggedOffEventArgs> LoggedOff;
        public event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;
        public event EventHandler<EventReceivedEventArgs> EventReceived;

        public Engine()
        {
            ReportManager = new ReportManager(this);
            TransactionManager = new TransactionManager();
            AddEntity(new Entity { Guid = SdkGuids.SystemConfiguration, Name = "System", EntityType = EntityType.SystemConfiguration });
        }

        public User LoggedUser { get; private set; }

        public ReportManager ReportManager { get; private set; }

        public TransactionManager TransactionManager { get; private set; }

        /// <summary>
        /// All entities, in no set order.
        /// </summary>
        internal IEnumerable<Entity> Entities
        {
            get { return m_entities.Values; }
        }

        /// <summary>
        /// Adds an entity, or replaces the one with the same id.
        /// </summary>
        public void AddEntity(Entity entity)
        {
            m_entities[entity.Guid] = entity;
        }

        public Entity GetEntity(Guid guid)
        {
            Entity entity;
            return m_entities.TryGetValue(guid, out entity) ? entity : null;
        }

        /// <summary>
        /// Logs a user on and raises LoggedOn.
        /// </summary>
        public void LogOn(string userName)
        {
            LoggedUser = new User { Name = userName };
            LoggedOn?.Invoke(this, new LoggedOnEventArgs());
        }

        /// <summary>
        /// Raises EventReceived, as the host does when an event reaches the client.
        /// </summary>
        public void RaiseEvent(EventType eventType)
        {
            EventReceived?.Invoke(this, new EventReceivedEventArgs(eventType));
        }
    }

    /// <summary>
    /// Creates the queries of the engine.
    /// </summary>
    public class ReportManager
    {
        private readonly Engine m_engine;

        internal ReportManager(Engine engine)
        {
            m_engine = engine;
        }

        /// <summary>
        /// Creates a query over the engine's entities; both report types are entity listings.
        /// </summary>
        public EntityConfigurationQuery CreateReportQuery(ReportType reportType)
        {
            return new EntityConfigurationQuery(m_engine);
        }
    }

    /// <summary>
    /// Entity changes apply at once in memory, so a transaction has nothing to hold, commit or roll back;
    /// it only tells whether one is open.
    /// </summary>
    public class TransactionManager
    {
        public bool IsTransactionActive { get; private set; }

        public void CreateTransaction()
        {
            IsTransactionActive = true;
        }

        public void CommitTransaction()
        {
            IsTransactionActive = false;
        }

        public void RollbackTransaction()
        {
            IsTransactionActive = false;
        }
    }

    /// <summary>
    /// Ids of the entities the host always has.
    /// </summary>
    public static class SdkGuids
    {
        /// <summary>
        /// The system configuration entity, root of the entity tree.
        /// </summary>
        public static readonly Guid SystemConfiguration = new Guid("3f9e1c52-8a41-4c7d-9b0e-5d2a7c6e1f04");
    }

    public enum EntityType
    {
        SystemConfiguration,
        Role,
        Camera,
        Unit,
        Server,
        User,
    }

    public enum RoleType
    {
        PluginRole,
    }

    public enum State
    {
        Stopped,
        Running,
    }

    public enum ReportType
    {
        Configuration,
        EntityConfiguration,
    }

    public enum EventType
    {
        CustomEvent,
    }

    public class LoggedOnEventArgs : EventArgs
    {
    }

    public class LoggedOffEventArgs : EventArgs
    {
    }

    public class EntityInvalidatedEventArgs : EventArgs
    {
    }

    public class EventReceivedEventArgs : EventArgs
    {
        public EventReceivedEventArgs(EventType eventType)
        {
            EventType = eventType;
        }

        public EventType EventType { get; private set; }
    }

    /// <summary>
    /// Error of the host's SDK.
    /// </summary>
    public class SdkException : Exception
    {
        public SdkException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Genetec.Sdk.WeakEventManagers
{
    public interface INotifyLoggedOff
    {
        event EventHandler<LoggedOffEventArgs> LoggedOff;
    }

    public interface INotifyEntityInvalidated
    {
        event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;
    }
}
