/*
 * Validates and applies a part's release, and checks whether a released part may be revoked. All
 * three methods share moBaton for messages and the login name, and compare against the plant id in
 * miPlantId. ReleasePart calls ValidateReleasePart first and stops if it fails. It then reads the
 * part's internal revision, builds a SET clause that marks the part released, and runs one status
 * update from a SQL template. The release is logged only after that update succeeds. Each method
 * pairs diagnosis START and END calls through try/finally and turns any exception into eFAIL with
 * an error message.
 */
using Wrench_SQLBank;
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Part;
using System.Data;


namespace PelvaNix
{
    public partial class CPart
    {


        /// <summary>
        /// Decides whether a part may be revoked and returns eSUCCESS only when every check passes.
        /// It requires a revoke operation, an existing part in the caller's plant, a released
        /// status and revoke rights. Failed checks add their messages to moBaton.Messages.
        /// </summary>
        Wrench_Shared.CEnumerator.ReturnCode ValidateRevokePart(Part oPart)
        {
            // The result starts as eFAIL and becomes eSUCCESS only at the end of the try block. An
            // early return or an exception therefore reports failure.
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager dbMgr = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CCustomProperties customProps = new CCustomProperties(ref moBaton);
            DataSet odParms = new DataSet();
            DataSet odData = new DataSet();
            List<string> lstrParms = new List<string>();
            List<string> oParmNames = null;
            // Checks after the lookup clear this flag instead of returning. All of them run, so
            // the caller can get several error messages from one call.
            bool Ok = true;
            int iRevNo = -1;
            int iPartStatus = -1;
            int iPlantID = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eFUNCTION_START);
                // A null part, or any operation other than eREVOKE, is rejected before the
                // database is read.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eREVOKE))
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.ePART_STATUS_PARMS_NOT_VALID)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    return Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
                }

                oParmNames = new List<string>();
                // The part id is the only argument substituted into the status-select template.
                oParmNames.Add(oPart.PartInfo.PART_ID.Value.ToString());

                // The column list passed to FilterFields must include every column read through
                // Rows[0][...] below. A DataRow throws for a missing column, and the catch block
                // turns that into eFAIL.
                odData = dbMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartSQL.ePART_STATUS_SEL_BY_PART_ID, oParmNames), "PART_ID,PART_NO,PART_STATUS,INT_REV_NO,ERP_STATUS,IS_WF_REQD,PLANT_ID"), false); if (odData == null || odData.Tables.Count == 0 || odData.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eSTATUS_PART_NOT_FOUND)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }
                // int.TryParse sets its out value to 0 when parsing fails. An empty PART_STATUS
                // therefore becomes 0, not the initial -1.
                int.TryParse(odData.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(odData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                int.TryParse(odData.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iPlantID);
                // A part held by another plant cannot be revoked from this one. Example: PLANT_ID
                // 7 with miPlantId 3 fails here.
                if (iPlantID != miPlantId)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eDIFF_PLANT_STATUS_OPERATION)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }
                // Only a part whose status equals eRELEASED can be revoked. Any other status,
                // including 0 from a failed parse, is refused.
                if (iPartStatus != ((int)Wrench_Shared.CEnumerator.OperationStatus.eRELEASED))
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eCANT_REVOKE_PART)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                } //if not released part
                // A denied revoke right clears Ok without adding a message in this method.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ePart, oPart.PartInfo.PART_ID.Value, Wrench_Shared.CEnumerator.Part.Security.eREVOKE, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.eALLOWED)
                {
                    Ok = false;
                }


                if (Ok)
                {
                    functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eSUCCESS;
                }

            }
            catch (Exception exc)
            {
                // The message argument is exc.Message only, so the text shows the exception
                // message without the stack trace.
                functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
                lstrParms = new List<string>();
                lstrParms.Add(exc.Message);
                moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eVALIDATE_PART, lstrParms, 1)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
            }
            finally
            {
                // This runs on every exit, including the early return for invalid input, so each
                // START diagnosis gets its END.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eFUNCTION_END);
                oDiag = null;
                lstrParms = null;
                oParmNames = null;
                dbMgr = null;
                oSecurity = null;
                odData = null;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Releases a part after ValidateReleasePart accepts it. It reads the part's internal
        /// revision and updates its status, releaser, release date, comment and edit stamp with one
        /// SQL command, then logs the release. It returns eSUCCESS only when the update ran.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ReleasePart(Part oPart)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDBManager dbMgr = new CDBManager(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
            List<string> lstrParms = null;
            List<string> lstrCmds = new List<string>();
            List<string> lstrParmsSql = null;
            DataSet odData = new DataSet();
            int iPartId = -1;
            int iRevNo = -1;
            string strTriggersInfo = string.Empty;



            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eFUNCTION_START);
                // Validation adds its own messages, so this return adds none. functionReturnValue
                // is still eFAIL at this point.
                if (ValidateReleasePart(oPart) == CEnumerator.ReturnCode.eFAIL)
                {
                    return functionReturnValue;
                }

                iPartId = oPart.PartInfo.PART_ID.Value;
                odData = new DataSet();

                // This builds a one-entry filter, PART_ID equal to the part id. GetFieldValue uses
                // it to fill iRevNo by ref from PART_MASTER.INT_REV_NO.
                CSQLManager.MakeParm(ref odData, "PART_ID", CEnumerator.DBManager.DataTypes.eINTEGER, iPartId.ToString(), CEnumerator.DBManager.DBOperators.eEQUAL);
                if (dbMgr.GetFieldValue("PART_MASTER", "INT_REV_NO", ref iRevNo, odData) != Wrench_Shared.CEnumerator.ReturnCode.eSUCCESS)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eSTATUS_PART_NOT_FOUND)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    return functionReturnValue;
                }

                // A fresh DataSet keeps the PART_ID filter parameter out of the SET clause that
                // GetSetStatement builds from odData.
                odData = new DataSet();
                CSQLManager.MakeParm(ref odData, "PART_STATUS", CEnumerator.DBManager.DataTypes.eINTEGER, ((int)Wrench_Shared.CEnumerator.OperationStatus.eRELEASED).ToString(), CEnumerator.DBManager.DBOperators.eEQUAL);
                CSQLManager.MakeParm(ref odData, "RELEASED_BY", CEnumerator.DBManager.DataTypes.eSTRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEQUAL);
                // RELEASED_ON uses day-only accuracy, so the release date carries no time of day.
                CSQLManager.MakeParm(ref odData, "RELEASED_ON", CEnumerator.DBManager.DataTypes.eDATE, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.eDAY_ONLY, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.eROW_INSERT_DATE_FORMAT), CEnumerator.DBManager.DBOperators.eEQUAL);
                CSQLManager.MakeParm(ref odData, "COMMENT_ON_CURRENT_STATUS", CEnumerator.DBManager.DataTypes.eSTRING, oPart.PartInfo.COMMENT_ON_CURRENT_STATUS, CEnumerator.DBManager.DBOperators.eEQUAL);
                CSQLManager.MakeParm(ref odData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.eSTRING, moBaton.msLoginName);
                CSQLManager.MakeParm(ref odData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.eDATE, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.eDAY_ONLY, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.eROW_INSERT_DATE_FORMAT));
                // The date parameters are rendered for the client's time zone taken from the
                // baton.
                strTriggersInfo = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odData);
                lstrParmsSql = new List<string>();
                // The status-update template takes the SET clause first and the part id second.
                // This order must match the template.
                lstrParmsSql.Add(strTriggersInfo);
                lstrParmsSql.Add(oPart.PartInfo.PART_ID.ToString());
                lstrCmds.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartSQL.ePART_STATUS_UPD_BY_PART_ID, lstrParmsSql));


                // The update is a single command passed to ExecuteSQL. This method opens no
                // transaction of its own.
                if (dbMgr.ExecuteSQL(lstrCmds) != Wrench_Shared.CEnumerator.ReturnCode.eSUCCESS)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, (int)Wrench_Shared.CEnumerator.DatabaseMessages.eDATABSE_ERROR)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
                    return functionReturnValue;
                }


                // The log records the revision read from PART_MASTER before the update. It is
                // written only after the update succeeded.
                LogOperation(Wrench_Shared.CEnumerator.Part.LogOperations.ePART_RELEASED, iPartId, iRevNo, "Part Released");

                functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eSUCCESS;

            }
            catch (Exception exc)
            {
                // exc.ToString() includes the exception type and stack trace, unlike the
                // exc.Message used by the validators. The result stays eFAIL because the success
                // assignment was not reached.
                lstrParms = new List<string>();
                lstrParms.Add(exc.ToString());
                moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eVALIDATE_PART, lstrParms, 1)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
            }
            finally
            {
                // END diagnosis runs on every exit, including the early returns after failed
                // validation or a failed revision read.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eFUNCTION_END);
                oDiag = null;
                oTools = null;
                lstrParms = null;
                lstrCmds = null;
                lstrParmsSql = null;
                odData = null;
                dbMgr = null;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Decides whether a part may be released and returns eSUCCESS only when every check
        /// passes. It checks the operation, the part's plant, approval, current status, rights, ERP
        /// status, mandatory part custom properties and the part-plant record with its mandatory
        /// custom properties. The checks accumulate in Ok, so one call can report several problems.
        /// </summary>
        Wrench_Shared.CEnumerator.ReturnCode ValidateReleasePart(Part oPart)
        {
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager dbMgr = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CCustomProperties customProps = new CCustomProperties(ref moBaton);
            DataSet odData = new DataSet();
            DataSet odParms = new DataSet();
            List<string> lstrParms = new List<string>();
            List<string> oParmNames = null;
            bool Ok = true;
            int iRevNo = -1;
            int iPartStatus = -1;
            int iPartId = -1;
            int iOperationType = -1;
            int iErpStatus = -1;
            int iIsWfReqd = -1;
            int iIsApprovalRequired = -1;
            int iApprovalMode = -1;
            int iPlantId = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eFUNCTION_START);
                // Only edit, new-revision and reject operations may lead to a release. For
                // example, eREVOKE is rejected here before any database read.
                if (oPart == null || (oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eEDIT) &&
                                                     oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eNEW_REVISION) &&
                                                     oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eREJECT)))
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.ePART_STATUS_PARMS_NOT_VALID)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    return Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
                }

                oParmNames = new List<string>();
                oParmNames.Add(oPart.PartInfo.PART_ID.Value.ToString());


                // This lookup adds IS_APPROVAL_REQD and APPROVAL_MODE to the columns the revoke
                // check uses, because the checks below read them.
                odData = dbMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartSQL.ePART_STATUS_SEL_BY_PART_ID, oParmNames), "PART_ID,PART_NO,PART_STATUS,INT_REV_NO,ERP_STATUS,IS_WF_REQD,IS_APPROVAL_REQD,APPROVAL_MODE,PLANT_ID"), false);
                if (odData == null || odData.Tables.Count == 0 || odData.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    oParmNames = new List<string>();
                    oParmNames.Add("Part");
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eDOES_NOT_EXIST)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }
                // Each TryParse sets its value to 0 on an empty or non-numeric column. A blank
                // IS_APPROVAL_REQD therefore becomes 0 and skips the approval check.
                int.TryParse(odData.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(odData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                int.TryParse(odData.Tables[0].Rows[0]["ERP_STATUS"].ToString(), out iErpStatus);
                int.TryParse(odData.Tables[0].Rows[0]["IS_WF_REQD"].ToString(), out iIsWfReqd);
                int.TryParse(odData.Tables[0].Rows[0]["IS_APPROVAL_REQD"].ToString(), out iIsApprovalRequired);
                int.TryParse(odData.Tables[0].Rows[0]["APPROVAL_MODE"].ToString(), out iApprovalMode);
                int.TryParse(odData.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iPlantId);
                // The part must belong to the plant in miPlantId. Otherwise the status operation
                // is refused for this plant.
                if (iPlantId != miPlantId)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eDIFF_PLANT_STATUS_OPERATION)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }
                // When approval is required, which the code reads as IS_APPROVAL_REQD equal to 1,
                // the part must already be eAPPROVED. Example: flag 1 with status eRELEASED fails
                // here and also fails the next check.
                if (iIsApprovalRequired == 1 && iPartStatus != ((int)Wrench_Shared.CEnumerator.OperationStatus.eAPPROVED))
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eNOT_APPROVED_CANNOT_RELEASE)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }



                // A part already in eRELEASED status cannot be released again.
                if (iPartStatus == ((int)Wrench_Shared.CEnumerator.OperationStatus.eRELEASED))
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.ePART_IS_ALREADY_RELEASED)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                } //if already released
                // The release-rights check runs only for operations other than edit and new
                // revision. Of the operations allowed above, that leaves only eREJECT.
                if (oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eEDIT) && oPart.PartInfo.OPERATION_ID != ((int)Wrench_Shared.CEnumerator.PartsJsonOperations.eNEW_REVISION))
                {
                    if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ePart, oPart.PartInfo.PART_ID.Value, Wrench_Shared.CEnumerator.Part.Security.eRELEASE, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.eALLOWED)
                    {
                        Ok = false;
                    }
                }
                // An ERP_STATUS value of 2 blocks release and reports the eVALIDATE_PART message
                // without arguments.
                if (iErpStatus == 2)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eVALIDATE_PART)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }


                //inserting custom prop validation for Part-------------------------------
                CCustomProperties oCustProps = new CCustomProperties(ref moBaton);
                // The mandatory-property check uses the revision stored in the database (iRevNo),
                // not any revision carried on the incoming part.
                if (oCustProps.CheckMandatoryCustomProperties((int)oPart.PartInfo.PART_ID, iRevNo, Wrench_Shared.CEnumerator.Objects.ePart) != CEnumerator.ReturnCode.eSUCCESS)
                {
                    lstrParms = new List<string>();
                    lstrParms.Add("Part Customproperty");
                    moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOM_PROPERTIES, (int)Wrench_Shared.CEnumerator.PartMessages.eMANDATORY_VALUES_CUSTOMPROPERTIES, lstrParms, 1)
                        );
                    Ok = false;
                }



                //inserting custom prop validation for Part Plants-------------------------------
                odParms = new DataSet();
                // These two equality parameters select the PART_PLANTS row for this part in the
                // current plant.
                CSQLManager.MakeParm(ref odParms, "PART_ID", CEnumerator.DBManager.DataTypes.eINTEGER, oPart.PartInfo.PART_ID.ToString(), CEnumerator.DBManager.DBOperators.eEQUAL);
                CSQLManager.MakeParm(ref odParms, "PLANT_ID", CEnumerator.DBManager.DataTypes.eINTEGER, miPlantId.ToString(), CEnumerator.DBManager.DBOperators.eEQUAL);
                // iPartId receives PART_PLANT_ID here, not the part id. Only an eFAIL result
                // counts as a missing part-plant row; any other code goes on to the part-plant
                // custom property check.
                if (dbMgr.GetFieldValue("PART_PLANTS", "PART_PLANT_ID", ref iPartId, odParms) == CEnumerator.ReturnCode.eFAIL)
                {
                    moBaton.Messages.Add(
                       Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.ePART_PLANT_NOT_EXIST)
                      , Wrench_Shared.CEnumerator.MessageType.Error
                    );
                    Ok = false;
                }
                else
                {
                    CCustomProperties oCustProp = new CCustomProperties(ref moBaton);

                    // The part-plant custom properties are keyed by the PART_PLANT_ID just read,
                    // together with the part's stored revision.
                    if (oCustProp.CheckMandatoryCustomProperties(iPartId, iRevNo, Wrench_Shared.CEnumerator.Objects.ePARTPLANT) != CEnumerator.ReturnCode.eSUCCESS)
                    {
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOM_PROPERTIES, (int)Wrench_Shared.CEnumerator.PartMessages.eMANDATORY_CUSTPROP_PARTPLANT)
                            , Wrench_Shared.CEnumerator.MessageType.Error
                        );
                        Ok = false;
                    }
                }



                if (Ok)
                {
                    functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eSUCCESS;
                }

            }
            catch (Exception exc)
            {
                // An exception at any check, for example a missing column in the row, ends
                // validation as eFAIL with the exception message attached.
                functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.eFAIL;
                lstrParms = new List<string>();
                lstrParms.Add(exc.Message);
                moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PART, (int)Wrench_Shared.CEnumerator.PartMessages.eVALIDATE_PART, lstrParms, 1)
                        , Wrench_Shared.CEnumerator.MessageType.Error
                    );
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eFUNCTION_END);
                oDiag = null;
                oTools = null;
                lstrParms = null;
                oParmNames = null;
                dbMgr = null;
                oSecurity = null;
                odData = null;
                odParms = null;
            }
            return functionReturnValue;
        }


    }

}
