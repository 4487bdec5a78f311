using System.Windows.Threading;
using System.Windows;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using Genetec.Sdk.Media;
using Genetec.Sdk.Queries;

namespace Lorvolin.FMGenetec.Sdk.Entities
{
    /// <summary>
    /// Defines the type of entity.
    /// </summary>
    public enum EntityType
    {       
        /// <summary>
        /// Represents a role.
        /// </summary>
        Role,
        /// <summary>
        /// Represents a camera.
        /// </summary>
        Camera,
        /// <summary>
        /// Represents a unit.
        /// </summary>
        Unit,
        /// <summary>
        /// Represents a system configuration.
        /// </summary>
        SystemConfiguration,
        /// <summary>
        /// CUSTOMIZED FOR FMGENETEC
        /// Represent FM Unit
        /// </summary>
        FMUnit = 53,
        /// <summary>
        /// Represents an area: a group of cameras.
        /// </summary>
        Area,
    }

    /// <summary>
    /// Represents the role type.
    /// </summary>
    public enum RoleType
    {
        /// <summary>
        /// Represents the plugin role.
        /// </summary>
        Plugin,
    }

    /// <summary>
    /// Represents the state of entity.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// State has Running as its only member, so it is also the default value of a State field
        /// or variable.
        /// </summary>
        Running,
    }
}
