namespace Lorvolin.FMGenetec.Sdk.Entities
{
    /// <summary>
    /// Represents an FM unit: a face-matching server.
    /// </summary>
    public class FMUnit : Entity
    {
        /// <summary>
        /// Creates a new <see cref="FMUnit"/>.
        /// </summary>
        public FMUnit()
        {
            EntityType = EntityType.FMUnit;
        }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        public string IPAddr { get; set; }

        /// <summary>
        /// Gets or sets the server port.
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// Gets or sets 1 when the server encrypts personal data, else 0.
        /// </summary>
        public int EncryptionSupport { get; set; }

        /// <summary>
        /// Gets or sets the key of that encryption.
        /// </summary>
        public string EncryptionKey { get; set; }

        /// <summary>
        /// Gets or sets the operation mode (see <see cref="UnitOperation"/>).
        /// </summary>
        public int OperationMode { get; set; }

        /// <summary>
        /// Gets or sets the server version text.
        /// </summary>
        public string ServerVersion { get; set; }

        /// <summary>
        /// Gets or sets the interface version.
        /// </summary>
        public int InterfaceVersion { get; set; }
    }

    /// <summary>
    /// Operation modes of an FM unit.
    /// </summary>
    public static class UnitOperation
    {
        /// <summary>
        /// The unit matches faces that are not registered.
        /// </summary>
        public const int RegMode = 1;
    }
}
