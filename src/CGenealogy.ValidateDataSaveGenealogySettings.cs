/*
 * Checks a genealogy settings object before it is saved and reports the result as a return code,
 * adding any failure messages to the shared baton. Validation is handed to
 * CTools.ValidateInputData, whose messages go into a local list and are appended to the baton in
 * the finally block, after success, a failed check or an exception alike.
 */
using System;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        #region ValidateData...

        /// <summary>
        /// Yields Success only when oSetting is non-null and ValidateInputData returns true; every
        /// other path leaves Unknown.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataSaveGenealogySettings(Wrench_DataContract.Genealogy.GenealogySettings oSetting)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Unknown;
            string sUserId = string.Empty;
            string sUserEmail = string.Empty;
            string sUserName = string.Empty;
            List<CMessage> lstMessage = null;
            List<string> lstMessageParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BeginFunction);

                oTools = new CTools(ref moBaton);
                lstMessage = new List<CMessage>();

                if (oSetting != null)
                {
                    if (oTools.ValidateInputData(oSetting, ref lstMessage))
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null setting skips validation and adds GENEALOGY message 2 directly.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENEALOGY, 2));
                }
            }
            catch (Exception ex)
            {
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                // The exception text becomes the single parameter of GENEALOGY message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENEALOGY, 1, lstMessageParam));
            }
            finally
            {
                // lstMessage is still null if CTools construction threw, so it is checked before
                // merging.
                if (lstMessage != null && lstMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessage);
                }

                // Running in finally pairs this EndFunction with BeginFunction even after an
                // exception.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndFunction);

                oDiagnostics = null;
                oTools = null;
                lstMessageParam = null;
                lstMessage = null;

            }

            return eReturnCode;
        }

        #endregion

    }

}
