/*
 * Holds the entity types a configuration query targets; Query returns a new result whose Data is
 * null and Success is false, whatever the list holds.
 */
using System;
using System.Collections.Generic;
using Lorvolin.FMGenetec.Sdk.Entities;
namespace Lorvolin.FMGenetec.Sdk.Queries
{
    public class EntityConfigurationQuery
    {
        public List<EntityType> EntityTypes
        {
            get
            {
                return m_lstEntTypes;
            }
            set
            {
                m_lstEntTypes = value;
            }
        }
        /// <summary>
        /// Starts as an empty list, so EntityTypes is non-null until a setter assigns null.
        /// </summary>
        List<EntityType> m_lstEntTypes = new List<EntityType>();

        public QueryCompletedEventArgs Query()
        {
            return new QueryCompletedEventArgs();
        }

    }
    public class QueryCompletedEventArgs : EventArgs
    {
        public System.Data.DataTable Data { get; set; }
        public bool Success { get; set; }
    }

}
