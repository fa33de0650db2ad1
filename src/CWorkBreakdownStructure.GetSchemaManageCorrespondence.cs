/*
 * Builds and checks the input DataSet for the manage-correspondence action of a work breakdown
 * structure. It also keeps three older lookups that are marked obsolete as errors, so no code can
 * call them. GetSchemaManageCorrespondence gives callers the four-table shape to fill.
 * ValidateManageCorrespondence checks INPUT_MAIN by hand, then calls
 * ValidateDataManageCorrespondence for the column and key checks, then queries the database for
 * the task and for the correspondence rows to be attached. Every method shares moBaton: it feeds
 * CDiagnostics tracing, CDBManager and CTools, and collects user messages in moBaton.Messages,
 * which is how failures other than a thrown exception reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_DataContract;
using System.Net.Mail;
using System.Web;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        #region Private Methods

        /// <summary>
        /// Because Obsolete is given true as its error flag, any call to this method is a compile
        /// error. It returns the data set from WBS SQL template 9 for the given id. It throws
        /// NucleusException when the id is below ConstInt.VITAL_VALUE_ONE, or when the query gives
        /// no data set or no tables. There is no catch block, so these exceptions and any from the
        /// database layer reach the caller after the finally logs exit.
        /// </summary>
        [Obsolete("This method is not required", true)]
        private DataSet GetTaskAccessUsers(int iWBSId)
        {
            CDiagnostics oDiag = null;
            DataSet oDataset = null;
            string sSQL = string.Empty;
            List<string> oParams = null;
            oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (iWBSId < ConstInt.VITAL_VALUE_ONE)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 2)));
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                oParams.Add(iWBSId.ToString());
                // GetSQL fills template 9 of the Wrench_WBS module with the parameters in list
                // order; here the only parameter is the id as text.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_WBS, 9, oParams);
                oDataset = oDBManager.GetData(sSQL);

                if (oDataset == null || oDataset.Tables.Count == ConstInt.VITAL_VALUE_ZERO)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 26)));
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oParams = null;
            }
            return oDataset;

        }

        /// <summary>
        /// Error-obsolete like the method above. It reports whether the notification for iGenoKey
        /// exists for every login in a comma-separated list. The result is true only when the COUNT
        /// from WBS template 194 equals the number of distinct names. Any exception is turned into
        /// PelvaNix message 1 and a false result.
        /// </summary>
        [Obsolete("This method is not required", true)]
        private bool IsNotificationExistingForUsers(int iGenoKey, string sLoginNames)
        {
            CDiagnostics oDiag = null;
            DataSet oDataset = null;
            List<string> oParams = null;
            List<string> oMsgParams = null;
            bool bExists = false;
            string sSQL = string.Empty;
            int iCount = -1;
            oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (sLoginNames.Equals(string.Empty) || iGenoKey <= ConstInt.VITAL_VALUE_ZERO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 2));
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDataset = new DataSet();
                oParams = new List<string>();
                oParams.Add(iGenoKey.ToString());
                // The names are wrapped in the *_NCS_SINGLE_QUOTES_* marker token as part of the
                // second template parameter; the group variant below passes its codes without it.
                oParams.Add("*_NCS_SINGLE_QUOTES_*" + sLoginNames + "*_NCS_SINGLE_QUOTES_*");
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_WBS, 194, oParams);
                oDataset = oDBManager.GetData(sSQL);

                // No data set, no table or no row in the first table gives false without reading
                // COUNT.
                if (oDataset == null || oDataset.Tables.Count <= ConstInt.VITAL_VALUE_ZERO || oDataset.Tables[ConstInt.MIN_TABLE_POSITION].Rows.Count <= ConstInt.VITAL_VALUE_ZERO)
                {
                    return bExists;
                }

                // If COUNT does not parse, TryParse sets iCount to 0. Split always yields at least
                // one element, so that case leads to false.
                Int32.TryParse(oDataset.Tables[ConstInt.MIN_TABLE_POSITION].Rows[ConstInt.VITAL_VALUE_ZERO]["COUNT"].ToString(), out iCount);
                // Duplicates are removed before the comparison: "ann,bob,ann" gives 2 distinct
                // names, so the row must report COUNT 2 for a true result. Names are split on the
                // comma only, so "ann, bob" keeps the leading space in " bob".
                if (sLoginNames.Split(ConstString.DELIMETER_COMMA).Distinct().ToArray().Length != iCount)
                {
                    return bExists;
                }
                bExists = true;
            }
            catch (Exception ex)
            {
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 1, oMsgParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDataset = null;
                oParams = null;
                oMsgParams = null;
            }
            return bExists;
        }

        /// <summary>
        /// Error-obsolete. It works the same way as the users variant, but uses WBS template 195
        /// and passes the group codes exactly as given.
        /// </summary>
        [Obsolete("This method is not required", true)]
        private bool IsNotificationExistingForGroups(int iGenoKey, string sGroupCodes)
        {
            CDiagnostics oDiag = null;
            DataSet oDataset = null;
            List<string> oParams = null;
            List<string> oMsgParams = null;
            bool bExists = false;
            string sSQL = string.Empty;
            int iCount = -1;
            oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (sGroupCodes.Equals(string.Empty) || iGenoKey <= ConstInt.VITAL_VALUE_ZERO)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 2));
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDataset = new DataSet();
                oParams = new List<string>();
                oParams.Add(iGenoKey.ToString());
                oParams.Add(sGroupCodes);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Wrench_WBS, 195, oParams);
                oDataset = oDBManager.GetData(sSQL);

                if (oDataset == null || oDataset.Tables.Count <= ConstInt.VITAL_VALUE_ZERO || oDataset.Tables[ConstInt.MIN_TABLE_POSITION].Rows.Count <= ConstInt.VITAL_VALUE_ZERO)
                {
                    return bExists;
                }

                Int32.TryParse(oDataset.Tables[ConstInt.MIN_TABLE_POSITION].Rows[ConstInt.VITAL_VALUE_ZERO]["COUNT"].ToString(), out iCount);
                // Same distinct-count rule as for logins: "G1,G2,G1" needs COUNT 2 to return true.
                if (sGroupCodes.Split(ConstString.DELIMETER_COMMA).Distinct().ToArray().Length != iCount)
                {
                    return bExists;
                }
                bExists = true;
            }
            catch (Exception ex)
            {
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 1, oMsgParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDataset = null;
                oParams = null;
                oMsgParams = null;
            }
            return bExists;
        }

        #endregion Private Methods

        #region Manage Correspondence Tasks related methods

        /// <summary>
        /// Returns the Schema needed for
        /// ManageCorrespondence Action 
        /// </summary>
        /// <returns>returns the Schema needed for
        /// ManageCorrespondence Action</returns>
        public DataSet GetSchemaManageCorrespondence()
        {
            CDiagnostics oDiag = null;
            DataSet oDsSchema = null;
            DataTable oDtSchema = null;

            oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTool = new CTools(ref moBaton);

                // Each table is built, added and its reference released in turn. The order
                // INPUT_MAIN, ATTACH, UPDATE, DETACH matters because the key set at the end is
                // placed on Tables[0].
                oDsSchema = new DataSet();

                //INPUT_MAIN
                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "TASK_ID", CEnumerator.DBManager.DataTypes.IntType);
                oDsSchema.Tables.Add(oDtSchema);
                oDtSchema = null;

                //ATTACH_CORRESPONDENCE
                oDtSchema = new DataTable();
                oDtSchema.TableName = "ATTACH_CORRESPONDENCE";
                oTool.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "CORR_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.StringType, true);
                oDsSchema.Tables.Add(oDtSchema);
                oDtSchema = null;

                //UPDATE_CORRESPONDENCE
                oDtSchema = new DataTable();
                oDtSchema.TableName = "UPDATE_CORRESPONDENCE";
                oTool.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "EXT_GROUP_CAPTION", CEnumerator.DBManager.DataTypes.StringType, true);
                oTool.AddInputDataColumn(ref oDtSchema, "NEW_GROUP_CAPTION", CEnumerator.DBManager.DataTypes.StringType, true);
                oDsSchema.Tables.Add(oDtSchema);
                oDtSchema = null;

                //DETACH_CORRESPONDENCE
                oDtSchema = new DataTable();
                oDtSchema.TableName = "DETACH_CORRESPONDENCE";
                oTool.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "CORR_ID", CEnumerator.DBManager.DataTypes.IntType);
                oTool.AddInputDataColumn(ref oDtSchema, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.StringType, true);
                oDsSchema.Tables.Add(oDtSchema);
                // Tables[0] is INPUT_MAIN because it was added first. Making PROCESS_ID its
                // primary key makes that column non-nullable, and the table rejects a second row
                // with the same PROCESS_ID with a ConstraintException.
                oDsSchema.Tables[0].PrimaryKey = new DataColumn[] { oDsSchema.Tables[0].Columns["PROCESS_ID"] };

            }
            finally
            {
                // There is no catch here, so an exception from CTools goes to the caller; the
                // finally still logs exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDtSchema = null;

            }
            return oDsSchema;
        }

        /// <summary>
        /// Method for Validating Dataset for 
        /// ManageCorrespondence Action
        /// </summary>
        /// <param name="oDsInput">Dataset to be validated</param>
        /// <returns>returns the Return code </returns>
        private CEnumerator.ReturnCode ValidateDataManageCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = null;
            // StarCore is the not-passed result. It stays unless all four table checks succeed.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.StarCore;
            string sTableName = string.Empty;
            string sColsName = string.Empty;
            string sKeyColsName = string.Empty;
            List<CMessage> oMessageList = null;
            List<string> oParam = null;

            // One flag per table, so all four validations run and record their messages before the
            // results are combined.
            bool bCheck1 = false;
            bool bCheck2 = false;
            bool bCheck3 = false;
            bool bCheck4 = false;
            oDiag = new CDiagnostics(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    oMessageList = new List<CMessage>();

                    //Validating the number of tables in schema
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 36));
                        return eRetVal;
                    }

                    CTools oTool = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sColsName = "PROCESS_ID,TASK_ID";
                    sKeyColsName = "PROCESS_ID,TASK_ID";
                    // CTools records per-table problems in oMessageList under the Wrench_WBS
                    // module; the finally copies them into moBaton.Messages.
                    bCheck1 = oTool.ValidateInputDataTable(CEnumerator.Modules.Wrench_WBS, ref oMessageList, ref oDsInput, sTableName, sColsName, sKeyColsName);

                    sTableName = "ATTACH_CORRESPONDENCE";
                    sColsName = "PROCESS_ID,CORR_ID,GROUP_CAPTION";
                    // Key columns are passed only when the table exists and has rows. An absent or
                    // empty attach table is validated with an empty key list.
                    if (oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > ConstInt.VITAL_VALUE_ZERO)
                    {
                        sKeyColsName = "PROCESS_ID,CORR_ID";
                    }
                    else
                    {
                        sKeyColsName = string.Empty;
                    }
                    bCheck2 = oTool.ValidateInputDataTable(CEnumerator.Modules.Wrench_WBS, ref oMessageList, ref oDsInput, sTableName, sColsName, sKeyColsName);

                    sTableName = "UPDATE_CORRESPONDENCE";
                    sColsName = "PROCESS_ID,EXT_GROUP_CAPTION,NEW_GROUP_CAPTION";
                    // For UPDATE_CORRESPONDENCE the key is PROCESS_ID alone, unlike the two
                    // correspondence-id tables.
                    if (oDsInput.Tables.Contains("UPDATE_CORRESPONDENCE") && oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count > ConstInt.VITAL_VALUE_ZERO)
                    {
                        sKeyColsName = "PROCESS_ID";
                    }
                    else
                    {
                        sKeyColsName = string.Empty;
                    }
                    bCheck3 = oTool.ValidateInputDataTable(CEnumerator.Modules.Wrench_WBS, ref oMessageList, ref oDsInput, sTableName, sColsName, sKeyColsName);

                    sTableName = "DETACH_CORRESPONDENCE";
                    sColsName = "PROCESS_ID,CORR_ID,GROUP_CAPTION";
                    if (oDsInput.Tables.Contains("DETACH_CORRESPONDENCE") && oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > ConstInt.VITAL_VALUE_ZERO)
                    {
                        sKeyColsName = "PROCESS_ID,CORR_ID";
                    }
                    else
                    {
                        sKeyColsName = string.Empty;
                    }
                    // This table is validated under the Wrench_WBS module, like the other
                    // three.
                    bCheck4 = oTool.ValidateInputDataTable(CEnumerator.Modules.Wrench_WBS, ref oMessageList, ref oDsInput, sTableName, sColsName, sKeyColsName);


                    // The flags are combined only after every call has run, so one failing table
                    // does not hide the messages of the others.
                    if (bCheck1 && bCheck2 && bCheck3 && bCheck4)
                    {
                        eRetVal = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null data set adds WBS message 2 and returns StarCore without any table
                    // check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 2));
                }

            }
            catch (Exception ex)
            {
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 1, oParam));
            }
            finally
            {
                // Because this is in the finally, messages collected before an exception or an
                // early return still reach moBaton; an empty list adds nothing.
                if (oMessageList != null && oMessageList.Count > ConstInt.VITAL_VALUE_ZERO)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessageList = null;
                sColsName = null;
                oParam = null;

            }
            return eRetVal;


        }

        /// <summary>
        /// Method for doing relevant validations for
        /// ManageCorrespondence Action
        /// </summary>
        /// <param name="oDsInput">Dataset to be Validated</param>
        /// <returns>returns the Return code</returns>
        private CEnumerator.ReturnCode ValidateManageCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = null;
            CDBManager oDBManager = null;
            // Same convention as the structural validator: StarCore until bIsValid survives every
            // check.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.StarCore;
            DataSet oCountDs = null;
            List<string> oMsgParams = null;
            List<string> oCorrIdLists = null;
            List<string> oCorrSqlParams = null;
            List<string> oCorrQueryList = null;
            List<string> oCorrCaptionList = null;
            string sCorrCaptionList = string.Empty;
            string sCaptionWhere = string.Empty;
            int iProcessId = -1;
            int iRetVal = -1;
            int iCorrId = -1;
            bool bIsValid = true;

            #region ABBREVIATIONS
            /*
             * corr - correspondence
             */
            #endregion


            oDiag = new CDiagnostics(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);


                // Preconditions: input present, at least three tables, INPUT_MAIN with a row, and
                // a TASK_ID in its first row that parses as an integer. The parsed value goes into
                // iProcessId and is the task id used by every query below. Only the first
                // INPUT_MAIN row is read.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                        (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iProcessId)))
                {
                    // This method's own catch handles this exception. The caller gets WBS message
                    // 1 carrying this message text and a StarCore result, not an exception.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 2));
                }

                // The structural checks run only after the hand checks pass. Their messages are
                // already in moBaton, so this return adds nothing more.
                if (ValidateDataManageCorrespondence(oDsInput) == CEnumerator.ReturnCode.StarCore)
                {
                    return eRetVal;
                }

                oDBManager = new CDBManager(ref moBaton);

                //ENSURE THAT WBS EXISTS
                oCountDs = new DataSet();
                // MakeParm adds a TASK_ID equal-to condition to oCountDs, which GetRowCount uses
                // as the filter on WBS_DETAILS. No matching row gives WBS message 499.
                CSQLManager.MakeParm(ref oCountDs, "TASK_ID", CEnumerator.DBManager.DataTypes.IntType, iProcessId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oCountDs) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 499));
                    return eRetVal;
                }

                //ENSURE THAT CORRESPONDENCE(S) TO BE ATTACHED EXISTS
                if (oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > ConstInt.VITAL_VALUE_ZERO)
                {
                    oCorrCaptionList = null;
                    oCorrCaptionList = new List<string>();

                    for (int iRows = 0; iRows < oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count; iRows++)
                    {
                        // A CORR_ID that does not parse becomes 0, and that 0 goes into both the
                        // id list and the OR clause.
                        Int32.TryParse(oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[iRows]["CORR_ID"].ToString(), out iCorrId);
                        if (sCorrCaptionList.Length == ConstInt.VITAL_VALUE_ZERO)
                        {
                            sCorrCaptionList = iCorrId.ToString();
                        }
                        else
                        {
                            sCorrCaptionList = sCorrCaptionList + ConstString.DELIMETER_COMMA + iCorrId.ToString();
                        }
                        oCorrCaptionList.Add("CORR_ID=" + iCorrId.ToString());
                    }

                    // For example, CORR_ID values 5 and 8 give sCorrCaptionList "5,8" and
                    // sCaptionWhere "CORR_ID=5 OR CORR_ID=8".
                    sCaptionWhere = String.Join(" OR ", oCorrCaptionList);

                    oCorrIdLists = null;
                    oCorrIdLists = new List<string>();
                    oCorrIdLists.Add(sCorrCaptionList);

                    oCorrQueryList = null;
                    oCorrQueryList = new List<string>();
                    // Two queries go to the database in one GetData call: Correspondence template
                    // 111 with the id list, then WBS template 129 with the OR clause and the task
                    // id. The code below reads Tables[0] and Tables[1] as their counts in that
                    // order.
                    oCorrQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_Correspondence, 111, oCorrIdLists));

                    oCorrSqlParams = null;
                    oCorrSqlParams = new List<string>();
                    oCorrSqlParams.Add(sCaptionWhere);
                    oCorrSqlParams.Add(iProcessId.ToString());
                    oCorrQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_WBS, 129, oCorrSqlParams));

                    oCountDs = new DataSet();
                    oCountDs = oDBManager.GetData(oCorrQueryList);


                    // Fewer than two result tables gives PelvaNix message 26 and StarCore.
                    if (oCountDs == null || oCountDs.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, 26));
                        return eRetVal;
                    }

                    // The first count must equal the number of attach rows. With three rows and
                    // only 2 counted, WBS message 521 is added.
                    Int32.TryParse(oCountDs.Tables[0].Rows[0]["COUNT"].ToString(), out iRetVal);
                    if (iRetVal != oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 521));
                        bIsValid = false;
                    }

                    // Any positive second count gives WBS message 523. Both count checks always
                    // run, so 521 and 523 can be reported together.
                    Int32.TryParse(oCountDs.Tables[1].Rows[0]["COUNT"].ToString(), out iRetVal);
                    if (iRetVal > ConstInt.VITAL_VALUE_ZERO)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 523));
                        bIsValid = false;
                    }
                }
                // bIsValid is cleared only by the two count checks; the earlier failures return
                // directly.
                if (bIsValid)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException thrown above, becomes WBS message
                // 1 with the exception text, and the result stays StarCore.
                oMsgParams = new List<string>();
                oMsgParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_WBS, 1, oMsgParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oCountDs = null;
                oMsgParams = null;
                oCorrCaptionList = null;
                oCorrIdLists = null;
                oCorrQueryList = null;
                oCorrSqlParams = null;
            }
            return eRetVal;
        }

        #endregion Manage Correspondence Tasks related methods

    }
}
