/*
 * Validates and applies part status changes. There is a validator for obsoleting, and a
 * validate-then-update pair each for rejecting and revoking. Each validator reads the part row by
 * PART_ID and checks the operation id, the plant, the current status and a security right. It adds
 * a user message to moBaton.Messages for most failed checks and returns Nominal only when all
 * checks pass, otherwise Critical_Error. RejectPart and RevokePart call their validator first,
 * then build a SET clause through CSQLManager, run one UpdatePartInfo statement and log the
 * operation only after it succeeds. All methods share the class fields moBaton (messages, login
 * name, client time zone) and miPlantId, and write Entry and Exit diagnostics, with Exit in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Part;
using Wrench_FileManager;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CPart
    {
        #region Validation

        //validation for Obsolete operation
        private CEnumerator.ReturnCode ValidateObsoletePart(Part oPart)
        {
            // Starts at Critical_Error so that every early return and every failed check keeps the
            // failure code; only the final bIsValid test raises it to Nominal.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Critical_Error;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataSet oPartDataSet = new DataSet();
            List<string> sParameterList = new List<string>();
            List<string> sParametersList = null;
            bool bIsValid = true;
            int iPartStatus = -1;
            int iRevNo = -1;
            int iRevisionValidation = -1;
            string sRevisionStatus = string.Empty;
            try
            {
                // Paired with the Exit call in finally, which also runs on the early returns
                // below.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region To check if Operation ID is present

                // A null part, or an operation id other than ObsoletePart, stops at once with
                // Message_137 before any database work; PartInfo itself is dereferenced without a
                // check, so a null PartInfo throws and ends in the catch with Critical_Error.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != (int)CEnumerator.Part.Operation.ObsoletePart)
                {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                                     , (int)CEnumerator.Messages.Message_137_Invalid_OperationId
                                                                     , null, 1)
                                            );
                                iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                                return iReturnCode;
                }
                #endregion

                #region Get details of the part

                // The part id, as text, is the single parameter of the PartInfo query, and
                // FilterFields narrows its select to the listed columns; only PART_ID,
                // PART_STATUS, INT_REV_NO and PLANT_ID are read afterwards.
                sParametersList = new List<string>();
                sParametersList.Add(oPart.PartInfo.PART_ID.Value.ToString());
                oPartDataSet = oCDBManager.GetData(CSQLManager.FilterFields
                                            (CSQLManager.GetSQL(CEnumerator.Modules.PartMasterOperations
                                                             , (int)CEnumerator.Part.Sql.PartInfo
                                                             , sParametersList)
                                             , "PART_ID,PART_NO,PART_STATUS,INT_REV_NO,ERP_STATUS,IS_WF_REQD,PLANT_ID"), false);
                // A missing part stops here with Critical_Error. Otherwise the fields below are
                // read from the first row of the first table.
                if (oPartDataSet == null || oPartDataSet.Tables.Count <= 0 || oPartDataSet.Tables[0].Rows.Count <= 0 || oPartDataSet.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                                       , (int)CEnumerator.Messages.Message_154_PartNoDoesNotExist
                                                                       , null, 1)
                                            );
                    bIsValid = false;
                    return iReturnCode;
                }
                // int.TryParse sets its out value to 0 when the column is empty, DBNull or
                // non-numeric, replacing the -1 start value; for example an unreadable PLANT_ID
                // becomes 0 and fails the plant check unless miPlantId is also 0.
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iRevisionValidation);
                // The part must belong to the plant in miPlantId; a mismatch adds Message_88 but
                // does not return, so the later checks still run and can add more messages to the
                // same batch.
                if (iRevisionValidation != miPlantId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                              , (int)CEnumerator.Messages.Message_88_PartNoIsCreatedInAnotherPlant
                                                              , null, 1)
                                    );
                    bIsValid = false;
                }

                #endregion

                #region Check Access Rights
                // Asks CSecurity for the RejectPart right on this part for the logged-in user; any
                // answer other than SecurityAccess.Yes fails validation, and this method adds no
                // message of its own for it.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.Part
                                                    , oPart.PartInfo.PART_ID.Value
                                                    , CEnumerator.Part.Security.RejectPart
                                                    , moBaton.msLoginName
                                                    , false) != CEnumerator.SecurityAccess.Yes)
                {
                        bIsValid = false;
                }
                #endregion

                #region Check if the Part is already obsolted
                // An already obsoleted part adds Message_144; like the other checks this only
                // clears bIsValid and lets the remaining checks run.
                if (iPartStatus == (int)CEnumerator.PartStatusDetails.Obsoleted)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                                     , (int)CEnumerator.Messages.Message_144_PartAlreadyObsoleted
                                                                     , null, 1)
                                            );
                                bIsValid = false;
                }


                #endregion

                // Obsoleting needs the part in Signed_Off status; any other status, such as
                // Waiting_for_approval or Rejected, adds Message_142.
                if (iPartStatus != (int)CEnumerator.PartStatusDetails.Signed_Off)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                             , (int)CEnumerator.Messages.Message_142_SignedOffMsg
                                                             , null, 1)
                                    );
                        bIsValid = false;
                }

                #region Return the ReturnCode
                // Reached only when none of the plant, security and status checks cleared
                // bIsValid.
                if (bIsValid)
                {
                        iReturnCode = CEnumerator.ReturnCode.Nominal;
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Only ex.Message, not the stack trace, goes into Message_1 here, while the update
                // methods pass ex.ToString().
                iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                sParameterList = new List<string>();
                sParameterList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                        , (int)CEnumerator.Messages.Message_1_ApplicationError, sParameterList, 1)
                                );
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so each Entry
                // diagnosis gets its matching Exit.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                sParameterList = null;
                sParametersList = null;
                oCDBManager = null;
                oCSecurity = null;
                oDataSet = null;
                oPartDataSet = null;
            }
            return iReturnCode;
        }
        #endregion

        #region Reject Part
        /// <summary>
        /// Moves a validated part to Rejected status and records who rejected it and when. Returns
        /// Nominal after both the update and the log succeed, and Critical_Error when the update
        /// fails. When validation fails or an exception is caught, it returns Unmapped_Error,
        /// because neither path assigns the code.
        /// </summary>
        private CEnumerator.ReturnCode RejectPart(Part oPart)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            // Unmapped_Error is what callers see for a failed validation and for any exception,
            // since neither path overwrites this start value.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Unmapped_Error;
            List<string> sParameterList = null;
            List<string> sParametersList = null;
            List<string> sSqlsList = new List<string>();
            DataSet oDataSet = new DataSet();
            int iPartId = -1;
            string sParameter = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Validate
                // Only Critical_Error stops the rejection, and the validator never returns
                // anything else on failure; its messages are already in moBaton.Messages, so
                // nothing is added here.
                if (ValidateRejectPart(oPart) == CEnumerator.ReturnCode.Critical_Error)
                {
                    return iReturnCode;
                }
                #endregion
                // Read after validation, so the validator has already fetched the row for this id.
                iPartId = oPart.PartInfo.PART_ID.Value;

                #region Reject Part

                // Each MakeParm call adds one column with its data type and value to oDataSet; the
                // status written is Rejected.
                CSQLManager.MakeParm(ref oDataSet, "PART_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.PartStatusDetails.Rejected).ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "REJECTED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Comma);
                // REJECTED_ON and LAST_EDITED_ON come from two separate GetDate calls, so the two
                // stamps need not be identical.
                CSQLManager.MakeParm(ref oDataSet, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.SqlFormat), CEnumerator.DBManager.DBOperators.Comma);
                // The approval columns are given null values in the same update as the rejection
                // fields.
                CSQLManager.MakeParm(ref oDataSet, "APPROVED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ON_CURRENT_STATUS", CEnumerator.DBManager.DataTypes.String, oPart.PartInfo.COMMENT_ON_CURRENT_STATUS, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.SqlFormat), CEnumerator.DBManager.DBOperators.Comma);

                // Builds the SET clause from the parameters collected in oDataSet, passing
                // moBaton.clientTimeZone along with them.
                sParameter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                sParametersList = new List<string>();
                sParametersList.Add(sParameter);
                // The SET clause is the first and the part id the second entry in the list handed
                // to the UpdatePartInfo template.
                sParametersList.Add(oPart.PartInfo.PART_ID.ToString());
                sSqlsList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PartMasterOperations, (int)CEnumerator.Part.Sql.UpdatePartInfo, sParametersList));
                // The list holds one statement; any result but Nominal adds Message_99 under the
                // LoadTicket module and returns Critical_Error before anything is logged.
                if (oCDBManager.ExecuteSQL(sSqlsList) != CEnumerator.ReturnCode.Nominal)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LoadTicket
                                                              , (int)CEnumerator.Messages.Message_99_RejectionFailed
                                                              , null, 1)
                                    );
                    iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                    return iReturnCode;
                }
                // Logs only after the update succeeded; an exception thrown here leaves the row
                // already updated but the method returning Unmapped_Error.
                LogOperation(CEnumerator.Part.LogOperations.RejectPart, iPartId, 0, "Part Rejected");
                //here the return code is set. 
                iReturnCode = CEnumerator.ReturnCode.Nominal;
                #endregion
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the stack trace; iReturnCode is not touched here, so it
                // remains Unmapped_Error.
                sParameterList = new List<string>();
                sParameterList.Add(ex.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                        , (int)CEnumerator.Messages.Message_1_ApplicationError, sParameterList, 1)
                                );
            }
            finally
            {
                // Runs on the early returns as well, so the Exit diagnosis is written whether the
                // part was rejected or not.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oTools = null;
                sParameterList = null;
                sParametersList = null;
                sSqlsList = null;
                oDataSet = null;
                oCDBManager = null;
            }
            return iReturnCode;
        }
        #endregion

        //validation for Reject operation
        private CEnumerator.ReturnCode ValidateRejectPart(Part oPart)
        {
            // Starts at Critical_Error; only the final bIsValid test changes it, so every early
            // return reports failure.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Critical_Error;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataSet oPartDataSet = new DataSet();
            List<string> sParameterList = new List<string>();
            List<string> sParametersList = null;
            bool bIsValid = true;
            int iPartStatus = -1;
            int iRevNo = -1;
            int iRevisionValidation = -1;

            string sRevisionStatus = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region To check if Operation ID is present

                // A null part, or an operation id other than RejectPart, adds Message_137 and
                // returns before the database is read.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != (int)CEnumerator.Part.Operation.RejectPart)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                             , (int)CEnumerator.Messages.Message_137_Invalid_OperationId
                                                             , null, 1)
                                    );
                    iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                    return iReturnCode;
                }
                #endregion

                #region Get details of the part

                // Same PartInfo lookup as the obsolete validator: the part id is the only
                // parameter and the select is narrowed to the listed columns.
                sParametersList = new List<string>();
                sParametersList.Add(oPart.PartInfo.PART_ID.Value.ToString());
                oPartDataSet = oCDBManager.GetData(CSQLManager.FilterFields
                                            (CSQLManager.GetSQL(CEnumerator.Modules.PartMasterOperations
                                                             , (int)CEnumerator.Part.Sql.PartInfo
                                                             , sParametersList)
                                             , "PART_ID,PART_NO,PART_STATUS,INT_REV_NO,ERP_STATUS,IS_WF_REQD,PLANT_ID"), false);
                // A missing part stops here with Critical_Error. Otherwise the fields below are
                // read from the first row.
                if (oPartDataSet == null || oPartDataSet.Tables.Count <= 0 || oPartDataSet.Tables[0].Rows.Count <= 0 || oPartDataSet.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                                       , (int)CEnumerator.Messages.Message_154_PartNoDoesNotExist
                                                                       , null, 1)
                                    );
                    bIsValid = false;
                    return iReturnCode;
                }
                // A failed parse sets the value to 0, so a part whose status cannot be read fails
                // the Waiting_for_approval check below.
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                int.TryParse(oPartDataSet.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iRevisionValidation);
                // A part from another plant adds Message_88 and fails, but the status and security
                // checks still run.
                if (iRevisionValidation != miPlantId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                              , (int)CEnumerator.Messages.Message_88_PartNoIsCreatedInAnotherPlant
                                                              , null, 1)
                                    );
                    bIsValid = false;
                }

                #endregion
                #region Check if it is waiting for approval
                // Rejecting requires the part to be in Waiting_for_approval status; any other
                // status adds Message_145 and fails validation.
                if (iPartStatus != (int)CEnumerator.PartStatusDetails.Waiting_for_approval)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                     , (int)CEnumerator.Messages.Message_145_AlreadyWaitingForApproval
                                                     , null, 1)
                                    );
                    bIsValid = false;
                }
                #endregion
                #region Check Access Rights
                // The user needs the SignedOff right on this part; without it validation fails
                // with no message added by this method.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.Part, oPart.PartInfo.PART_ID.Value, CEnumerator.Part.Security.SignedOff, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Yes)
                {
                    bIsValid = false;
                }
                #endregion

                #region Return the ReturnCode
                // Nominal only when no check cleared bIsValid; otherwise the Critical_Error start
                // value is returned.
                if (bIsValid)
                    iReturnCode = CEnumerator.ReturnCode.Nominal;

                #endregion
            }
            catch (Exception ex)
            {
                // An exception from the lookup or the security call is reported through Message_1
                // with ex.Message and yields Critical_Error.
                iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                sParameterList = new List<string>();
                sParameterList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                        , (int)CEnumerator.Messages.Message_1_ApplicationError, sParameterList, 1)
                                );
            }
            finally
            {
                // Runs after the early returns too, so Entry and Exit diagnoses always pair up.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                sParameterList = null;
                sParametersList = null;
                oCDBManager = null;
                oCSecurity = null;
                oDataSet = null;
                oPartDataSet = null;
            }
            return iReturnCode;
        }

        #region Revoke Part
        /// <summary>
        /// Moves a validated part to Discarded status and records who revoked it and when. The
        /// result codes follow the same pattern as RejectPart: Nominal after the update and log
        /// succeed, Critical_Error when the update fails, and Unmapped_Error after a failed
        /// validation or a caught exception.
        /// </summary>
        private CEnumerator.ReturnCode RevokePart(Part oPart)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            // Stays Unmapped_Error for a failed validation and for any exception, because neither
            // path sets it.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Unmapped_Error;
            List<string> sParameterList = null;
            List<string> sParametersList = null;
            List<string> sSqlsList = new List<string>();
            DataSet oDataSet = new DataSet();
            int iPartId = -1;
            string sParameter = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Validate
                // Only Critical_Error from ValidateRevokePart stops the revoke; any other code
                // lets the update go ahead.
                if (ValidateRevokePart(oPart) == CEnumerator.ReturnCode.Critical_Error)
                {
                    return iReturnCode;
                }
                #endregion
                // Taken after validation has passed, for the log call below.
                iPartId = oPart.PartInfo.PART_ID.Value;

                #region Revoke Part

                // Writes Discarded as the new status; unlike RejectPart this update leaves the
                // approval columns out of the SET clause.
                CSQLManager.MakeParm(ref oDataSet, "PART_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.PartStatusDetails.Discarded).ToString(), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "REVOKED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Comma);
                // REVOKED_ON and LAST_EDITED_ON each come from their own GetDate call.
                CSQLManager.MakeParm(ref oDataSet, "REVOKED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.SqlFormat), CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ON_CURRENT_STATUS", CEnumerator.DBManager.DataTypes.String, oPart.PartInfo.COMMENT_ON_CURRENT_STATUS, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Comma);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.SqlFormat), CEnumerator.DBManager.DBOperators.Comma);

                // The SET clause is built from oDataSet with moBaton.clientTimeZone, as in
                // RejectPart.
                sParameter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                sParametersList = new List<string>();
                sParametersList.Add(sParameter);
                // The part id follows the SET clause as the second parameter of the UpdatePartInfo
                // template.
                sParametersList.Add(oPart.PartInfo.PART_ID.ToString());
                sSqlsList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PartMasterOperations, (int)CEnumerator.Part.Sql.UpdatePartInfo, sParametersList));
                // A failed update adds Message_99 under the LoadTicket module and returns
                // Critical_Error without logging.
                if (oCDBManager.ExecuteSQL(sSqlsList) != CEnumerator.ReturnCode.Nominal)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LoadTicket
                                                              , (int)CEnumerator.Messages.Message_99_RejectionFailed
                                                              , null, 1)
                                    );
                    iReturnCode = CEnumerator.ReturnCode.Critical_Error;
                    return iReturnCode;
                }
                // Logged only after the update succeeded, with the fixed text "Part Revoked"; an
                // exception here leaves the row updated but returns Unmapped_Error.
                LogOperation(CEnumerator.Part.LogOperations.RevokePart, iPartId, 0, "Part Revoked");
                //here the return code is set. 
                iReturnCode = CEnumerator.ReturnCode.Nominal;
                #endregion
            }
            catch (Exception ex)
            {
                // The full exception text goes into Message_1, and the return code stays
                // Unmapped_Error.
                sParameterList = new List<string>();
                sParameterList.Add(ex.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PartMasterOperations
                                                        , (int)CEnumerator.Messages.Message_1_ApplicationError, sParameterList, 1)
                                );
            }
            finally
            {
                // Runs on every path, so the Exit diagnosis is written for failed validations and
                // failed updates too.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oTools = null;
                sParameterList = null;
                sParametersList = null;
                sSqlsList = null;
                oDataSet = null;
                oCDBManager = null;
            }
            return iReturnCode;
        }
        #endregion
    }
}
