using System;
using System.Collections.Generic;

namespace Lorvolin.FMGenetec.Sdk.Entities
{
    /// <summary>
    /// Represents an entity.
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the entity name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of entity.
        /// </summary>
        public EntityType EntityType { get; set; }

        /// <summary>
        /// Gets or sets the number of the entity within its type.
        /// </summary>
        public int LogicalId { get; set; }

        /// <summary>
        /// Gets the ids of the entities below this one (the cameras of a unit or an area).
        /// </summary>
        public List<Guid> HierarchicalChildren { get; } = new List<Guid>();
    }
}
