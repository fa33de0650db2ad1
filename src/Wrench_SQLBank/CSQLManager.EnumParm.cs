using System;
using System.Data;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Parameter sets

        /// <summary>MakeParm with the column given by an enum member named as the column (DataFields.ORDER_ID is column ORDER_ID).</summary>
        public static ReturnCode MakeParm(ref DataSet oParmSet, Enum eParmName, DBManager.DataTypes eParmType, string oValue = null,
                                          DBManager.DBOperators eOpr = DBManager.DBOperators.Equal)
        {
            return MakeParm(ref oParmSet, eParmName.ToString(), eParmType, oValue, eOpr);
        }

        #endregion
    }
}
