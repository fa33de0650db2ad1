using System.Data;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Parameter sets

        /// <summary>MakeParm with the kind and the operator given as their numbers.</summary>
        public static ReturnCode MakeParm(ref DataSet oParmSet, string sParmName, int iParmType, string oValue = null,
                                          int iOpr = (int)DBManager.DBOperators.Equal)
        {
            return MakeParm(ref oParmSet, sParmName, (DBManager.DataTypes)iParmType, oValue, (DBManager.DBOperators)iOpr);
        }

        #endregion
    }
}
