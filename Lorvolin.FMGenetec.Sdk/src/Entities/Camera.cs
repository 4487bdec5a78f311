namespace Lorvolin.FMGenetec.Sdk.Entities
{
    /// <summary>
    /// Represents a camera.
    /// </summary>
    public class Camera : Entity
    {
        /// <summary>
        /// Creates a new <see cref="Camera"/>.
        /// </summary>
        public Camera()
        {
            EntityType = EntityType.Camera;
        }

        /// <summary>
        /// Gets or sets the offset from UTC in minutes.
        /// </summary>
        public int TimeZone { get; set; }

        /// <summary>
        /// Gets or sets the LogicalId of the FM unit the camera belongs to.
        /// </summary>
        public int ServerEquipmentId { get; set; }

        /// <summary>
        /// Gets or sets the id of the camera on its recorder.
        /// </summary>
        public int RecorderEquipmentId { get; set; }
    }
}
