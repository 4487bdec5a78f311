namespace Lorvolin.FMGenetec.Sdk.Entities
{
    /// <summary>
    /// Represents an area; its HierarchicalChildren are its cameras.
    /// </summary>
    public class Area : Entity
    {
        /// <summary>
        /// Creates a new <see cref="Area"/>.
        /// </summary>
        public Area()
        {
            EntityType = EntityType.Area;
        }

        /// <summary>
        /// Gets or sets whether the area detects unregistered faces.
        /// </summary>
        public bool UnregFlag { get; set; }

        /// <summary>
        /// Gets or sets whether the area detects registered faces.
        /// </summary>
        public bool RegFlag { get; set; }
    }
}
