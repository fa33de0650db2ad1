/*
 * Three private validators of the CProjects partial class check requests that touch a project's
 * transmittal or submittal types, returning ReturnCode 1 only when every check passes and -1
 * otherwise, with error text pushed onto moBaton.Messages. The two DataSet validators run the same
 * sequence: a shape check of the input, a call to the matching ValidateData method, an
 * update-rights check, an ORDER_MASTER existence check, an order status lookup, then per-row
 * lookups in ORDER_TRANSMITTAL_TYPES and TRANSMITTAL_TYPE_MSTR. The third validator checks an
 * order id and a login name independently of each other. Every method brackets its work with
 * Before and After diagnostics calls on the shared moBaton.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Utilities;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using Microsoft.Identity.Client;
using System.DirectoryServices;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Validates a request to add group-wise transmittal type codes to a project, using
        /// INPUT_MAIN for the order id and INPUT_TRANS_TYPE_CODE_ADD for the codes and groups.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageGroupWiseTransmittalTypeForProject(DataSet oDsInput)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as the failure value -1; every early return inside the try hands this back,
            // and only the assignment after the row loop turns it into 1.
            CEnumerator.ReturnCode retcode = (CEnumerator.ReturnCode)(-1);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDataSet = null;
            List<string> orgCode = null;
            CSecurity oSecurity;
            int iProjectID = -1;
            int iGroupCode = -1;
            List<string> paramOrderId = null;
            int _iOrderStatus = 0;
            int _iProjectEnquiry = 0;
            string _sSQL = string.Empty;
            DataSet oDS = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Before);
                // The input must be non-null, hold at least three tables including INPUT_MAIN, and
                // INPUT_MAIN needs at least one row; otherwise the throw below is caught by this
                // method's own catch, so the caller gets -1 and message 1 wrapping the exception
                // text, not an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput != null && oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 2));
                }

                //Validate Data
                if (ValidateDataManageGroupWiseTransmittalTypeForProject(oDsInput) == (CEnumerator.ReturnCode)(-1))
                {
                    // A failure from the data validator returns -1 without this method adding a
                    // message of its own.
                    return retcode;
                }

                oDBManager = new CDBManager(ref moBaton);
                // TryParse sets iProjectID to 0 when ORDER_ID is not an integer, e.g. "A12" gives
                // 0, and all later checks then run against order 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iProjectID);
                //Check Security
                oSecurity = new CSecurity(ref moBaton);
                // The login is upper-cased first, so "admin" or "Admin" skips CheckSecurity; any
                // other user needs Granted for the Update right, and a denial returns -1 with no
                // message added here.
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN")
                    && oSecurity.CheckSecurity(CEnumerator.Objects.Project, iProjectID, (CEnumerator.Project.Security)CEnumerator.Project.SecurityRight.Update, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    return retcode;
                }
                //DB Based Validations
                //Check whether the order or project exists
                oDataSet = new DataSet();
                // MakeParm adds an ORDER_ID equality filter to oDataSet, which GetRowCount uses to
                // count matching ORDER_MASTER rows; zero rows yields message 11.
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 11), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                    return retcode;
                }

                //TRANS_TYPE_CODE can not be added for order, if order status is closed

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                paramOrderId = new List<string>();
                paramOrderId.Add(iProjectID.ToString());

                oDS = new DataSet();
                _sSQL = "PROJECT_ENQUIRY,ORDER_STATUS";

                // Runs SQL statement 1 of the projects module with the order id, narrowed by
                // FilterFields to the two listed columns; if no row comes back, the status check
                // is skipped and validation continues.
                oDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BIZLOGIC_PROJECTS, 1, paramOrderId), _sSQL), false);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // Null or unparsable column values parse to 0, so only an ORDER_STATUS of
                    // exactly 1 blocks the request, and PROJECT_ENQUIRY equal to 1 then picks
                    // message 379 instead of 380.
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out _iOrderStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out _iProjectEnquiry);
                    if (_iOrderStatus == 1)
                    {
                        orgCode = new List<string>();                     
                        if (_iProjectEnquiry == 1) {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 379), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 380), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        }

                        return retcode;
                    }
                }

                //Check whether the trans_type_code exists for the order
                for (int i=0; i < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count; i++) {
                    // Each row of INPUT_TRANS_TYPE_CODE_ADD gets three checks in order and the
                    // first failing row ends validation; an empty table skips the loop and
                    // succeeds, while a missing table makes the name indexer yield null so Rows
                    // throws and the catch reports message 1.
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // The code must already be linked to this order, meaning a row in
                    // ORDER_TRANSMITTAL_TYPES matching both ORDER_ID and TRANS_TYPE_CODE;
                    // otherwise message 84 is raised with the code as its argument.
                    if (oDBManager.GetRowCount("ORDER_TRANSMITTAL_TYPES", "TRANS_TYPE_CODE", oDataSet) == 0)
                    {
                        orgCode = new List<string>();
                        orgCode.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 84, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }

                    iGroupCode = -1;
                    // A GROUP_CODE that is not an integer replaces the -1 with 0, because TryParse
                    // writes 0 on failure, so IsValidGroup receives 0; a rejected group raises
                    // message 256 from the procedure module.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString(), out iGroupCode);
                    if (!oUtility.IsValidGroup(iGroupCode))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROCEDURE, 256), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }

                    oDataSet = new DataSet();
                    int _CATEGORY = 0;
                    // The code must also exist in TRANSMITTAL_TYPE_MSTR under CATEGORY 0; the
                    // submittal validator runs the same lookup with CATEGORY 1, and a miss here
                    // raises message 107.
                    CSQLManager.MakeParm(ref oDataSet, "CATEGORY", CEnumerator.DBManager.DataTypes.Number, _CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "TRANS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_CODE", oDataSet) == 0)
                    {
                        orgCode = new List<string>();
                        orgCode.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[i]["TRANS_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 107, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }
                }
               

                // Reached only after every row has passed all three checks.
                retcode = (CEnumerator.ReturnCode)(1);
            }
            catch (System.Exception ex)
            {
                // Any exception, including the shape-check throw, becomes message 1 carrying
                // ex.Message, and retcode stays -1.
                orgCode = new List<string>();
                orgCode.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 1, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
            }
            finally
            {
                // Pairs with the Before call and runs on every exit path, early returns included.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.After);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oDataSet = null;
                orgCode = null;
                oSecurity = null;
                paramOrderId = null;
                oDS = null;

            }
            return retcode;
        }

        /// <summary>
        /// Validates adding group-wise submittal type codes with the same steps as the transmittal
        /// validator, but reads INPUT_SUBMITTAL_TYPE_CODE_ADD and its SUBMITTAL_TYPE_CODE column,
        /// uses messages 108 and 109, and filters the master table by CATEGORY 1.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageGroupWiseSubmittalTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode retcode = (CEnumerator.ReturnCode)(-1);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDataSet = null;
            List<string> orgCode = null;
            CSecurity oSecurity;
            int iProjectID = -1;
            int iGroupCode = -1;
            List<string> paramOrderId = null;
            int _iOrderStatus = 0;
            int _iProjectEnquiry = 0;
            string _sSQL = string.Empty;
            DataSet oDS = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Before);
                // Same shape rule as the transmittal validator; a failure is thrown here and
                // converted by the catch below into message 1 with a -1 result.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput != null && oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 2));
                }

                //Validate Data
                if (ValidateDataManageGroupWiseSubmittalTypeForProject(oDsInput) == (CEnumerator.ReturnCode)(-1))
                {
                    return retcode;
                }

                oDBManager = new CDBManager(ref moBaton);
                // A non-integer ORDER_ID parses to 0 and the checks below run against order 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iProjectID);
                //Check Security
                oSecurity = new CSecurity(ref moBaton);
                // Case-insensitive ADMIN bypass; other users need Granted for Update, and a denial
                // returns -1 silently.
                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN")
                    && oSecurity.CheckSecurity(CEnumerator.Objects.Project, iProjectID, (CEnumerator.Project.Security)CEnumerator.Project.SecurityRight.Update, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    return retcode;
                }
                //DB Based Validations
                //Check whether the order or project exists
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 11), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                    return retcode;
                }

                //SUBMITTAL_TYPE_CODE can not be added for order, if order status is closed

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref moBaton);
                }

                paramOrderId = new List<string>();
                paramOrderId.Add(iProjectID.ToString());

                oDS = new DataSet();
                _sSQL = "PROJECT_ENQUIRY,ORDER_STATUS";

                // No returned row skips the status check; an ORDER_STATUS of 1 rejects with
                // message 379 or 380 depending on PROJECT_ENQUIRY.
                oDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BIZLOGIC_PROJECTS, 1, paramOrderId), _sSQL), false);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out _iOrderStatus);
                    int.TryParse(oDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out _iProjectEnquiry);
                    if (_iOrderStatus == 1)
                    {
                        orgCode = new List<string>();
                        if (_iProjectEnquiry == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 379), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 380), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        }
                        return retcode;
                    }
                }

                //Check whether the submittal_type_code exists for the order
                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Count; i++)
                {
                    // Rows are checked in order and the first failure returns; an empty table
                    // succeeds.
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The submittal code is matched against the TRANS_TYPE_CODE column of
                    // ORDER_TRANSMITTAL_TYPES, so submittal and transmittal links for an order are
                    // looked up in one table.
                    CSQLManager.MakeParm(ref oDataSet, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("ORDER_TRANSMITTAL_TYPES", "TRANS_TYPE_CODE", oDataSet) == 0)
                    {
                        orgCode = new List<string>();
                        orgCode.Add(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 108, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }

                    iGroupCode = -1;
                    // An unparsable GROUP_CODE reaches IsValidGroup as 0.
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["GROUP_CODE"].ToString(), out iGroupCode);
                    if (!oUtility.IsValidGroup(iGroupCode))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROCEDURE, 256), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }

                    oDataSet = new DataSet();
                    // CATEGORY 1 restricts the TRANSMITTAL_TYPE_MSTR lookup to entries under that
                    // category; a miss raises message 109.
                    int _CATEGORY = 1;
                    CSQLManager.MakeParm(ref oDataSet, "CATEGORY", CEnumerator.DBManager.DataTypes.Number, _CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "TRANS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_CODE", oDataSet) == 0)
                    {
                        orgCode = new List<string>();
                        orgCode.Add(oDsInput.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows[i]["SUBMITTAL_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 109, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }
                }


                retcode = (CEnumerator.ReturnCode)(1);
            }
            catch (System.Exception ex)
            {
                orgCode = new List<string>();
                orgCode.Add(ex.Message);
                // Any exception becomes message 1 with its text, leaving retcode at -1.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 1, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
            }
            finally
            {
                // Runs on every exit, matching the Before call at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.After);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oDataSet = null;
                orgCode = null;
                oSecurity = null;
                paramOrderId = null;
                oDS = null;

            }
            return retcode;
        }

        /// <summary>
        /// Validates the arguments for reading group-wise transmittal types, where either an order
        /// id or a login name, or both, may be given.
        /// </summary>
        private CEnumerator.ReturnCode ValidateGetGroupWiseTransTypeForProject(int iOrderId, string sLoginName)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retcode = (CEnumerator.ReturnCode)(-1);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDataSet = null;
            List<string> orgCode = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Before);

                // Rejects with message 89 only when both are absent: order 0 with an empty login
                // fails here, while order 0 with a non-empty login passes on to the user check
                // alone. A null login throws on Length and is reported by the catch as message 1.
                if (iOrderId <= 0 && sLoginName.Length <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 89), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                    return retcode;
                }

                //Check whether Order exists
                if (iOrderId > 0)
                {
                    oDataSet = new DataSet();
                    // A local CDBManager is created only when an order id above 0 is supplied, and
                    // an order missing from ORDER_MASTER raises message 11.
                    CDBManager oDB = new CDBManager(ref moBaton);
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 11), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
                        return retcode;
                    }
                }

                //Check whether User exists
                if (sLoginName.Length > 0)
                {
                    // A login that IsValidUser rejects returns -1 with no message added here.
                    if (!oUtility.IsValidUser(sLoginName))
                    {
                        return retcode;
                    }
                }

                // Reached when each supplied argument passed its check.
                retcode = (CEnumerator.ReturnCode)(1);
            }
            catch (System.Exception ex)
            {
                orgCode = new List<string>();
                orgCode.Add(ex.Message);
                // Any exception becomes message 1 with its text, and the method returns -1.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC_PROJECTS, 1, orgCode), "", -1, -1, "", (int)CMessage.MessageType.ERROR);
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.After);
                oDiagnostics = null;
                oUtility = null;
                oDataSet = null;
                orgCode = null;
            }
            return retcode;
        }
    }
}
