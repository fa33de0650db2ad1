/*
 * Updates one time-log row, keyed by the TL_ID in the first row of the INPUT_MAIN table, and may
 * also update the other logs in its group, its custom properties and the linked task's actual
 * duration. The input is checked first. For a grouped log with task fields supplied, each sibling
 * log returned by a criteria query is revalidated with the new values before anything is written.
 * A transaction is then opened, and a parameter table of column assignments is built from the
 * input row, turned into SET clauses and run as one or two UPDATE statements. Custom properties
 * and task progress are saved inside the same transaction, and the finally block commits only when
 * the result is Successful; otherwise it rolls back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    #region UpdateTimesheet
    public partial class CTimeSheet
    {
        /// <summary>
        /// Returns Successful when every write and the commit succeed, PartialSuccess when the
        /// task-progress update fails, and Failed otherwise, with any explanation appended to
        /// moBaton.Messages. Only row 0 of INPUT_MAIN is read. Its columns follow one convention
        /// throughout: DBNull means leave the database column alone, an empty string means reset
        /// it, and any other text means assign it.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateTimesheet(DataSet oDsInput)
        {
            // Diagnostics tracer paired with the entering call at the top of the try block and the
            // leaving call in finally, so early returns are traced on both ends.
            CDiagnostics odiag = new CDiagnostics(ref moBaton);
            // Starts as Failed, so any exit before the UPDATE batch succeeds takes the rollback
            // branch in finally.
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = ReturnCode.Failed;
            // Stays NoTransaction until the transaction is opened; finally commits or rolls back
            // only when this equals Successful, so returns made before the transaction starts
            // issue neither.
            Wrench_Shared.CEnumerator.ReturnCode eTransRetVal = ReturnCode.NoTransaction;

            CCustomProperties oBlCustomProperty = null;
            CWorkBreakdownStructure oBlTask = null;

            DataSet odsCustProp = null;
            DataSet odsSaveInput = null;
            DataRow odr = null;
            DataRow[] odrs = null;

            CTools oBlTools = null;
            CDBManager oBlDBMgr = null;

            DataSet odsParms = null;
            DataSet odsTimesheetEntry = null;
            DataSet odsTimeEntry = null;
            DataSet odsRemtimeEntry = null;
            DataSet odsTask = null;
            DataSet odsSaveTaskInput = null;

            DataRow[] odrsParms = null;
            List<string> olstParms = null;
            List<string> olstSqls = null;
            List<string> olstStringParms = null;

            string strParmStmt = string.Empty;
            string strSaveActSubActivityID = string.Empty;
            string strTime = string.Empty;
            string strUser = string.Empty;
            string strCurDate = string.Empty;
            string strTimesheetEntryCriteria = string.Empty;
            bool blAuthSave = false;
            bool blIsEditableTimesheet = false;
            bool blIsBulkEdit = false;
            int iCurStatus = -1;
            int iBasicSaveTLID = -1;
            // Receives the GROUP_ID stored on the log being saved, and is reset to 0 when that
            // differs from the GROUP_ID in the input; only a positive value enables the sibling
            // check.
            int iTimesheetEntry = 0;
            // Receives the TL_ID of each log returned by the group query while siblings are
            // validated.
            int iCurFolio = 0;
            // Scratch integer, reused for the parsed IDOC_ID and later for the OBJECT_ID of the
            // custom-property rows.
            int iOverride = 0;
            int iTaskID = 0;
            // Holds the ORDER_ID parsed from the input, used to look up the hourly rate.
            int iLastDesPartnerID = 0;
            int iRefDocIntRevNo = 0;
            // Hourly rate from ORDER_RESOURCES; stays 0 when the input carries no order.
            decimal dCurCostPerHr = 0;

            try
            {
                odiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnterPortion);
                // Manager for the read-only lookups made before the transaction is opened.
                oBlDBMgr = new CDBManager(ref moBaton);

                // Rejects the call unless INPUT_MAIN exists with at least one row whose TL_ID
                // parses as an integer; the parsed value becomes iBasicSaveTLID, the key of every
                // later read and of the first UPDATE.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iBasicSaveTLID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            CEnumerator.Modules.TIMESHEET,
                                                            (int)CEnumerator.TimeSheet.Messages.INVALID_INPUT,
                                                            null,
                                                            CEnumerator.MessageType.Error)
                                        );
                    // Returns before any transaction exists, so finally has nothing to roll back.
                    return ReturnCode.Failed;
                }

                // Field-level validation of the same input; on failure this method adds no message
                // of its own before returning.
                if (ValidateUpdateTimesheet(oDsInput) == ReturnCode.Failed)
                {
                    return ReturnCode.Failed;
                }

                //Getting the group_id based on the timesheet log id
                if (iBasicSaveTLID > 0)
                {
                    // Reads the stored GROUP_ID of the log being saved; a TL_ID of 0 or less skips
                    // the lookup and leaves iTimesheetEntry at 0.
                    odsParms = new DataSet();
                    CSQLManager.MakeParm(ref odsParms, "TL_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            iBasicSaveTLID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The filter holds a single TL_ID equality, so the lookup addresses exactly
                    // the log being saved.
                    oBlDBMgr.GetFieldValue<int>("TSHT_TIME_LOGS", "GROUP_ID", ref iTimesheetEntry, odsParms);
                }

                int isGroupId = 0;
                // A missing or non-numeric GROUP_ID in the input parses to 0. This input value,
                // not the stored one, later decides whether the group-wide UPDATE is built.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"].ToString(), out isGroupId);

                //If the group id between the below timesheet entry and the one entered in the page are different
                //taking the group_id to be zero, to show all tasks across the timesheet entries
                if (isGroupId != iTimesheetEntry)
                    iTimesheetEntry = 0;

                // Siblings are checked only when the input group equals the stored group and is
                // positive. For example, input 7 with stored 7 enters this block, while input 7
                // with stored 5 resets iTimesheetEntry to 0 and skips it.
                if (iTimesheetEntry > 0)
                {
                    // Any non-DBNull task-node column marks a bulk edit; an empty string counts,
                    // because it is not DBNull.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] != System.DBNull.Value ||
                                     oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != System.DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"] != System.DBNull.Value
                                     || oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"] != System.DBNull.Value
                       )
                    {
                        blIsBulkEdit = true; //this variable will check if any of the task node values need to be edited in the bulk.
                    }

                    // Criteria text for the GET_TIMESHEET query. It always joins TTL to T1 on
                    // TL_ID and then gains one AND clause for each of these fields that is not
                    // DBNull.
                    strTimesheetEntryCriteria = string.Empty;
                    strTimesheetEntryCriteria = " TTL.TL_ID = T1.TL_ID ";

                    //Bulk update values
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"] != System.DBNull.Value)
                    {
                        // Each field appends an ISNULL comparison, so a stored NULL compares as 0,
                        // or as '' for text. An empty input matches NULL or 0, and "42" appends "
                        // AND ISNULL(T1.BOOKING_CODE_ID,0) = 42". Numeric fields pass through
                        // Convert.ToInt32, so non-numeric text throws and ends in the catch block
                        // with Failed.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.BOOKING_CODE_ID,0) =  0";
                        }
                        else
                        {
                            // Round-tripping through Convert.ToInt32 puts only the integer's own
                            // text into the SQL; for example " 42 " is written as 42.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.BOOKING_CODE_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.ACTIVITY_ID,0) =  0";
                        }
                        else
                        {
                            // Same pattern as above for ACTIVITY_ID: parsed to an integer and
                            // compared against the stored value, with NULL read as 0.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.ACTIVITY_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.ORDER_ID,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.ORDER_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString().Length == 0)
                        {
                            // Text fields compare with ISNULL(...,''), so an empty input matches
                            // both NULL and empty stored values.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.DISCIPLINE_CODE,'') =  ''";
                        }
                        else
                        {
                            // Single quotes are doubled to keep the value inside the SQL string
                            // literal; for example it's becomes 'it''s'.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.DISCIPLINE_CODE,'') = '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString().Replace("'", "''") + "'";
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SUB_ACTIVITY_ID,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SUB_ACTIVITY_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.REMARKS,'') =  ''";
                        }
                        else
                        {
                            // Same quote doubling for REMARKS; the whole remark text must be equal
                            // for a row to match.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.REMARKS,'') = '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString().Replace("'", "''") + "'";
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.TASK_ID,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.TASK_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.IDOC_ID,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.IDOC_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.COMPLETION_PERCENT,0) =  0";
                        }
                        else
                        {
                            // COMPLETION_PERCENT is parsed as an integer here, so "50.5" throws
                            // FormatException and the method ends through the catch block.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.COMPLETION_PERCENT,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.BILLABLE,0) =  0";
                        }
                        else
                        {
                            // BILLABLE must be integer text here, such as "0" or "1"; "true"
                            // throws FormatException.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.BILLABLE,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.TASK_GENO_KEY,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.TASK_GENO_KEY,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SYSTEM_ID,0) =  0";
                        }
                        else
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SYSTEM_ID,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.DOC_INT_REV_NO,0) =  0";
                        }
                        else
                        {
                            // DOC_INT_REV_NO is matched only when supplied; the value looked up
                            // from DOC_INFO further down plays no part in this criteria.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.DOC_INT_REV_NO,0) = " + Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString()).ToString();
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"] != System.DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"].ToString().Length == 0)
                        {
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SUB_ACTIVITY,'') =  ''";
                        }
                        else
                        {
                            // SUB_ACTIVITY is compared here at full length, while the value
                            // written later is cut to 254 characters.
                            strTimesheetEntryCriteria += " AND ISNULL(T1.SUB_ACTIVITY,'') = '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"].ToString().Replace("'", "''") + "'";
                        }
                    }

                    // GET_TIMESHEET receives the group id and then the criteria text, in that
                    // order, as its two template values.
                    olstSqls = new List<string>();
                    olstSqls.Add(iTimesheetEntry.ToString());
                    olstSqls.Add(strTimesheetEntryCriteria.ToString());

                    // Builds the query text from the template and runs it to list the logs that
                    // match the group and the criteria.
                    strCurDate = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.TimeSheet.SQLIds.GET_TIMESHEET, olstSqls);
                    odsTimesheetEntry = oBlDBMgr.GetData(strCurDate, false);
                    iCurFolio = 0;
                    if (odsTimesheetEntry != null && odsTimesheetEntry.Tables.Count > 0 && odsTimesheetEntry.Tables[0].Rows.Count > 0)
                    {
                        // Only a bulk edit revalidates siblings; without task fields the query
                        // result is not used any further.
                        if (blIsBulkEdit)
                        {
                            odsRemtimeEntry = new DataSet();
                            // One copy of the input serves every sibling. Each pass overwrites the
                            // same columns (TL_ID and the cleared entry fields), so the validator
                            // always sees the current sibling's key with the shared task values.
                            odsRemtimeEntry = oDsInput.Copy(); //creating a dataset to allow the additional timesheet updates as and when a loop is accounted
                            for (int iEntry = 0; iEntry < odsTimesheetEntry.Tables[0].Rows.Count; iEntry++)
                            {
                                int.TryParse(odsTimesheetEntry.Tables[0].Rows[iEntry]["TL_ID"].ToString(), out iCurFolio);
                                // The log being saved was already validated at the top, so only
                                // the other logs in the result are checked here.
                                if (iCurFolio != iBasicSaveTLID)
                                {
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["TL_ID"] = iCurFolio;
                                    // Start, end, duration, overtime and date belong to a single
                                    // entry and are not applied to siblings, so they are cleared
                                    // before validating; the group UPDATE drops the same fields.
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] = DBNull.Value;
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = DBNull.Value;
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["DURATION"] = DBNull.Value;
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"] = DBNull.Value;
                                    odsRemtimeEntry.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] = DBNull.Value;

                                    // The first sibling that fails validation stops the whole
                                    // save, before the transaction is opened.
                                    eRetVal = ValidateUpdateTimesheet(odsRemtimeEntry);
                                    if (eRetVal == ReturnCode.Failed)
                                    {
                                        // The most recent message, if there is one, is removed and
                                        // ACTIVITY_MISMATCH is added in its place, so the caller
                                        // sees a single message for the failed sibling.
                                        if (moBaton.Messages.Count > 0)
                                        {
                                            moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                                        }

                                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.TIMESHEET,
                                                                (int)CEnumerator.TimeSheet.Messages.ACTIVITY_MISMATCH,
                                                             null,
                                                             CEnumerator.MessageType.Error)
                                                            );
                                        // Returns Failed; no transaction exists yet, so finally
                                        // neither commits nor rolls back.
                                        return eRetVal;
                                    }
                                }//if (iCurFolio != iBasicSaveTLID)
                            }//for(int iEntry = 0; iEntry < odsTimesheetEntry.Tables[0].Rows.Count; iEntry++)
                        } //if(blIsBulkEdit) 
                    }//if (odsTimesheetEntry != null && odsTimesheetEntry.Tables.Count > 0 && odsTimesheetEntry.Tables[0].Rows.Count > 0)
                }//if (iTimesheetEntry > 0)


                // Timestamp for LAST_EDITED_ON, taken once so both UPDATE statements write the
                // same value.
                oBlTools = new CTools(ref moBaton);
                strTime = oBlTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true, CEnumerator.Utilities.CustomDateFormat.Others);
                // A fresh manager opens the transaction; later database calls and the COMMIT or
                // ROLLBACK in finally go through whatever instance oBlDBMgr holds at that time.
                oBlDBMgr = new CDBManager(ref moBaton);
                // Only a Successful result here lets finally commit or roll back later.
                eTransRetVal = oBlDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.INITIALIZED);
                if (eTransRetVal == ReturnCode.Failed)
                {
                    // eTransRetVal is Failed at this point, so finally issues neither a commit nor
                    // a rollback.
                    return ReturnCode.Failed;
                }

                int iIsBooking = 0;
                // A DBNull or non-numeric IS_BOOKING parses to 0 and is treated as not booking
                // below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"].ToString(), out iIsBooking);
                odsParms = new DataSet();

                CSQLManager.MakeParm(ref odsParms, "TL_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                        iBasicSaveTLID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Reads the stored status before this update can change it. If the read fails, a
                // NO_DATA_EXISTS message is added but processing continues with iCurStatus as the
                // call left it, which starts at -1.
                if (oBlDBMgr.GetFieldValue<int>("TSHT_TIME_LOGS", "STATUS", ref iCurStatus, odsParms) == ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL,
                                                                (int)CEnumerator.General.Messages.NO_DATA_EXISTS,
                                                                null,
                                                                CEnumerator.MessageType.Error)
                                                            );
                }

                //Getting the cost per hour based on the order id and the user name
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    odsParms = new DataSet();
                    CSQLManager.MakeParm(ref odsParms, "TL_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                          iBasicSaveTLID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The login stored on the log, not the current user, keys the rate lookup.
                    oBlDBMgr.GetFieldValue<string>("TSHT_TIME_LOGS", "LOGIN_NAME", ref strUser, odsParms);

                    // A non-numeric ORDER_ID parses to 0, and the lookup then uses order 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iLastDesPartnerID);
                    odsParms = new DataSet();

                    CSQLManager.MakeParm(ref odsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                         iLastDesPartnerID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref odsParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringDataType,
                                         strUser, CEnumerator.DBManager.DBOperators.Equal);
                    // The rate for this order and login is written to COST_PER_HOUR below,
                    // alongside ORDER_ID.
                    oBlDBMgr.GetFieldValue<decimal>("ORDER_RESOURCES", "COST_PER_HOUR", ref dCurCostPerHr, odsParms);
                }

                // Collects one row per column to assign. From here on every MakeParm into odsParms
                // passes GreaterThan, and GetSetStatement turns the collected rows into SET text;
                // TL_DATE is included only when supplied.
                odsParms = new DataSet();
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "TL_DATE", CEnumerator.DBManager.DataTypes.DateTimeDataType,
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                CSecurity oBlSecurity = new CSecurity(ref moBaton);
                // Checks whether the current login may save timesheets for other users.
                if (oBlSecurity.CheckSecurity(CEnumerator.Objects.TIMESHEET, (int)CEnumerator.Objects.TIMESHEET,
                                              CEnumerator.TimeSheet.Security.SAVE_TIMESHEET_FOR_OTHERS, moBaton.msLoginName) == CEnumerator.SecurityAccess.Allowed)
                {
                    blAuthSave = true;
                }
                else
                {
                    blAuthSave = false;
                    // On denial the last message in moBaton.Messages is removed, so the caller
                    // does not receive the outcome of this check.
                    moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                // Both branches give the same result for each status: 3, 0 or -1 (the initial
                // value) make the timesheet editable, and any other status leaves it non-editable.
                if (blAuthSave)
                {
                    if (iCurStatus == 3 || iCurStatus == 0 || iCurStatus == -1)
                    {
                        blIsEditableTimesheet = true;
                    }
                    else
                    {
                        blIsEditableTimesheet = false;
                    }
                }
                else
                {
                    if (iCurStatus == 3 || iCurStatus == 0 || iCurStatus == -1)
                    {
                        blIsEditableTimesheet = true;
                    }
                }
                // STATUS is assigned only for an editable timesheet whose input carries
                // IS_BOOKING: IS_BOOKING 1 sets Booked, and any other value, such as "0", sets
                // NotSubmitted.
                if (blIsEditableTimesheet && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"] != DBNull.Value)
                {
                    if (iIsBooking == 1)
                    {
                        CSQLManager.MakeParm(ref odsParms, "STATUS", CEnumerator.DBManager.DataTypes.NumberDataType,
                                             ((int)CEnumerator.TimeSheet.Status.Booked).ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref odsParms, "STATUS", CEnumerator.DBManager.DataTypes.NumberDataType,
                                             ((int)CEnumerator.TimeSheet.Status.NotSubmitted).ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                    }
                }

                // DBNull's ToString is an empty string, so the length test also skips a DBNull
                // REQUEST_ID; the Columns.Contains test lets the input omit that column entirely.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"] != null &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "REQUEST_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString() , CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                // Unlike the ids below, ACTIVITY_ID has no separate empty-string branch, so any
                // non-DBNull text, empty included, is passed on as the assigned value.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // ORDER_ID has three cases. A value assigns the order and the rate looked up
                // above; an empty string passes a null ORDER_ID and COST_PER_HOUR "0"; DBNull
                // leaves both columns out of the SET text.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                    CSQLManager.MakeParm(ref odsParms, "COST_PER_HOUR", CEnumerator.DBManager.DataTypes.CurrecyDataType,
                                          dCurCostPerHr.ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                    CSQLManager.MakeParm(ref odsParms, "COST_PER_HOUR", CEnumerator.DBManager.DataTypes.CurrecyDataType, "0", CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.StringDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // Same three-way handling: a value is assigned, an empty string passes a null
                // value, and DBNull leaves the column out.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString() == string.Empty)
                {
                    // A null value is passed rather than the empty string, so the numeric column
                    // is not given empty text.
                    CSQLManager.MakeParm(ref odsParms, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "REMARKS", CEnumerator.DBManager.DataTypes.StringDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                // Start, end and duration are kept in the first UPDATE but removed before the
                // group UPDATE is built.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "START_TIME", CEnumerator.DBManager.DataTypes.DateTimeDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "END_TIME", CEnumerator.DBManager.DataTypes.DateTimeDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "DURATION", CEnumerator.DBManager.DataTypes.CurrecyDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // For a booking the same duration is also written to DURATION_BOOKED; a DBNull
                // duration writes neither column.
                if (iIsBooking == 1 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "DURATION_BOOKED", CEnumerator.DBManager.DataTypes.CurrecyDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString() == string.Empty)
                {
                    // An empty TASK_ID passes a null value, unlinking the task; the progress step
                    // further down then finds no task to update.
                    CSQLManager.MakeParm(ref odsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "COMPLETION_PERCENT", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "BILLABLE", CEnumerator.DBManager.DataTypes.StringDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // IS_OVERTIME is entry-specific and is dropped from the group UPDATE.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref odsParms, "IS_OVERTIME", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // DOC_INT_REV_NO follows the usual value and empty-string cases. When it is DBNull
                // but IDOC_ID parses to a positive number, that document's current INT_REV_NO is
                // read from DOC_INFO and assigned instead.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.NumberDataType, null, CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                //when starting time is given without there being a DOC_INT_REV_NO and hence being 0
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] == DBNull.Value && 
                         oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0 &&
                         Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iOverride) && iOverride > 0)
                {
                    // The lookup gets its own parameter set, so its Equal filter does not end up
                    // among the SET assignments.
                    odsTimeEntry = new DataSet();
                    CSQLManager.MakeParm(ref odsTimeEntry, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberDataType,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // If the call leaves iRefDocIntRevNo untouched, it stays 0 and 0 is assigned.
                    oBlDBMgr.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iRefDocIntRevNo, odsTimeEntry);
                    CSQLManager.MakeParm(ref odsParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.NumberDataType,
                                        iRefDocIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // These three audit fields are added every time, so odsParms always holds at least
                // three rows and both UPDATE statements always have something to set.
                CSQLManager.MakeParm(ref odsParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.StringDataType,
                                        moBaton.msLoginName, CEnumerator.DBManager.DBOperators.GreaterThan);
                CSQLManager.MakeParm(ref odsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.StringDataType,
                                         moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                CSQLManager.MakeParm(ref odsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTimeDataType,
                                        strTime.ToString(), CEnumerator.DBManager.DBOperators.GreaterThan);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"] != DBNull.Value)
                {
                    // For example, a 300-character value keeps only its first 254 characters
                    // before it is assigned.
                    strSaveActSubActivityID = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"].ToString();
                    if (strSaveActSubActivityID.Length > 254) // Prevent from throwing an exception "Conversion failed when converting the nvarchar value"
                    {
                        strSaveActSubActivityID = strSaveActSubActivityID.Substring(0, 254);// SUB_ACTIVITY column is varchar(255) type. 254 is to add some extra space for closing quotes in query.
                    }
                    CSQLManager.MakeParm(ref odsParms, "SUB_ACTIVITY",
                                            CEnumerator.DBManager.DataTypes.StringDataType,
                                            strSaveActSubActivityID,
                                            CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                // GROUP_CODE follows the same three-way rule: a value is assigned, an empty string
                // passes null, and DBNull leaves it out.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "GROUP_CODE",
                                            CEnumerator.DBManager.DataTypes.NumberDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(),
                                            CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "GROUP_CODE",
                                            CEnumerator.DBManager.DataTypes.NumberDataType,
                                            null,
                                            CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                // GROUP_ID comes from the input, so a positive input group is written even when it
                // differed from the stored group above.
                if (isGroupId > 0)
                {
                    CSQLManager.MakeParm(ref odsParms, "GROUP_ID",
                                            CEnumerator.DBManager.DataTypes.NumberDataType, isGroupId.ToString(),
                                            CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                // BOOKING_CODE_ID "0" is neither assigned nor cleared: it fails the first test and
                // is not an empty string, so the stored value is kept. An empty string clears the
                // column and any other value assigns it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BOOKING_CODE_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"] != DBNull.Value && 
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString() != "0")
                {
                    CSQLManager.MakeParm(ref odsParms, "BOOKING_CODE_ID",
                                                      CEnumerator.DBManager.DataTypes.NumberDataType,
                                                      oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString(),
                                                      CEnumerator.DBManager.DBOperators.GreaterThan);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref odsParms, "BOOKING_CODE_ID",
                                            CEnumerator.DBManager.DataTypes.NumberDataType,
                                            null,
                                            CEnumerator.DBManager.DBOperators.GreaterThan);
                }

                // The SET text is built with the client time zone passed alongside the parameters;
                // the template receives the SET text first and the TL_ID second.
                olstParms = new List<string>();
                strParmStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParms);
                olstParms.Add(strParmStmt);
                olstParms.Add(iBasicSaveTLID.ToString());

                olstSqls = new List<string>();
                // The log's own UPDATE is always the first statement in the batch.
                olstSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.TimeSheet.SQLIds.UPDATE_TIMESHEET, olstParms));

                // For a grouped log, a second UPDATE applies the shared fields to the group. The
                // first statement's SQL text already exists, so removing rows from odsParms now
                // does not change it.
                if (isGroupId > 0)
                {
                    // Entry-specific columns are removed one by one. Each name is added at most
                    // once above, so Select returns zero or one row, and a name that was never
                    // added is skipped.
                    odrsParms = odsParms.Tables[0].Select("FieldName='STATUS'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='START_TIME'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='END_TIME'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='DURATION'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='DURATION_BOOKED'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='IS_OVERTIME'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }
                    odrsParms = odsParms.Tables[0].Select("FieldName='TL_DATE'");
                    if (odrsParms != null && odrsParms.Length > 0)
                    {
                        odsParms.Tables[0].Rows.Remove(odrsParms[0]);
                    }

                    // The three audit rows survive every removal, so this test holds whenever the
                    // group block runs.
                    if (odsParms != null && odsParms.Tables.Count > 0 && odsParms.Tables[0].Rows.Count > 0)
                    {
                        olstParms = new List<string>();
                        strParmStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParms);
                        olstParms.Add(strParmStmt);
                        // The group UPDATE is keyed by the GROUP_ID from the input, passed after
                        // the reduced SET text.
                        olstParms.Add(isGroupId.ToString());
                        olstSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.TimeSheet.SQLIds.UPD_REMAININGTIMESHEETS_IN_GROUP, olstParms));
                    }
                }

                // Runs the one or two UPDATE statements in list order; finally later commits or
                // rolls back through this same instance.
                oBlDBMgr = new CDBManager(ref moBaton);
                // Any failure here returns Failed, and finally then rolls the transaction back.
                if (olstSqls.Count > 0 && oBlDBMgr.ExecuteSQL(olstSqls) == ReturnCode.Successful)
                {
                    eRetVal = ReturnCode.Successful;
                }
                else
                {
                    eRetVal = ReturnCode.Failed;
                    return eRetVal;
                }

                //Getting the custom property from the request and updating
                //OBJECT_TYPE = 14 for time Sheet
                if (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") && oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") &&
                oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // Builds the save input from the custom-property schema: one INPUT_MAIN header
                    // row that ties the save to this time log, and one INPUT_PROPERTIES row for
                    // each supplied property.
                    oBlCustomProperty = new CCustomProperties(ref moBaton);
                    odsCustProp = oBlCustomProperty.GetSchemaSaveCustomProperties();
                    odrs = null;
                    // The OBJECT_ID of the first property row decides which rows are saved; rows
                    // for another object or another object type are ignored.
                    int.TryParse(oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows[0]["OBJECT_ID"].ToString(), out iOverride);
                    // A non-numeric OBJECT_ID leaves iOverride at 0, so only rows with OBJECT_ID 0
                    // are selected.
                    odrs = oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.TIMESHEET + " AND OBJECT_ID = " + iOverride);
                    if (odrs != null && odrs.Length > 0)
                    {
                        odsSaveInput = new DataSet();
                        // Merging the selected rows into an empty DataSet gives them a table of
                        // their own at index 0, which the loop below reads.
                        odsSaveInput.Merge(odrs);
                        odr = null;
                        odr = odsCustProp.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = 1; //1 used for update
                        // The header uses the key of the saved log, not the OBJECT_ID read from
                        // the input rows.
                        odr["OBJECT_ID"] = iBasicSaveTLID; //Last inserted id from TSHT_TIME_LOGS
                        odr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TIMESHEET; //timesheet object
                        odr["OBJECT_REV_NO"] = 0; //default
                        odsCustProp.Tables["INPUT_MAIN"].Rows.Add(odr);
                        //iterating through the custom properties
                        for (int iRow = 0; iRow < odsSaveInput.Tables[0].Rows.Count; iRow++)
                        {
                            odr = null;
                            odr = odsCustProp.Tables["INPUT_PROPERTIES"].NewRow();
                            // Each property row carries the same PROCESS_ID 1 as the header row
                            // added above.
                            odr["PROCESS_ID"] = 1; //process id
                            odr["CHAR_FIELD"] = odsSaveInput.Tables[0].Rows[iRow]["CHAR_FIELD"]; //id
                            odr["CHAR_VALUE"] = odsSaveInput.Tables[0].Rows[iRow]["CHAR_VALUE"]; //value
                            odr["LOV_ID"] = odsSaveInput.Tables[0].Rows[iRow]["LOV_ID"]; //LOV ID
                            odsCustProp.Tables["INPUT_PROPERTIES"].Rows.Add(odr);
                        }//for (int iRow = 0; iRow < odsSaveInput.Tables[0].Rows.Count; iRow++)
                        odsCustProp.AcceptChanges();

                        // A failed property save returns Failed, which also rolls back the
                        // timesheet UPDATEs.
                        if (oBlCustomProperty.SaveCustomProperties(ref odsCustProp) != ReturnCode.Successful)
                        {
                            eRetVal = ReturnCode.Failed;
                            return eRetVal;
                        }
                    }//if (odrs != null && odrs.Length > 0)
                } //if (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") && oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") && oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Count > 0)

                // Task progress is pushed only when the status read before the update was
                // Submitted; a STATUS assigned by this call does not count.
                if (iCurStatus == (int)CEnumerator.TimeSheet.Status.Submitted)
                {
                    olstParms = new List<string>();
                    odsTask = new DataSet();
                    olstParms.Add(iBasicSaveTLID.ToString());
                    // Fetches the log's task and duration within the same transaction; only the
                    // first returned row is used.
                    odsTask = oBlDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET,
                                            (int)CEnumerator.TimeSheet.SQLIds.GET_TIMESHEET_FOR_PROGRESS_TASK, olstParms), false);

                    if (odsTask != null && odsTask.Tables.Count > 0 && odsTask.Tables[0].Rows.Count > 0)
                    {
                        odsSaveTaskInput = new DataSet();
                        oBlTask = new CWorkBreakdownStructure(ref moBaton);
                        // Starts from an empty UPDATE input schema for the task manager and adds
                        // SKIP_EDIT_SECURITY, which is set to 1 on the task row below.
                        oBlTask.GetInputSchemaManageTask(CEnumerator.Task.Operations.UPDATE, ref odsSaveTaskInput);

                        odsSaveTaskInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        decimal dDuration = 0;

                        //this validation has been written, in a case, where the task might be deleted or non-existent
                        decimal.TryParse(odsTask.Tables[0].Rows[0]["DURATION"].ToString(), out dDuration);

                        // Picks the task: a non-empty input TASK_ID or a DBNull one both take the
                        // TASK_ID returned by the query, while an empty string gives 0. For
                        // example, input TASK_ID "" leaves iTaskID at 0, so no task row is added.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString().Length > 0)
                        {
                            int.TryParse(odsTask.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString() == string.Empty)
                        {
                            iTaskID = 0;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] == DBNull.Value)
                        {
                            int.TryParse(odsTask.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                        }
                        // Only a positive task id produces the header and detail rows, with
                        // ACTUAL_DURATION set to the log's duration.
                        if (iTaskID > 0)
                        {
                            odr = null;
                            odr = odsSaveTaskInput.Tables["INPUT_MAIN"].NewRow();
                            odr["PROCESS_ID"] = 1; //process id
                            odr["TASK_ID"] = iTaskID;
                            odr["SKIP_EDIT_SECURITY"] = 1;
                            odsSaveTaskInput.Tables["INPUT_MAIN"].Rows.Add(odr);

                            odr = null;
                            odr = odsSaveTaskInput.Tables["INPUT_TASK_DETAILS"].NewRow();
                            odr["PROCESS_ID"] = 1;
                            odr["ACTUAL_DURATION"] = dDuration;
                            odsSaveTaskInput.Tables["INPUT_TASK_DETAILS"].Rows.Add(odr);
                        }

                        // With no task row, INPUT_MAIN is empty and ManageTask is skipped, leaving
                        // eRetVal Successful.
                        if (odsSaveTaskInput != null && odsSaveTaskInput.Tables.Count > 0 && odsSaveTaskInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                        {
                            eRetVal = oBlTask.ManageTask(ref odsSaveTaskInput, CEnumerator.Task.Operations.UPDATE);
                            if (eRetVal != ReturnCode.Successful)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK,
                                                                           (int)CEnumerator.Task.Messages.FAILED_TO_UPDATE_INPUT,
                                                                            null,
                                                                            CEnumerator.MessageType.Error)
                                                                        );
                                // PartialSuccess is not Successful, so finally rolls back the
                                // whole transaction, timesheet UPDATEs included, while the caller
                                // still receives PartialSuccess.
                                eRetVal = ReturnCode.PartialSuccess;
                                return eRetVal;
                            }
                        }
                    }//if (odsTask != null && odsTask.Tables.Count > 0 && odsTask.Tables[0].Rows.Count > 0)
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here, including FormatException from the criteria
                // conversions; the exception text becomes a parameter of the message, and finally
                // rolls back an open transaction.
                eRetVal = ReturnCode.Failed;
                olstStringParms = new List<string>();
                olstStringParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                                            CEnumerator.Modules.TIMESHEET,
                                                            (int)CEnumerator.TimeSheet.Messages.CREATE_TIMESHEET_FAILED,
                                                            olstStringParms,
                                                            CEnumerator.MessageType.Error)
                                    );
            }
            finally
            {
                // Commits only on Successful. Every return inside the try block carries a value
                // other than Successful, so a commit happens only on the path that reaches the
                // final return.
                if (eRetVal == ReturnCode.Successful)
                {
                    if (eTransRetVal == ReturnCode.Successful)
                    {
                        // Reset before the call, so the transaction counts as closed whatever the
                        // commit returns.
                        eTransRetVal = ReturnCode.NoTransaction;
                        if (oBlDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != ReturnCode.Successful)
                        {
                            oBlTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed", null);
                            // A failed commit becomes Failed, and on this path that value reaches
                            // the caller through the final return.
                            eRetVal = ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Rollback branch for any result other than Successful, taken only when the
                    // transaction was opened.
                    if (eTransRetVal == ReturnCode.Successful)
                    {
                        eTransRetVal = ReturnCode.NoTransaction;
                        if (oBlDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != ReturnCode.Successful)
                        {
                            oBlTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed", null);
                            // After a return inside the try block, the returned value was fixed
                            // before finally ran, so this assignment does not change what the
                            // caller receives.
                            eRetVal = ReturnCode.Failed;
                        }
                    }
                }

                // Leaving trace, matching the entering trace at the top of the try block.
                odiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodLeavingPortion);
                odiag = null;
                oBlDBMgr = null;
                odsParms = null;
                olstStringParms = null;
                olstSqls = null;
                olstParms = null;
                odsTimesheetEntry = null;
                odsRemtimeEntry = null;
                oBlCustomProperty = null;
                odsCustProp = null;
                odsSaveInput = null;
                odr = null;
                odrsParms = null;
                odsTask = null;
                odsSaveTaskInput = null;
                odrs = null;
                odsTimeEntry = null;
            }

            // Reached after the catch block or when the try block completes; eRetVal here includes
            // any commit failure recorded in finally.
            return eRetVal;
        }
    }
    #endregion
}
