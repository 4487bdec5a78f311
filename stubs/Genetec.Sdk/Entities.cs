// Stand-in for the host's SDK (Genetec.Sdk), which cannot be had: the entities of the in-memory
// engine, plain objects whose values the caller sets. Only the members the project calls.
using System;
using System.Collections.Generic;

namespace Genetec.Sdk.Entities
{
    /// <summary>
    /// An entity of the host: a role, camera, unit ...
    /// </summary>
    public class Entity
    {
        public Guid Guid { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public string Description { get; set; }

        public EntityType EntityType { get; set; }

        public int? LogicalId { get; set; }

        /// <summary>
        /// Ids of the entities below this one in the entity tree.
        /// </summary>
        public List<Guid> HierarchicalChildren { get; } = new List<Guid>();

        public CustomFieldValueCollection CustomFields { get; } = new CustomFieldValueCollection();
    }

    public class Camera : Entity
    {
        public Camera()
        {
            EntityType = EntityType.Camera;
        }
    }

    public class Unit : Entity
    {
        public Unit()
        {
            EntityType = EntityType.Unit;
        }

        public string IPAddress { get; set; }

        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// A role; a plug-in role keeps its settings as text in SpecificConfiguration.
    /// </summary>
    public class Role : Entity
    {
        public Role()
        {
            EntityType = EntityType.Role;
        }

        public RoleType Type { get; set; }

        /// <summary>
        /// Id of the plug-in that runs the role.
        /// </summary>
        public Guid SubType { get; set; }

        public State RunningState { get; set; }

        public string SpecificConfiguration { get; set; }
    }

    public class User : Entity
    {
        public User()
        {
            EntityType = EntityType.User;
        }
    }

    /// <summary>
    /// Custom field values of an entity, by field name.
    /// </summary>
    public class CustomFieldValueCollection : Dictionary<string, object>
    {
    }
}
