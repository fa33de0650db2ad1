/*
 * These private CPart members move a part through its approval and obsolete statuses and look up
 * plant ids for the logged-in user and for a part. ApprovePart and ObsoletePart share one flow:
 * run a validator, collect column/value pairs in a parameter DataSet, turn them into a SET clause,
 * fill SQL template 1002 with that clause and the part id, execute it, and log the operation only
 * after the update succeeds. Shared state comes from moBaton (login name, client time zone and the
 * Messages list that receives every user-facing error) and from miPlantId, the plant that part
 * plant ids are compared against. The approve, validate and obsolete methods report failure as
 * ReturnCode.GenericError plus messages rather than throwing, while GetUserLoggedInPlant and
 * IsSourcePlant let their exceptions reach the caller.
 */
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.ActiveStatus;
using static Wrench_Shared.CEnumerator.Part;

using Wrench_DataContract.Part;
using LogOperations = Wrench_Shared.CEnumerator.Part.LogOperations;

namespace PelvaNix
{
    /// <summary>
    /// This part class deals will all operations of the part
    /// </summary>
    public partial class CPart
    {
        #region Private Methods

        /// <summary>
        /// Gets the user logged in plant Id
        /// </summary>
        /// <returns></returns>
        private int GetUserLoggedInPlant()
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            // Starts at -1 and is filled by reference from the USER_PLANTS lookup below.
            int iPlantId = -1;

            try
            {
                // Paired with the EndClass call in finally, so the diagnostic trace is closed even
                // when the lookup throws.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginClass);

                oDataSet = new DataSet();
                string sSQL = string.Empty;

                // Both parameters use Equal, so the lookup matches the USER_PLANTS row whose
                // LOGIN_NAME is the current login and whose IS_DEFAULT is 1, meaning the user's
                // default plant rather than any plant they belong to.
                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);

                // GetFieldValue writes PLANT_ID into iPlantId by reference; a NoData status means
                // the user has no default plant row.
                if (oCDBManager.GetFieldValue<int>("USER_PLANTS", 
                    "PLANT_ID", 
                    ref iPlantId, oDataSet) == DBActionStatus.NoData)
                {
                    // There is no catch block, so this exception, built from Part message 60,
                    // propagates to the caller after the finally block runs.
                    throw new Exception((string)CMsgManager.GetMessage(Modules.Part, 60));
                }
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndClass);

                oCDiagnostics = null;
                oCDBManager = null;
            }

            return iPlantId;
        }

        /// <summary>
        /// Checks whether user logged in plant is source plant
        /// </summary>
        /// <param name="iPartID"></param>
        /// <returns></returns>
        private bool IsSourcePlant(int iPartID)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            int iPlantId = -1;
            bool bIsSourcePlant = false;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginClass);

                oDataSet = new DataSet();

                // Filters PART_MASTER on the part id alone, so the plant read back is the plant
                // that owns the part.
                CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.Number, iPartID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // A part with no PART_MASTER row raises the same Part message 60 exception used
                // when the user has no default plant.
                if (oCDBManager.GetFieldValue<int>("PART_MASTER",
                    "PLANT_ID",
                    ref iPlantId, oDataSet) == DBActionStatus.NoData)
                {
                    throw new Exception((string)CMsgManager.GetMessage(Modules.Part, 60));
                }

                // For example, a part owned by plant 3 gives true when miPlantId is 3 and false
                // when it is 5.
                if (iPlantId == miPlantId)
                {
                    bIsSourcePlant = true;
                }
                else
                {
                    bIsSourcePlant = false;
                }

            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndClass);

                oCDiagnostics = null;
                oCDBManager = null;
                oDataSet = null;
            }

            return bIsSourcePlant;
        }

        /// <summary>
        /// Approves the part
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private ReturnCode ApprovePart(Wrench_DataContract.Part.Part oPart)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);

            ReturnCode rc = ReturnCode.GenericError;
            List<string> lstMsg = null;
            List<string> lstSQL = null; ;
            List<string> tables = new List<string>();
            DataSet oDataSet = new DataSet();

            int iPartId = -1;
            string sSQL = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginClass);

                // The validator adds its own messages; only GenericError stops here, and rc is
                // still GenericError at that point, so the caller gets a failure while the finally
                // block still closes the diagnostic trace.
                if (ValidateApprovePart(oPart) == ReturnCode.GenericError)
                {
                    return rc;
                }

                // Kept as an int for the LogOperation call once the update has succeeded.
                iPartId = (int)oPart.PartInfo.PART_ID;

                // Each MakeParm call appends one column/value pair to oDataSet; GetSetStatement
                // later turns the whole set into the SET clause of the update, with the status set
                // to APPROVED and the approver taken from the login name.
                CSQLManager.MakeParm(ref oDataSet, "PART_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)ActiveStatus.APPROVED).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "APPROVED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // The approval date and the last-edited date each come from their own GetDate call
                // with Date accuracy in SQL format.
                CSQLManager.MakeParm(ref oDataSet, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Sql), CEnumerator.DBManager.DBOperators.Equal);
                // The rejection columns are written in the same update with null values alongside
                // the approval columns.
                CSQLManager.MakeParm(ref oDataSet, "REJECTED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ON_CURRENT_STATUS", CEnumerator.DBManager.DataTypes.String, oPart.PartInfo.COMMENT_ON_CURRENT_STATUS, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Sql), CEnumerator.DBManager.DBOperators.Equal);

                // The client time zone is handed to GetSetStatement together with the parameters,
                // so the date values are built for that zone.
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                // Template 1002 receives the SET clause first and the part id second; ObsoletePart
                // fills the same template in the same order with a different SET clause.
                tables = new List<string>();
                tables.Add(sSQL);
                tables.Add(oPart.PartInfo.PART_ID.ToString());

                lstSQL = new List<string>();

                // Update part
                lstSQL.Add(CSQLManager.GetSQL(Modules.Part, 1002, tables));

                // The list holds a single update statement; on failure Common message 26 is added
                // and the method returns before logging anything.
                if (oCDBManager.ExecuteSQL(lstSQL) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26));
                    rc = ReturnCode.GenericError;
                    return rc;
                }

                // Logged only after a successful update, so a failed approval leaves no Approve
                // entry in the log.
                LogOperation(LogOperations.Approve, iPartId, 0, "Part approved");

                rc = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes into Part message 1; rc
                // keeps its GenericError value.
                lstMsg = new List<string> { ex.ToString() };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1, lstMsg));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndClass);

                oCDiagnostics = null;
                lstMsg = null;
                oCDBManager = null;
            }

            return rc;
        }

        /// <summary>
        /// Validates the part before approving.
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private ReturnCode ValidateApprovePart(Wrench_DataContract.Part.Part oPart)
        {
            // Stays GenericError unless every check passes, so an early return or an exception
            // always reports failure.
            ReturnCode rc = ReturnCode.GenericError;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataSet oPartDetailsInDb = new DataSet();
            List<string> lstMessage = new List<string>();
            List<string> lstParams = null;

            // Most checks below only clear this flag instead of returning, so all failing rules
            // add their messages in a single pass.
            bool bIsValid = true;
            int iPartStatus = -1;
            int iRevNoInDb = -1;
            int iPlantId = -1;
            int iPartPlantId = -1;
            int iERPStatus = -1;
            int isWfReqd = -1;

            string sPartNo = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginClass);

                // Validate Operation type
                if (oPart == null || (oPart.PartInfo.OPERATION_ID != (int)Wrench_Shared.CEnumerator.Operations.Add
                    && oPart.PartInfo.OPERATION_ID != (int)Wrench_Shared.CEnumerator.Operations.Edit
                    && oPart.PartInfo.OPERATION_ID != (int)Wrench_Shared.CEnumerator.Operations.CopyLast))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 2));

                    rc = ReturnCode.GenericError;
                    return rc;
                }

                // The part id is the single parameter for SQL template 3, whose result is cut down
                // to the seven columns read below.
                lstParams = new List<string> { ((int)oPart.PartInfo.PART_ID).ToString() };

                // Validate source part id
                oPartDetailsInDb = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Part, 3, lstParams), "PART_ID,PART_NO,PART_STATUS,INT_REV_NO,ERP_STATUS,IS_WF_REQD,PLANT_ID"));

                // A null result, no table, no row or an empty PART_ID means the part is not in the
                // database; this returns at once because every later check reads from that row.
                if (oPartDetailsInDb == null || oPartDetailsInDb.Tables.Count < 1 || oPartDetailsInDb.Tables[0].Rows.Count < 1 || oPartDetailsInDb.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1));
                    bIsValid = false;
                    return rc;
                }

                // int.TryParse sets its output to 0 when parsing fails, so an empty or non-numeric
                // column (for example a null value that prints as an empty string) turns the -1
                // default into 0.
                int.TryParse((oPartDetailsInDb.Tables[0].Rows[0]["PART_STATUS"]).ToString(), out iPartStatus);
                int.TryParse((oPartDetailsInDb.Tables[0].Rows[0]["INT_REV_NO"]).ToString(), out iRevNoInDb);
                int.TryParse((oPartDetailsInDb.Tables[0].Rows[0]["ERP_STATUS"]).ToString(), out iERPStatus);
                int.TryParse((oPartDetailsInDb.Tables[0].Rows[0]["IS_WF_REQD"]).ToString(), out isWfReqd);
                int.TryParse((oPartDetailsInDb.Tables[0].Rows[0]["PLANT_ID"]).ToString(), out iPlantId);

                // Check part already approved
                if (iPartStatus != (int)ActiveStatus.INACTIVE)
                {
                    // Only an INACTIVE part can be approved; any other stored status fails with
                    // Part message 1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1));
                    bIsValid = false;
                }

                // The plant stored with the part must match miPlantId, the same rule IsSourcePlant
                // applies, here checked against the row already read.
                if (iPlantId != miPlantId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 21));
                    bIsValid = false;
                }

                // Check security access
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.Part, (int)oPart.PartInfo.PART_ID, CEnumerator.Part.Security.Approve, moBaton.msLoginName) != SecurityAccess.Granted)
                {
                    // A denied security check clears the flag without adding a message of its own
                    // here.
                    bIsValid = false;
                }

                // Check mandatory constraint based on erp status
                if (iERPStatus == (int)ERPStatus.NotExisting)
                {
                    // A part whose ERP status is NotExisting cannot be approved.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1));
                    bIsValid = false;
                }

                // check mandatory Custom properties is entered
                CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                // Mandatory custom properties are checked for the part at its stored internal
                // revision, which is 0 if INT_REV_NO could not be parsed.
                if (oCustomProperties.CheckMandatoryCustomProperties((int)oPart.PartInfo.PART_ID, iRevNoInDb, Objects.Part, -1) != ReturnCode.Success)
                {
                    // lstParams is reused here as the message argument rather than as a SQL
                    // parameter.
                    lstParams = new List<string> { "Part Customproperty" };

                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, 33, lstParams));
                    bIsValid = false;
                }

                oDataSet = new DataSet();
                // Looks for the PART_PLANTS row linking this part to the current plant.
                CSQLManager.MakeParm(ref oDataSet, "PART_ID", CEnumerator.DBManager.DataTypes.Number, oPart.PartInfo.PART_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "PLANT_ID", CEnumerator.DBManager.DataTypes.Number, miPlantId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oCDBManager.GetFieldValue<int>("PART_PLANTS",
                    "PART_PLANT_ID",
                    ref iPartPlantId, oDataSet) == DBActionStatus.NoData)
                {
                    // With no part-plant link there is no row id to check, so the part-plant
                    // custom property check is skipped and Part message 61 is reported instead.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 61));
                    bIsValid = false;
                }
                else
                {
                    // Check Custom properties in part plant table
                    CCustomProperties oPartPlantCustProp = new CCustomProperties(ref moBaton);
                    // The PART_PLANT_ID found above identifies the part-plant record whose
                    // mandatory custom properties are checked at the same revision.
                    if (oPartPlantCustProp.CheckMandatoryCustomProperties(iPartPlantId, iRevNoInDb, Objects.PartPlant, -1) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, 71));
                        bIsValid = false;
                    }
                }

                // Success requires every check above to have left the flag set.
                if (bIsValid)
                {
                    rc = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Unlike ApprovePart, only the exception message, not the full text, is passed
                // into Part message 1.
                rc = ReturnCode.GenericError;

                List<string> lstMsg = new List<string>();
                lstMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1, lstMsg));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndClass);

                oCDiagnostics = null;
                lstMessage = null;
                oCSecurity = null;
                oCCustomProperties = null;
                oCDBManager = null;
                oCTools = null;
                lstParams = null;
                oPartDetailsInDb = null;
                oDataSet = null;
            }

            return rc;
        }

        /// <summary>
        /// Obsoletes the part
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private ReturnCode ObsoletePart(Wrench_DataContract.Part.Part oPart)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);

            ReturnCode rc = ReturnCode.GenericError;
            List<string> lstMsg = null;
            List<string> lstSQL = null;
            List<string> tables = new List<string>();
            DataSet oDataSet = new DataSet();

            int iPartId = -1;
            string sSQL = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginClass);

                // Same gate as in ApprovePart: the validator adds its own messages and a
                // GenericError result returns rc unchanged as a failure.
                if (ValidateObsoletePart(oPart) == ReturnCode.GenericError)
                {
                    return rc;
                }

                iPartId = (int)oPart.PartInfo.PART_ID;

                // The status value comes from PartStatusDetails.Obsoleted; unlike approval, no
                // approval or rejection columns are touched, only the obsolete fields, the comment
                // and the last-edited fields.
                CSQLManager.MakeParm(ref oDataSet, "PART_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.PartStatusDetails.Obsoleted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "OBSOLETED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "OBSOLETED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Sql), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "COMMENT_ON_CURRENT_STATUS", CEnumerator.DBManager.DataTypes.String, oPart.PartInfo.COMMENT_ON_CURRENT_STATUS, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Sql), CEnumerator.DBManager.DBOperators.Equal);

                // Built the same way as in ApprovePart, so the obsolete date is formatted with the
                // client time zone.
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                tables = new List<string>();
                tables.Add(sSQL);
                // Same argument order for template 1002: SET clause first, part id second.
                tables.Add(oPart.PartInfo.PART_ID.ToString());

                lstSQL = new List<string>();

                // Update part
                lstSQL.Add(CSQLManager.GetSQL(Modules.Part, 1002, tables));

                // A failed update adds Common message 26 and returns before the Obsolete operation
                // is logged.
                if (oCDBManager.ExecuteSQL(lstSQL) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 26));
                    rc = ReturnCode.GenericError;
                    return rc;
                }

                // Written only after the update has succeeded.
                LogOperation(LogOperations.Obsolete, iPartId, 0, "Part Obsoleted");

                rc = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The full exception text goes into Part message 1 and rc stays GenericError.
                lstMsg = new List<string> { ex.ToString() };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1, lstMsg));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndClass);

                oCDiagnostics = null;
                lstMsg = null;
                oCSecurity = null;
                oCDBManager = null;
                lstSQL = null;
            }

            return rc;
        }
        #endregion

    }
}
