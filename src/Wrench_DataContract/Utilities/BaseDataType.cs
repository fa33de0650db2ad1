using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// One field of a row in a DataResponse.
    /// </summary>
    [DataContract]
    public class BaseDataType
    {
        /// <summary>Column name.</summary>
        [DataMember] public string FieldName { get; set; }
        /// <summary>Value of the field.</summary>
        [DataMember] public dynamic Value { get; set; }
        /// <summary>Kind of the value (a DataTypes value, -1 unknown).</summary>
        [DataMember] public int ValueType { get; set; }

        /// <summary>
        /// ValueType values, as the DBManager.DataTypes kinds that CDBManager and CTools write there.
        /// </summary>
        public enum DataType
        {
            STRING = (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
        }
    }
}
