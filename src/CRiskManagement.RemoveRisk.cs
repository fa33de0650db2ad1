using System;
using System.Collections.Generic;
using Wrench_DataContract.RiskManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Remove Risk
        /// <summary>
        /// Removes one risk of a register with its actions, their actionees and notified users.
        /// Runs on the baton's open transaction (RemoveRiskRegister begins and ends it).
        /// </summary>
        /// <param name="oRemoveRisk">The risk; risk.RISK_ID names it.</param>
        /// <returns>Success when every statement ran, else Failure.</returns>
        public CEnumerator.ReturnCode RemoveRisk(RiskDetail oRemoveRisk)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lsParameters = null;
            List<SQL> loStatements = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oRemoveRisk == null || oRemoveRisk.risk == null || !oRemoveRisk.risk.RISK_ID.HasValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 2, null));
                    return eReturnCode;
                }
                // Children first: actionees and notified users of the risk's actions, the actions,
                // then the risk itself.
                lsParameters = new List<string> { oRemoveRisk.risk.RISK_ID.Value.ToString() };
                loStatements = new List<SQL>();
                for (int iQuery = 901; iQuery <= 904; iQuery++)
                {
                    loStatements.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.RISKMANAGEMENT, iQuery), Parameter = lsParameters });
                }
                eReturnCode = new CDBManager(ref moBaton).ExecuteSQL(loStatements);
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RSKMGT, 1, new List<string> { ex.Message }));
                eReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
            return eReturnCode;
        }
        #endregion
    }
}
