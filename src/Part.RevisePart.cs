/*
 * Replaces a part's number and revises a part as members of the CPart partial class, each
 * following a validate-then-write pattern. ReplacePart runs ValidateReplacePart, which may refresh
 * the part's plant. It then writes the new part numbers and edit stamp with UPDATE_PART, logs the
 * change and updates document numbers from the part number. RevisePart runs ValidateRevisePart and
 * sends one batch of three statements: a status comment, the latest revision number, and a part
 * update that raises INT_REV_NO by one and sets the status to Inactive. It then revises custom
 * properties for the part and for each of its part-plant records. Problems are reported by
 * appending to the shared moBaton.Messages, and the return code is Error, Succeed, or
 * SucceedWithMessages when a later step fails after the main write has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Part;

namespace PelvaNix
{
    /// <summary>
    /// Part Class contains all member methods associated with 
    /// Part name 
    /// </summary>
    public partial class CPart 
    {
        #region ReplacePart
        /// <summary>
        /// Method for replacing part no related to part 
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ReplacePart(Part oPart)
        {
            // Starts as Error so that the early returns and the catch block report failure unless
            // the success path overwrites it.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;


            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            DataSet oTmpDs = null;

            List<string> oErrMessages = new List<string>();
            List<string> oSQLs = new List<string>(); ;
            List<string> oSqlList = null;
            string sSetSQL = string.Empty;
            bool bSucceed = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // The part is passed by ref because validation writes the stored PLANT_ID back
                // into it; the validator has already added its own messages, so none are added
                // here.
                if (ValidateReplacePart(ref oPart) == CEnumerator.ReturnCode.Error)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }
                int iPartId = (int)oPart.PartInfo.PART_ID;

                // Only non-empty part numbers become SET columns, so an empty value leaves that
                // column unchanged; for example PART_NO "A" with an empty OLD_PART_NO yields a SET
                // of PART_NO, LAST_EDITED_BY and LAST_EDITED_ON.
                oTmpDs = new DataSet();
                if (!string.IsNullOrEmpty(oPart.PartInfo.PART_NO))
                {
                    CSQLManager.MakeParm(ref oTmpDs, "PART_NO", CEnumerator.DBManager.DataTypes.Varchar, oPart.PartInfo.PART_NO.ToString(),
                                      CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (!string.IsNullOrEmpty(oPart.PartInfo.OLD_PART_NO))
                {
                    CSQLManager.MakeParm(ref oTmpDs, "OLD_PART_NO", CEnumerator.DBManager.DataTypes.Varchar, oPart.PartInfo.OLD_PART_NO.ToString(),
                                      CEnumerator.DBManager.DBOperators.EqualTo);
                }
                CSQLManager.MakeParm(ref oTmpDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Varchar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oTmpDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false),
                                      CEnumerator.DBManager.DBOperators.EqualTo);

                // The collected parameters are turned into one SET clause, with the client time
                // zone supplied alongside the date parameter.
                sSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oTmpDs);

                // UPDATE_PART takes its arguments in this order: the SET clause first, then the
                // PART_ID for the row to update.
                oSqlList = new List<string>();
                oSqlList.Add(sSetSQL);
                oSqlList.Add(oPart.PartInfo.PART_ID.ToString());

                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.UPDATE_PART, oSqlList));

                // A failed write is reported with the Operation module's REPLACE_FAILED message
                // rather than a Part module message, and nothing further (log or document update)
                // runs.
                if (oDBManager.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Succeed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operation, CBizMsg.REPLACE_FAILED), "", -1, -1);
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }

                // Logged under the Revise_Part operation with the revision number as passed in,
                // and only after the update has succeeded.
                LogOperation(CEnumerator.Part.LogOperations.Revise_Part, (int)oPart.PartInfo.PART_ID,
                   (int)oPart.PartInfo.INT_REV_NO, "Part Number Replaced.");

                // A failure here does not undo the part number update above; it only downgrades
                // the result to SucceedWithMessages.
                if (UpdateDocNoUsingPartNo(oPart) != CEnumerator.ReturnCode.Succeed)
                {
                    bSucceed = false;
                }
                if (bSucceed)
                    oReturnCode = CEnumerator.ReturnCode.Succeed;
                else
                    oReturnCode = CEnumerator.ReturnCode.SucceedWithMessages;


            }
            catch (Exception ex)
            {
                // No assignment is needed here because oReturnCode is still Error: the only later
                // assignment is the last statement of the try block.
                oErrMessages = new List<string>();
                oErrMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION, oErrMessages));
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBManager = null;
                oTools = null;
                oErrMessages = null;
                oSQLs = null;
                oDiagnostics = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Method for validating the part before its part number is replaced
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateReplacePart(ref Part oPart)
        {
            // Stays Error unless every check below passes; the method never returns
            // SucceedWithMessages.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet oTmpDs = new DataSet();
            DataSet oPDS = new DataSet();
            List<string> oErrMsgs = new List<string>();
            List<string> oSQLs = null;
            bool bSucceed = true;
            int iPartStatus = -1;
            int iPlantId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Rejects a null part or a part whose OPERATION_ID does not request ReplacePart,
                // before any database access.
                if (oPart == null ||
               oPart.PartInfo.OPERATION_ID != (int)CEnumerator.Part.Operations.ReplacePart)
                {
                    
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                         CBizMsg.WRONG_ATTRIBUTES_PASSED_TO_METHOD));
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }

                oSQLs = new List<string>();
                oSQLs.Add(((int)oPart.PartInfo.PART_ID).ToString());

                // Reads only the four columns the checks below need from the GET_PART query for
                // this PART_ID.
                oPDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Part,
                    CBizSQL.GET_PART, oSQLs), "PART_ID,PART_NO,PART_STATUS,PLANT_ID"), false);

                // A missing part stops validation at once, because the remaining checks depend on
                // the row just read.
                if (oPDS == null || oPDS.Tables.Count <= 0
                    || oPDS.Tables[0].Rows.Count <= 0
                    || oPDS.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                        CBizMsg.PART_NOT_EXIST));
                    bSucceed = false;
                    return CEnumerator.ReturnCode.Error;
                }

                // On a null or non-numeric value int.TryParse writes 0, replacing the -1 initial
                // value, so such a status or plant is treated as 0.
                int.TryParse(oPDS.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(oPDS.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iPlantId);

                // The stored plant replaces whatever plant the caller supplied, so the plant
                // comparison below uses the database value.
                oPart.PartInfo.PLANT_ID = iPlantId;

                // From here on failures only clear bSucceed and do not return, so every failing
                // check adds its message in one pass.
                if (iPartStatus == (int)CEnumerator.Part.Status.Inactive)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                        CBizMsg.INACTIVE_PART_CANNOT_MODIFY));
                    bSucceed = false;
                }

                // Any result other than Allowed fails validation; no message is added here for a
                // security denial.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, (int)oPart.PartInfo.PART_ID,
                     CEnumerator.Part.Security.ReplacePart, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    bSucceed = false;
                }

                // user plant should be same as part plant
                if (oPart.PartInfo.PLANT_ID != miPlantId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.USER_PLANT_AND_PART_PLANT_DIFFERENT));
                    bSucceed = false;
                }

                // A fresh DataSet is built for each row-count check so that parameters from an
                // earlier check are not carried into the next query.
                oTmpDs = new DataSet();
                CSQLManager.MakeParm(ref oTmpDs, "PART_ID", CEnumerator.DBManager.DataTypes.Integer, ((int)oPart.PartInfo.PART_ID).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Any row in PART_MASTER_REV for this PART_ID blocks the replacement.
                if ((oDBManager.GetRowCount("PART_MASTER_REV", "PART_ID", oTmpDs)) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                        CBizMsg.PART_ALREADY_REFERENCED_BY_REVISION));
                    bSucceed = false;
                }

                oTmpDs = new DataSet();
                CSQLManager.MakeParm(ref oTmpDs, "PARENT_PART_ID", CEnumerator.DBManager.DataTypes.Integer, ((int)oPart.PartInfo.PART_ID).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The part cannot be replaced while any BOM_HDR row names it as the parent part.
                if ((oDBManager.GetRowCount("BOM_HDR", "PARENT_PART_ID", oTmpDs)) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                        CBizMsg.PART_IS_A_PARENT_PART_CANNOT_REPLACE));
                    bSucceed = false;
                }

                oSQLs = new List<string>();
                oSQLs.Add(((int)oPart.PartInfo.PART_ID).ToString());

                // Any row returned by CHECK_COMPONENT_PART also blocks replacement and reports the
                // same parent-part message as the BOM check above.
                oTmpDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.CHECK_COMPONENT_PART, oSQLs), false);
                if (oTmpDs != null && oTmpDs.Tables.Count > 0
                    && oTmpDs.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part,
                        CBizMsg.PART_IS_A_PARENT_PART_CANNOT_REPLACE));
                    bSucceed = false;
                }

                // Reached with bSucceed still true only when no check above failed.
                if (bSucceed)
                {
                    oReturnCode = CEnumerator.ReturnCode.Succeed;
                }

            }
            catch (Exception ex)
            {
                oReturnCode = CEnumerator.ReturnCode.Error;
                oErrMsgs = new List<string>();
                oErrMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION, oErrMsgs));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oErrMsgs = null;
                oSQLs = null;
                oDBManager = null;
                oSecurity = null;
                oTmpDs = null;
            }

            return oReturnCode;
        }
        #endregion ReplacePart


        /// <summary>
        /// Method to revise Part.
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode RevisePart(Part oPart)
        {

            // Stays Error unless the batch write succeeds; failures after that point only
            // downgrade the result to SucceedWithMessages.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;

            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCProps = new CCustomProperties(ref moBaton);

            DataSet oTmpDs = null;
            DataSet oCPDS = null;
            DataRow oDR = null;
            DataSet oPartPlantDS = null;

            List<string> oErrMs = new List<string>();
            List<string> oSQLs = null;
            List<string> oSqlList = null;

            int iPartId = -1;
            string sSetSQL = string.Empty;
            string sCurrenTime = string.Empty;
            string sSQL = string.Empty;
            bool bSucceed = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validation is done by ValidateRevisePart, which receives the part by ref like
                // ValidateReplacePart.
                if (ValidateRevisePart(ref oPart) == CEnumerator.ReturnCode.Error)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }
                iPartId = (int)oPart.PartInfo.PART_ID;
                // This timestamp is used only for the comment record; LAST_EDITED_ON below calls
                // GetDate again.
                sCurrenTime = oTools.GetDate(CEnumerator.TimeAccuracy.Second, false);

                oSqlList = new List<string>();
                oSqlList.Add(iPartId.ToString());
                // A null status comment is written as an empty string instead of failing on
                // ToString.
                oSqlList.Add(oPart.PartInfo.COMMENT_ON_CURRENT_STATUS != null? oPart.PartInfo.COMMENT_ON_CURRENT_STATUS.ToString() : "");
                oSqlList.Add(moBaton.msLoginName);
                oSqlList.Add(sCurrenTime);
                // REVISE_PART_COMMENTS takes its arguments in the order part id, comment, login
                // name, time.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.REVISE_PART_COMMENTS, oSqlList);

                oSQLs = new List<string>();
                oSQLs.Add(sSQL);
                oSqlList = new List<string>();
                oSqlList.Add(iPartId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.UPDATE_PART_LATEST_REV_NO, oSqlList);
                oSQLs.Add(sSQL);

                // The stored revision is one more than the one passed in; for example INT_REV_NO 3
                // becomes 4, while REV_NO_INDEX is written as passed.
                CSQLManager.MakeParm(ref oTmpDs, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, ((int)oPart.PartInfo.INT_REV_NO + 1).ToString(),
                    CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oTmpDs, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, oPart.PartInfo.REV_NO_INDEX.ToString(),
                    CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oTmpDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Varchar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oTmpDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false),
                                      CEnumerator.DBManager.DBOperators.EqualTo);
                // The update also sets this part row's status to Inactive, which
                // ValidateReplacePart later rejects as an inactive part.
                CSQLManager.MakeParm(ref oTmpDs, "PART_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Part.Status.Inactive).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                sSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oTmpDs);

                oSqlList = new List<string>();
                oSqlList.Add(sSetSQL);
                oSqlList.Add(oPart.PartInfo.PART_ID.ToString());

                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.UPDATE_PART, oSqlList));

                // The three statements are handed to ExecuteSQL together, in the order comment,
                // latest revision, part update; any failure returns Error before the custom
                // properties are touched.
                if (oDBManager.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Succeed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION));
                    oReturnCode = CEnumerator.ReturnCode.Error;
                    return oReturnCode;
                }

                //Revise the Part custom properties
                oCPDS = oCProps.GetSchemaReviseCustomProperties();
                // Builds a single input row for the part itself, with PROCESS_ID 1 and the
                // Objects.Part type.
                oDR = null;
                oDR = oCPDS.Tables["INPUT_MAIN"].NewRow();
                oDR["PROCESS_ID"] = 1;
                oDR["OBJECT_ID"] = oPart.PartInfo.PART_ID.ToString();
                oDR["OBJECT_TYPE"] = (int)CEnumerator.Objects.Part;
                oCPDS.Tables["INPUT_MAIN"].Rows.Add(oDR);
                // A failure here keeps the committed part changes and only downgrades the result
                // to SucceedWithMessages.
                if (oCProps.ReviseCustomProperties(ref oCPDS) != CEnumerator.ReturnCode.Succeed)
                {
                    oErrMs = new List<string>(); oErrMs.Add("Failed to save Part custom properties.");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION, oErrMs));
                    bSucceed = false;
                }

                oSqlList = new List<string>();
                oSqlList.Add(oPart.PartInfo.PART_ID.ToString());
                oSqlList.Add(((int)CEnumerator.Modules.Part_Plant).ToString());
                // Fetches the part's PART_PLANT_ID values, passing the part id and the numeric
                // value of Modules.Part_Plant as the query arguments.
                oPartPlantDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Part, CBizSQL.GET_PART_PART_PLANT_IDs, oSqlList), false);

                if (oPartPlantDS != null && oPartPlantDS.Tables.Count > 0
                    && oPartPlantDS.Tables[0].Rows.Count > 0)
                {
                    // A new schema DataSet is taken so that the part's own input row is not sent
                    // again with the part-plant rows.
                    oCPDS = oCProps.GetSchemaReviseCustomProperties();
                    for (int iBomCount = 0; iBomCount < oPartPlantDS.Tables[0].Rows.Count; iBomCount++)
                    {
                        oDR = null;
                        oDR = oCPDS.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID numbers the rows from 1, so three part-plant records get 1, 2
                        // and 3; OBJECT_TYPE here uses Modules.Part_Plant.
                        oDR["PROCESS_ID"] = iBomCount + 1;
                        oDR["OBJECT_ID"] = oPartPlantDS.Tables[0].Rows[iBomCount]["PART_PLANT_ID"];
                        oDR["OBJECT_TYPE"] = (int)CEnumerator.Modules.Part_Plant;
                        oCPDS.Tables["INPUT_MAIN"].Rows.Add(oDR);
                    }

                    if (oCProps.ReviseCustomProperties(ref oCPDS) != CEnumerator.ReturnCode.Succeed)
                    {
                        oErrMs = new List<string>(); oErrMs.Add("Failed to save Part plant attributes.");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION, oErrMs));
                        bSucceed = false;
                    }
                }

                // The log records the revision number passed in, not the stored one; revising
                // revision 3 logs 3 while the row now holds 4.
                LogOperation(CEnumerator.Part.LogOperations.Revise_Part, (int)oPart.PartInfo.PART_ID,
                    (int)oPart.PartInfo.INT_REV_NO, "Part Revised.");


                if (bSucceed)
                    oReturnCode = CEnumerator.ReturnCode.Succeed;
                else
                    oReturnCode = CEnumerator.ReturnCode.SucceedWithMessages;

            }
            catch (Exception ex)
            {
                // Any exception, including one raised after the batch write succeeded, makes the
                // method return Error.
                oReturnCode = CEnumerator.ReturnCode.Error;
                oErrMs = new List<string>();
                oErrMs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, CBizMsg.EXCEPTION, oErrMs));
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Enter diagnosis is
                // paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oTools = null;
                oErrMs = null;
                oSQLs = null;
                oDiagnostics = null;
                oDBManager = null;
                oCProps = null;
            }
            return oReturnCode;
        }

    }
}
