/*
 * Mutable holder pairing a query parameter with an optional equipment ID. Both properties read and
 * write their fields directly.
 */
namespace Lorvolin.Bus.Asx.FW.Common
{
    public class QueryCommandParameter
    {
        private IQueryParameter _queryParameter;
        /// <summary>
        /// Nullable, so null means no equipment ID was given. It stays null until assigned.
        /// </summary>
        private int? _equipmentId;

        public IQueryParameter QueryParameter
        {
            get { return _queryParameter; }
            set { _queryParameter = value; }
        }

        public int? EquipmentId
        {
            get
            {
                return _equipmentId;
            }
            set
            {
                _equipmentId = value;
            }
        }

    }
}
