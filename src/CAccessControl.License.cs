using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CAccessControl
    {
        #region Licence constants

        /// <summary>AccessControl query: the licence in force for a server ({0}).</summary>
        private const int SQL_LICENSE_IN_FORCE = 3001;
        /// <summary>AccessControl query: the sessions holding a licence seat.</summary>
        private const int SQL_USED_LICENSES = 3002;
        /// <summary>AccessControl query: opens a session ({0} login id, {1} login name, {2} workstation id, {3} workstation name, {4} server).</summary>
        private const int SQL_OPEN_LOGIN = 3003;
        /// <summary>AccessControl query: takes a licence seat for a session ({0}).</summary>
        private const int SQL_TAKE_LICENSE = 3004;
        /// <summary>AccessControl message: every licence seat is taken ({0} seats).</summary>
        private const int MSG_NO_FREE_SEAT = 3001;

        #endregion

        #region Licence

        /// <summary>
        /// Reads the licence in force on this installation (this server's, started and not expired):
        /// one row with TOTAL_NO_OF_LICENSE (concurrent seats), LICENSED_MODULES (module and sub-module
        /// ids, comma separated), START_DATE and EXPIRY_DATE. Without one the result is Failure and the
        /// baton carries the "no licence" message. No licence ships with the library.
        /// </summary>
        /// <param name="roDsLicense">Filled with the licence row.</param>
        /// <returns>Success when a licence is in force.</returns>
        public CEnumerator.ReturnCode ReadLicenseDetails(ref DataSet roDsLicense)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oParams = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oParams = new List<string>();
                oParams.Add(new CTools(ref moBaton).GetNativeServerID().ToString());

                roDsLicense = new CDBManager(ref moBaton).GetData(new List<SQL>()
                {
                    new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, SQL_LICENSE_IN_FORCE), Parameter = oParams }
                }, false);

                if (roDsLicense == null || roDsLicense.Tables.Count == 0 || roDsLicense.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CEnumerator.BizLogic.NoLicenseAvailable, null, CEnumerator.MessageType.Error));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                oParams = new List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CEnumerator.BizLogic.UnCategorizedError, oParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oParams = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Reads the modules the licence in force covers: the licence row (see ReadLicenseDetails)
        /// whose LICENSED_MODULES lists the licensed module and sub-module ids, comma separated.
        /// </summary>
        /// <param name="roDsModuleLicense">Filled with the licence row.</param>
        /// <returns>Success when a licence is in force.</returns>
        public CEnumerator.ReturnCode ReadModuleLicenseDetails(ref DataSet roDsModuleLicense)
        {
            return ReadLicenseDetails(ref roDsModuleLicense);
        }

        /// <summary>
        /// Allots a licence seat to a sign-in: with a licence in force and a seat free (seats of sessions
        /// idle past the time-out are released first), opens the session (a LOGIN_DETAILS row under a new
        /// login id) and takes a seat for it (USED_LICENSE). Without a licence, or with every seat taken,
        /// the sign-in is refused.
        /// </summary>
        /// <param name="iServerID">Server signed in to.</param>
        /// <param name="sLoginName">Login name.</param>
        /// <param name="sWorkStationId">Workstation (address) of the client.</param>
        /// <param name="sWorkStationName">Workstation name of the client.</param>
        /// <param name="riLoginId">Set to the login id of the new session.</param>
        /// <param name="oDsAdditionalParameters">Additional sign-in data (not needed for the seat).</param>
        /// <param name="riActionFlag">Action flag of the sign-in (kept).</param>
        /// <returns>Success when the seat is allotted, else Failure.</returns>
        public CEnumerator.ReturnCode AllotLicense(int iServerID, string sLoginName, string sWorkStationId, string sWorkStationName, ref int riLoginId,
                                                   DataSet oDsAdditionalParameters, ref int riActionFlag)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsLicense = null;
            DataSet oDsUsed = null;
            List<string> oParams = null;
            int iTotalSeats = 0;
            int iUsedSeats = 0;
            int iLoginId = -1;
            int iUsedLoginId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (ReadLicenseDetails(ref oDsLicense) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                int.TryParse(oDsLicense.Tables[0].Rows[0]["TOTAL_NO_OF_LICENSE"].ToString(), out iTotalSeats);

                oDBManager = new CDBManager(ref moBaton);
                oDsUsed = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, SQL_USED_LICENSES), false);
                if (oDsUsed == null || oDsUsed.Tables.Count == 0)
                {
                    return eReturnCode;
                }
                foreach (DataRow oRow in oDsUsed.Tables[0].Rows)
                {
                    if (int.TryParse(oRow["LOGIN_ID"].ToString(), out iUsedLoginId) && CheckIdleTimeExceeds(iUsedLoginId) &&
                        ReleaseUsedLicense(iUsedLoginId, CEnumerator.AccessControl.LogOutType.IdleLogout) == CEnumerator.ReturnCode.Success)
                    {
                        continue;
                    }
                    iUsedSeats++;
                }

                if (iUsedSeats >= iTotalSeats)
                {
                    oParams = new List<string>();
                    oParams.Add(iTotalSeats.ToString());
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AccessControl, MSG_NO_FREE_SEAT, oParams, CEnumerator.MessageType.Error));
                    return eReturnCode;
                }

                iLoginId = GetNextId(CEnumerator.AccessControl.Identifiers.Token, 1);

                oParams = new List<string>();
                oParams.Add(iLoginId.ToString());
                oParams.Add(sLoginName);
                oParams.Add(sWorkStationId);
                oParams.Add(sWorkStationName);
                oParams.Add(iServerID.ToString());
                if (oDBManager.ExecuteSQL(new List<SQL>()
                    {
                        new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, SQL_OPEN_LOGIN), Parameter = oParams },
                        new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, SQL_TAKE_LICENSE), Parameter = new List<string>() { iLoginId.ToString() } }
                    }) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                riLoginId = iLoginId;
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                oParams = new List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, CEnumerator.BizLogic.UnCategorizedError, oParams, CEnumerator.MessageType.Error));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oDsLicense = null;
                oDsUsed = null;
                oParams = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
