// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the entity query of the
// in-memory engine lists the ids of the engine's entities of the types asked for.
using System;
using System.Collections.Generic;
using System.Data;
using Genetec.Sdk.Entities;

namespace Genetec.Sdk.Queries
{
    /// <summary>
    /// Lists the entities of the given types.
    /// </summary>
    public class EntityConfigurationQuery
    {
        private readonly Engine m_engine;

        internal EntityConfigurationQuery(Engine engine)
        {
            m_engine = engine;
        }

        /// <summary>
        /// Types of the entities to list.
        /// </summary>
        public List<EntityType> EntityTypes { get; } = new List<EntityType>();

        /// <summary>
        /// Runs the query: one row per entity, its id (Guid) in column 0.
        /// </summary>
        public QueryCompletedEventArgs Query()
        {
            DataTable data = new DataTable();
            data.Columns.Add("Guid", typeof(Guid));
            foreach (Entity entity in m_engine.Entities)
            {
                if (EntityTypes.Contains(entity.EntityType))
                {
                    data.Rows.Add(entity.Guid);
                }
            }
            return new QueryCompletedEventArgs(true, data);
        }
    }

    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(bool success, DataTable data)
        {
            Success = success;
            Data = data;
        }

        public bool Success { get; private set; }

        public DataTable Data { get; private set; }
    }
}
