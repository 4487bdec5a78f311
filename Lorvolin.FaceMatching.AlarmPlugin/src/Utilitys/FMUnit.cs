/*
 * A settable record of one unit's network endpoint, identity and custom field values, with no
 * behavior of its own.
 */
using Genetec.Sdk.Entities.CustomFields;
using System;
namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{

    public class FMUnit
    {
        /// <summary>
        /// Sets nothing, so strings and CustomFields start null, Guid empty and ids zero.
        /// </summary>
        public FMUnit()
        {

        }

        public string IPAddr { get; set; }
        public string Port { get; set; }
        public Guid Guid { get; set; }
        public string Description { get; set; }
        public int LogicalId { get; set; }
        public string Name { get; set; }
        public CustomFieldValueCollection CustomFields { get; set; }
        public int SvrID { get; set; }
    }
}
