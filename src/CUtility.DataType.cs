using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// The kinds a DataResponse field carries in ValueType (the DBManager.DataTypes kinds), named as the
        /// System types their columns get back (Type.GetType("System." + name)).
        /// </summary>
        public enum DataType
        {
            Int32 = (int)CEnumerator.DBManager.DataTypes.Integer,
            Decimal = (int)CEnumerator.DBManager.DataTypes.Decimal,
            String = (int)CEnumerator.DBManager.DataTypes.String,
            DateTime = (int)CEnumerator.DBManager.DataTypes.DateTime,
            Boolean = (int)CEnumerator.DBManager.DataTypes.Boolean,
        }
    }
}
