/*
 * Creates a one-time system ID and builds a delimited QR text payload from that ID and an object's
 * details. GenerateSystemID writes a new GUID to SYS_CONFIG.SYSTEM_ID only when none is stored,
 * and GenerateQRCode fails unless that column holds a value. Each public method runs its private
 * validator first. Validators and catch blocks add entries to moBaton.Messages and leave the
 * result at FatalError instead of throwing. Each method brackets its work with diagnostic entry
 * and exit calls.
 */
using System;
using System.Collections.Generic;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Reflection;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Generate System ID 
        /// </summary>
        /// <param name="sSystemID">System ID. In case of success new ID will
        /// be assigned to this variable otherwise value is left unchanged </param>
        public ReturnCode GenerateSystemID(ref string sSystemID)
        {
            // Starts as FatalError so that every early return and every caught exception reports
            // failure; only the last step in the try block sets Success.
            ReturnCode eReturnCode = ReturnCode.FatalError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet odsSet = null;
            List<string> lstrMessArgs = new List<string>();
            List<string> lstrQueries = new List<string>();
            string sqlStmt = string.Empty;

            try
            {

                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIEntryPoint);
                // Validation fails when an ID is already stored, so an existing ID is never
                // overwritten; the validator has already added the message.
                if (ValidateGenerateSystemID() == ReturnCode.FatalError)
                {
                    return eReturnCode;
                }

                // The GUID text is the standard 36-character hyphenated form.
                System.Guid guid = System.Guid.NewGuid();
                odsSet = new DataSet();
                // guid.ToString() is called again for the output below and gives the same text, so
                // the stored value and the returned value match.
                CSQLManager.MakeParm(ref odsSet, "SYSTEM_ID", DBManager.DataTypes.String, guid.ToString(), DBManager.DBOperators.Set);

                lstrQueries = new List<string>();
                lstrQueries.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsSet));
                // The SET clause built from the parameter set is passed to the SQL bank to form
                // the update statement that is executed next.
                sqlStmt = CSQLManager.GetSQL(Modules.Utilities, (int)SQLBank_Utilities.CUtility.SPNames.UPDSYSCONFIGSYSID, lstrQueries);
                oDBManager.ExecuteSQL(sqlStmt);

                //Settting output parameters
                sSystemID = guid.ToString();

                // Runs after the ID is stored and returned. If logging throws, the catch block
                // still leaves FatalError even though the new ID is already saved and assigned.
                LogOperation(Modules.Accounting, LogOperations.Save, 521, 55, -1, -1, sSystemID);

                eReturnCode = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lstrMessArgs = new List<string>();
                lstrMessArgs.Add(ex.Message);
                // The exception text becomes the argument of message 1, and the method returns
                // FatalError instead of propagating the exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, 1, lstrMessArgs), "", -1, -1);
            }
            finally
            {
                // The finally block also runs on the early validation return, so every entry
                // diagnosis gets a matching exit.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIExitPoint);
                oDiag = null;
                lstrMessArgs = null;
                oDBManager = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validate SystemID
        /// </summary>       
        private ReturnCode ValidateGenerateSystemID()
        {
            ReturnCode eReturnCode = ReturnCode.FatalError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> lstrMessArgs = null;
            string strSystemid = string.Empty;
            bool blValidData = true;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIEntryPoint);

                // A null or empty value here means no system ID has been set.
                oDBManager.GetFieldValue("SYS_CONFIG", "SYSTEM_ID", ref strSystemid);

                // Any non-empty value counts as existing, including whitespace.
                if ((strSystemid != null) && (strSystemid.Length > 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SystemConfiguration, (int)CMsgManager.CUTIL_MESSAGES.SYSTEM_ID_EXIST), "", -1, -1);
                    blValidData = false;
                }

                if (blValidData)
                {
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                lstrMessArgs = new List<string>();
                lstrMessArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, 1, lstrMessArgs), "", -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIExitPoint);
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds the QR payload. sQRCodestring is assigned only on success and is otherwise left
        /// unchanged.
        /// </summary>
        public ReturnCode GenerateQRCode(QRCode oqRCode, ref string sQRCodestring)
        {
            ReturnCode eReturnCode = ReturnCode.FatalError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> lstrMessArgs = new List<string>();
            string SystemID = string.Empty;
            string QRCodeString = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIEntryPoint);
                if (ValidateGenerateQRCode(oqRCode) != ReturnCode.Success)
                {
                    return eReturnCode;
                }

                // get the SystemID
                oDBManager.GetFieldValue("SYS_CONFIG", "SYSTEM_ID", ref SystemID);
                // Fails with EMPTY_SYSTEM_ID until a system ID has been stored, for example by
                // GenerateSystemID.
                if (SystemID == null || SystemID.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SystemConfiguration, (int)CMsgManager.CUTIL_MESSAGES.EMPTY_SYSTEM_ID));
                    return eReturnCode;
                }

                // The payload opens with _#SWQRC#_, holds NAME:value fields separated by
                // _#WQRCS#_, and closes with _#EWQRC#_. For example, system ID "abc", revision
                // null and version 3 give
                // "_#SWQRC#_SYSTEM_ID:abc_#WQRCS#_OBJECT_TYPE:…_#WQRCS#_OBJECT_ID:…_#WQRCS#_REVISION_NO:0_#WQRCS#_VERSION_NO:3_#EWQRC#_".
                QRCodeString = "_#SWQRC#_" + "SYSTEM_ID:" + SystemID + "_#WQRCS#_";
                #region: Setting Optional and Mandatory QR Fields 


                QRCodeString += "OBJECT_TYPE:" + oqRCode.OBJECT_TYPE.ToString() + "_#WQRCS#_";
                QRCodeString += "OBJECT_ID:" + oqRCode.OBJECT_ID.ToString() + "_#WQRCS#_";
                // A null or negative revision is written as "0", so -1 becomes "0" and 2 stays
                // "2".
                QRCodeString += "REVISION_NO:" + ((oqRCode.INT_REV_NO == null || oqRCode.INT_REV_NO < 0) ? "0" : oqRCode.INT_REV_NO.ToString()) + "_#WQRCS#_";
                // Versions follow the same rule. As the last field, this one ends with the closing
                // marker instead of the separator.
                QRCodeString += "VERSION_NO:" + ((oqRCode.INT_VER_NO == null || oqRCode.INT_VER_NO < 0) ? "0" : oqRCode.INT_VER_NO.ToString()) + "_#EWQRC#_";

                #endregion


                sQRCodestring = QRCodeString;

                eReturnCode = ReturnCode.Success;
                // This return sits inside try, and the finally block still records the exit
                // diagnosis.
                return eReturnCode;
            }
            catch (Exception ex)
            {
                lstrMessArgs = new List<string>();
                lstrMessArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, 1, lstrMessArgs));
                return eReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIExitPoint);
            }
        }
        private ReturnCode ValidateGenerateQRCode(QRCode oqRCode)
        {
            ReturnCode eReturnCode = ReturnCode.FatalError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> lstrMessArgs = null;
            string strSystemid = string.Empty;
            bool blValidData = true;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIEntryPoint);

                #region: Setting Optional and Mandatory QR Fields 
                // Returns at once because the .Value reads below would throw on a null type or ID.
                if (oqRCode == null || oqRCode.OBJECT_TYPE == null || oqRCode.OBJECT_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)CMsgManager.CUTIL_MESSAGES.USAGE_ERROR));
                    return eReturnCode;
                }

                // Does not return, so the object ID check still runs and both INVALID_OBJ_TYPE and
                // INVALID_OBJECT_ID can be reported in one call.
                if (!Enum.IsDefined(typeof(Objects), oqRCode.OBJECT_TYPE))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)CMsgManager.CUTIL_MESSAGES.INVALID_OBJ_TYPE));
                    blValidData = false;
                }

                if (!isValidObject(oqRCode.OBJECT_ID.Value, oqRCode.OBJECT_TYPE.Value, -1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)CMsgManager.CUTIL_MESSAGES.INVALID_OBJECT_ID));
                    blValidData = false;
                }

                #endregion
                // Success only if no check cleared blValidData and nothing threw.
                if (blValidData)
                {
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                lstrMessArgs = new List<string>();
                lstrMessArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, 1, lstrMessArgs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.APIExitPoint);
            }
            return eReturnCode;
        }
    }
}
