using System;
using System.Collections.Generic;
using System.Linq;
using Lorvolin.FMGenetec.Sdk.Entities;

namespace Lorvolin.FMGenetec.Sdk
{
    /// <summary>
    /// Engine holding the FM units, their cameras and the areas in memory.
    /// </summary>
    public class clsEngine : IEngine
    {
        /// <summary>
        /// FM units and cameras, from SetupDataFromASM200.
        /// </summary>
        private List<Entity> m_lstEntities = new List<Entity>();

        /// <summary>
        /// Areas, from SetupAreaData.
        /// </summary>
        private List<Entity> m_lstAreas = new List<Entity>();

        public event EventReceivedHandler EventReceived;
        public event LoggedOnEventHandler LoggedOn;
        public event LoggedOffEventHandler LoggedOff;
        public event EntityInvalidatedEventHandler EntityInvalidated;

        /// <summary>
        /// Creates an engine with no entities.
        /// </summary>
        public clsEngine()
        {
            TransactionManager = new TransactionManager();
            ReportManager = new ReportManager();
            ActionManager = new ActionManager();
        }

        /// <summary>
        /// Replaces the FM units and cameras.
        /// </summary>
        public void SetupDataFromASM200(List<Entity> entities)
        {
            m_lstEntities = new List<Entity>(entities);
        }

        /// <summary>
        /// Replaces the areas.
        /// </summary>
        public void SetupAreaData(List<Entity> areas)
        {
            m_lstAreas = new List<Entity>(areas);
        }

        /// <summary>
        /// Gets the entities of that type, in the order they were set up.
        /// </summary>
        public List<Entity> GetEntity(EntityType cnf)
        {
            return m_lstEntities.Concat(m_lstAreas).Where(entity => entity.EntityType == cnf).ToList();
        }

        /// <summary>
        /// Gets the entity of that id, or null.
        /// </summary>
        public Entity GetEntity(Guid id)
        {
            return m_lstEntities.Concat(m_lstAreas).FirstOrDefault(entity => entity.Guid == id);
        }

        public TransactionManager TransactionManager { get; set; }

        public ReportManager ReportManager { get; set; }

        public ActionManager ActionManager { get; set; }

        public int LangType { get; set; }

        public int DayType { get; set; }

        public int TimeType { get; set; }
    }
}
