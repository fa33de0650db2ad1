/*
 * Works out how many ageing days apply to a transmittal, builds the input schema for acknowledging
 * receipt, and checks whether the logged-in user may acknowledge a transmittal. GetAgeingDays
 * reads the transmittal's type code, project ID and LCS code, then runs a batch of lookups and
 * keeps the first positive value in a fixed order of fallbacks. GetSchemaAcknowledge returns an
 * empty INPUT_MAIN table plus attachment add and remove tables cloned from
 * GetSchemaManageAcknowledgeAttachment. ValidateAcknowledge calls ValidateDataAcknowledge for the
 * column checks and then checks membership, security, status, dates and per-type recipient rules,
 * reporting each problem through moBaton.Messages.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Net.Mail;

using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_Radar;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        #region Acknowledge Receipt
        /// <summary>
        /// Returns Success with the result in iAgingDays, or Failure with a message on moBaton. A
        /// negative ID or a missing transmittal returns before iAgingDays is touched. With a
        /// project, iAgingDays is reset to 0 before the fallbacks run. Without a project,
        /// iAgingDays is only written when the type lookup returns a row, so the caller's value
        /// survives otherwise. Success does not mean a positive value was found.
        /// </summary>
        public CEnumerator.ReturnCode GetAgeingDays(int iTransID, ref int iAgingDays)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode roFunctionReturn = CEnumerator.ReturnCode.Failure;

            System.Data.DataSet oDSTransmittal = null;
            System.Data.DataSet oDsAgeingDays = null;
            DataRow[] oDataRow = null;
            List<string> oParameters = null;
            List<string> oMessageParameters = null;
            string sFieldCSV = string.Empty;
            string sTransTypeCode = string.Empty;
            // Starts at -1, but int.TryParse writes 0 when PROJECT_ID is empty, DBNull or
            // non-numeric, so such transmittals take the no-project branch.
            int iProjectID = -1;
            string sLcsCode = string.Empty;

            List<Utilities.SQL> oSQL = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                // Only negative IDs are rejected here; an ID of 0 goes on to the lookup and fails
                // there with message 90 if no row matches.
                if (iTransID < 0)
                {
                    //INVALID ITEM ID
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2));
                    return roFunctionReturn;
                }

              

                oParameters = new List<string>();
                oParameters.Add(iTransID.ToString());

                oSQL = new List<Utilities.SQL>();

                // Transmittal query 4 is given the transmittal ID and narrowed with FilterFields
                // to the three columns read from row 0 below.
                oSQL.Add(new Utilities.SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 4), "TRANS_TYPE_CODE,PROJECT_ID,LCS_CODE"), Parameter = oParameters });

                oDBManager = new CDBManager(ref moBaton);

                oDSTransmittal = oDBManager.GetData(oSQL); // Acknowledge - get trans type of transmittal

                //Validate
                if (oDSTransmittal == null || oDSTransmittal.Tables.Count < 1 || oDSTransmittal.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return roFunctionReturn;
                }

                sTransTypeCode = oDSTransmittal.Tables[0].Rows[0]["TRANS_TYPE_CODE"].ToString();
                sLcsCode = oDSTransmittal.Tables[0].Rows[0]["LCS_CODE"].ToString();
                // A PROJECT_ID of 12 gives iProjectID 12 and the four-query branch. An empty value
                // gives 0 and the branch that only uses the transmittal type.
                int.TryParse(oDSTransmittal.Tables[0].Rows[0]["PROJECT_ID"].ToString(), out iProjectID);

                if (iProjectID > 0)
                {
                    oParameters = new List<string>();
                    oSQL = new List<Utilities.SQL>();
                    oParameters.Add(iProjectID.ToString());

                    // The four queries are sent in one GetData call, and the code below indexes
                    // Tables[0] to Tables[3] in the order they are added here: 0 is project query
                    // 9, 1 is transmittal type query 17, 2 is project query 1, and 3 is project
                    // query 95 with LCS code and project ID.
                    oSQL.Add(new Utilities.SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 9), "TRANS_TYPE_CODE,AGING_DAYS"),
                        Parameter = oParameters
                    });

                    // oParameters is rebuilt for each query because each Utilities.SQL keeps its
                    // own parameter list.
                    oParameters = new List<string>();
                    oParameters.Add(sTransTypeCode);

                    oSQL.Add(new Utilities.SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL_TYPE, 17), "AGING_DAYS"),
                        Parameter = oParameters
                    });


                    oParameters = new List<string>();
                    oParameters.Add(iProjectID.ToString());

                    oSQL.Add(new Utilities.SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 1), "AGING_DAYS"),
                        Parameter = oParameters
                    });

                    oParameters = new List<string>();
                    oParameters.Add(sLcsCode);
                    oParameters.Add(iProjectID.ToString());

                    oSQL.Add(new Utilities.SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 95), "AGING_DAYS"),
                        Parameter = oParameters
                    });

                    if (oSQL.Count > 0)
                    {
                        oDsAgeingDays = new DataSet();
                        oDsAgeingDays = oDBManager.GetData(oSQL);

                        // All four result tables must be present. With fewer tables, iAgingDays
                        // keeps the caller's value and the method still returns Success.
                        if (oDsAgeingDays != null && oDsAgeingDays.Tables.Count > 3)
                        {
                            // Resetting to 0 makes each later fallback run only while no positive
                            // value has been found. A caller's incoming value is not used in this
                            // branch.
                            iAgingDays = 0;

                            //LCS & Project
                            if (oDsAgeingDays.Tables[3] != null && oDsAgeingDays.Tables[3].Rows.Count > 0)
                            {
                                // int.TryParse writes 0 for an empty or non-numeric value, so a
                                // blank LCS setting falls through to the next source.
                                int.TryParse(oDsAgeingDays.Tables[3].Rows[0]["AGING_DAYS"].ToString(), out iAgingDays);
                            }

                            //Project & Trans Type
                            if (iAgingDays <= 0 && (oDsAgeingDays.Tables[0] != null && oDsAgeingDays.Tables[0].Rows.Count > 0))
                            {
                                // The type code goes through CompileSQL before being placed inside
                                // the single-quoted Select filter expression.
                                sTransTypeCode = new CTools(ref moBaton).CompileSQL(sTransTypeCode);
                                oDataRow = oDsAgeingDays.Tables[0].Select("TRANS_TYPE_CODE = '" + sTransTypeCode + "'");

                                if (oDataRow != null && oDataRow.Length > 0)
                                {
                                    // Only the first matching row is read. An empty AGING_DAYS
                                    // skips the parse and leaves iAgingDays at 0.
                                    if (oDataRow[0]["AGING_DAYS"].ToString().Length > 0)
                                    {
                                        int.TryParse(oDataRow[0]["AGING_DAYS"].ToString(), out iAgingDays);
                                    }
                                }
                            }

                            //Trans Type
                            if ((iAgingDays <= 0) && (oDsAgeingDays.Tables[2] != null && oDsAgeingDays.Tables[2].Rows.Count > 0))
                            {
                                if (oDsAgeingDays.Tables[2].Rows[0]["AGING_DAYS"].ToString().Length > 0)
                                {
                                    int.TryParse(oDsAgeingDays.Tables[2].Rows[0]["AGING_DAYS"].ToString(), out iAgingDays);
                                }
                            }

                            //Project
                            if ((iAgingDays <= 0) && (oDsAgeingDays.Tables[1] != null && oDsAgeingDays.Tables[1].Rows.Count > 0))
                            {
                                if (oDsAgeingDays.Tables[1].Rows[0]["AGING_DAYS"].ToString().Length > 0)
                                {
                                    int.TryParse(oDsAgeingDays.Tables[1].Rows[0]["AGING_DAYS"].ToString(), out iAgingDays);
                                }
                            }

                        }
                    }
                }
                else //no project, Try get general aging days for Org and Trans Type
                {
                    // No usable project ID, so only the transmittal type's own setting is queried.
                    oParameters = new List<string>();
                    oParameters.Add(sTransTypeCode);

                    oSQL = new List<Utilities.SQL>();

                    oSQL.Add(new Utilities.SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL_TYPE, 17), "AGING_DAYS"),
                        Parameter = oParameters
                    });

                    oDsAgeingDays = new DataSet();
                    oDsAgeingDays = oDBManager.GetData(oSQL);

                    // When no row comes back, nothing is written to iAgingDays.
                    if (oDsAgeingDays != null && oDsAgeingDays.Tables.Count > 0 && oDsAgeingDays.Tables[0].Rows.Count > 0)
                    {
                        if (oDsAgeingDays.Tables[0].Rows[0]["AGING_DAYS"].ToString().Length > 0)
                        {
                            int.TryParse(oDsAgeingDays.Tables[0].Rows[0]["AGING_DAYS"].ToString(), out iAgingDays);
                        }
                    }
                }

                // Reached on every path through the try that did not return early, whether or not
                // a value was found.
                roFunctionReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExc)
            {
                // Any exception becomes message 1 with the exception text, and roFunctionReturn
                // stays Failure.
                oMessageParameters = new List<string> { oExc.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oMessageParameters));
            }
            finally
            {
                // The finally block also runs on the early returns, so every call records the end
                // of its diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiagnostics = null;
                oDBManager = null;

                oDSTransmittal = null;
                oDataRow = null;
                oParameters = null;
                oMessageParameters = null;
                oDsAgeingDays = null;
                oSQL = null;
            }

            return roFunctionReturn;
        }

        /// <summary>
        /// Builds an empty input DataSet for an acknowledgement. INPUT_MAIN holds the columns that
        /// ValidateDataAcknowledge checks, and the two attachment tables are copied from
        /// GetSchemaManageAcknowledgeAttachment. There is no catch block: exceptions propagate to
        /// the caller after the finally block has run.
        /// </summary>
        public DataSet GetSchemaAcknowledge()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSSchema = null;
            DataSet oDSManageAckAttach = null;
            DataTable oDataTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                CTools moTools = new CTools(ref moBaton);

                oDataTable = new DataTable();
                oDSSchema = new DataSet();

                oDataTable.TableName = "INPUT_MAIN";
                //Append
                moTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                //Edit
                moTools.AddInputDataColumn(ref oDataTable, "TRANS_ID", CEnumerator.DBManager.DataTypes.Int);
                //Acknowledge
                moTools.AddInputDataColumn(ref oDataTable, "ACKNOWLEDGE_BY", CEnumerator.DBManager.DataTypes.String);
                // The extra true argument is passed for the three columns that are not in the
                // required list of ValidateDataAcknowledge.
                moTools.AddInputDataColumn(ref oDataTable, "ACKNOWLEDGE_ON", CEnumerator.DBManager.DataTypes.String, true);
                moTools.AddInputDataColumn(ref oDataTable, "REMARKS", CEnumerator.DBManager.DataTypes.String, true);
                moTools.AddInputDataColumn(ref oDataTable, "REFERENCE", CEnumerator.DBManager.DataTypes.String, true);

                oDSSchema.Tables.Add(oDataTable);
                // With PROCESS_ID as the primary key, a second row with the same PROCESS_ID raises
                // a ConstraintException when added to this table.
                oDSSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                //input attachment (add and remove)
                oDSManageAckAttach = new DataSet();
                oDSManageAckAttach = GetSchemaManageAcknowledgeAttachment();
                // If the attachment schema is null or has no tables, the result holds INPUT_MAIN
                // alone.
                if (oDSManageAckAttach != null && oDSManageAckAttach.Tables.Count > 0)
                {
                    oDataTable = null;
                    oDataTable = new DataTable();
                    // DataSet.Tables returns null for a missing name, so the source must contain a
                    // table with this exact name or Clone throws. Clone copies the columns and
                    // constraints but no rows.
                    oDataTable = oDSManageAckAttach.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_ADD"].Clone();
                    // Setting the name again keeps the clone under the same name in the new
                    // DataSet, and a DataTable cannot be added to two DataSets, which is why a
                    // clone is used.
                    oDataTable.TableName = "INPUT_ACKNOWLEDGE_ATTACHMENT_ADD";
                    oDSSchema.Tables.Add(oDataTable);
                }

                if (oDSManageAckAttach != null && oDSManageAckAttach.Tables.Count > 0)
                {
                    oDataTable = null;
                    oDataTable = new DataTable();
                    // This is the same copy step for the remove table. It depends on the same
                    // guard as the add table, so both source tables must exist.
                    oDataTable = oDSManageAckAttach.Tables["INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE"].Clone();
                    oDataTable.TableName = "INPUT_ACKNOWLEDGE_ATTACHMENT_REMOVE";
                    oDSSchema.Tables.Add(oDataTable);
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiagnostics = null;
                oDSManageAckAttach = null;
                oDataTable = null;
            }

            return oDSSchema;
        }

        /// <summary>
        /// Checks only the shape of the input: a null DataSet gives transmittal message 2, and a
        /// DataSet with no tables gives attachment message 36. Column checks on INPUT_MAIN are done
        /// by ValidateInputDataTable, whose messages collect in a local list.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAcknowledge(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode roFunctionReturn = CEnumerator.ReturnCode.Failure;
            string sMainTableName = string.Empty;
            string sOutputRequiredColumns = string.Empty;
            string sRequiredColumns = string.Empty;

            List<CMessage> oMessage = null;
            List<string> oMessageParameter = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                if (!(oDsInput == null))
                {

                    // Messages from ValidateInputDataTable land in this list and are copied onto
                    // moBaton in the finally block, so they are kept even if an exception follows.
                    oMessage = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL_ATTACHMENT, 36));
                        return roFunctionReturn;
                    }

                    CTools oTools = new CTools(ref moBaton);



                    //Validate acknowledge data
                    sMainTableName = "INPUT_MAIN";
                    // The six output columns match the INPUT_MAIN columns that
                    // GetSchemaAcknowledge builds. The three required columns are the ones added
                    // there without the extra true argument.
                    sOutputRequiredColumns = "PROCESS_ID,TRANS_ID,ACKNOWLEDGE_BY,ACKNOWLEDGE_ON,REMARKS,REFERENCE";
                    sRequiredColumns = "PROCESS_ID,TRANS_ID,ACKNOWLEDGE_BY";
                    // Success is set only when ValidateInputDataTable returns true; any other
                    // result leaves Failure.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oMessage, ref oDsInput, sMainTableName, sOutputRequiredColumns, sRequiredColumns) == true)
                    {
                        roFunctionReturn = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2));
                }
            }

            catch (Exception oExc)
            {
                oMessageParameter = new List<string> { oExc.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oMessageParameter));
            }
            finally
            {
                //Retrieve messages from utilities
                if (oMessage != null && oMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessage);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiagnostics = null;
                oMessage = null;
                oMessageParameter = null;
            }
            return roFunctionReturn;
        }

        /// <summary>
        /// Accumulates failures in bValidate so that status, date and recipient problems can all be
        /// reported in one call. Empty input, failed column validation, a missing transmittal and a
        /// failed type lookup return at once instead. Only the first row of INPUT_MAIN is checked.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAcknowledge(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            CEnumerator.ReturnCode roFunctionReturn = CEnumerator.ReturnCode.Failure;
            CSecurity oSecurity = null;
            DataSet oDSTransmittal = null;
            DataSet oDSMembers = null;
            DataSet oDSGetFieldValue = null;

            List<string> oParameters = null;
            List<string> oMessageParameters = null;

            string sFieldCSV = string.Empty;
            int iTransID = -1;
            int iTransCategoryCode = -1;
            int iTransStatus = -1;
            DateTime dtReleasedOn;
            DateTime dtAcknowledgeOn;
            bool bValidate = true;

            int iTransmitOldRevision = -1;
            int iOrderID = -1;
            string sTransCode = string.Empty;
            string sEmpName = string.Empty;
            string sMobileNumber = string.Empty;

            int iUserOrgID = -1;
            string sUserEmpName = string.Empty;
            string sUserMobileNumber = string.Empty;

            int iReleasedUserOrgID = -1;
            string sReleasedEmpName = string.Empty;
            string sReleasedMobileNumber = string.Empty;

            // Read from the database as a byte; a value of 1 limits acknowledgement to recipients,
            // as the checks below apply it.
            byte iAllowTransAckOnlyToRecipients = 0;

            // Defaults to 0, so when the input has no IS_LEGACY column the recipient-restriction
            // checks run.
            int iIsLegacy = 0;

            int iProjectID = -1;

            CUtility oUtility = null;

            bool bAllowTransOnlyToRecipient = false;
            bool bIsValid = false;
            string sReleasedBy = string.Empty;
            string sSQL = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL_ACKNOWLEDGE, 2));
                    return roFunctionReturn;
                }

                // ValidateDataAcknowledge adds its own messages, so nothing more is added here
                // before returning.
                if (ValidateDataAcknowledge(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return roFunctionReturn;
                }

                // A non-numeric TRANS_ID parses to 0, which then fails the transmittal lookup with
                // message 90.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransID);

                // IS_LEGACY is not in the acknowledgement schema. When a caller adds it with a
                // non-zero value, the type-based recipient checks are skipped.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out iIsLegacy);
                }

                //Validate sequence
                oParameters = new List<string>();
                oParameters.Add(iTransID.ToString());

                sFieldCSV = "TRANS_CATEGORY,RELEASED_ON,TRANS_STATUS,TRANSMIT_OLD_REVISION,PROJECT_ID,TRANS_TYPE_CODE,RELEASED_BY";
                // Here GetSQL takes the parameters directly and the result is run as one SQL
                // string, unlike the Utilities.SQL list used in GetAgeingDays.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 4, oParameters), sFieldCSV);

                oDBManager = new CDBManager(ref moBaton);
                oDSTransmittal = new DataSet();
                oDSTransmittal = oDBManager.GetData(sSQL);

                //Validate
                if (oDSTransmittal == null || oDSTransmittal.Tables.Count < 1 || oDSTransmittal.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return roFunctionReturn;
                }

                int.TryParse(oDSTransmittal.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategoryCode);
                int.TryParse(oDSTransmittal.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                // When RELEASED_ON cannot be parsed, dtReleasedOn becomes DateTime.MinValue, so
                // any given acknowledge date passes the date check below.
                DateTime.TryParse(oDSTransmittal.Tables[0].Rows[0]["RELEASED_ON"].ToString(), out dtReleasedOn);
                int.TryParse(oDSTransmittal.Tables[0].Rows[0]["TRANSMIT_OLD_REVISION"].ToString(), out iTransmitOldRevision);
                int.TryParse(oDSTransmittal.Tables[0].Rows[0]["PROJECT_ID"].ToString(), out iProjectID);
                sTransCode = oDSTransmittal.Tables[0].Rows[0]["TRANS_TYPE_CODE"].ToString();
                sReleasedBy = oDSTransmittal.Tables[0].Rows[0]["RELEASED_BY"].ToString();

                //Security Check - Validate if user has permission to acknowledge receipt - Transmittal Original Recipient. This will fail if the item is in Workflow.
                oSecurity = new CSecurity(ref moBaton);
                // Transmittal query 86 reuses the transmittal ID parameter and returns each
                // recipient's USER_ID and TO_CC_DL kind.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 86, oParameters), "USER_ID,TO_CC_DL");
                oDSMembers = new DataSet();
                oDSMembers = oDBManager.GetData(sSQL);

                // if user is distribute TO
                DataRow[] oDataRows =  oDSMembers.Tables[0].Select("USER_ID = '" + moBaton.msLoginName.Replace("'", "''") + "'" + "AND TO_CC_DL <>" + ((int)CEnumerator.Transmittal.Recipients.CC).ToString()); // User record and not CC recipients
                // A user who is not a TO or distribution-list recipient needs a security right
                // instead. Resubmissions with TRANSMIT_OLD_REVISION 1 need Re_Submit, and all
                // others need Acknowledge. For example, a CC-only user on a normal transmittal
                // passes only with the Acknowledge right. No message is added when the security
                // check fails.
                if (oDataRows == null || oDataRows.Length < 1)
                {
                    //For the resubmission items allow the recipient to acknowledge even the workflow is in progress 
                    if (iTransmitOldRevision == 1) //Resubmission
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.Re_Submit, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            bValidate = false;
                        }
                    }
                    else if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, -1, CEnumerator.Transmittal.Security.Acknowledge, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                    {
                        bValidate = false;
                    }
                }

                // Only a transmittal in Distribute status can be acknowledged. Withdraw has its
                // own message 74, and every other status gets message 51.
                if (iTransStatus == (int)CEnumerator.Transmittal.Status.Withdraw)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 74));
                    bValidate = false;
                }
                else if (iTransStatus != (int)CEnumerator.Transmittal.Status.Distribute)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 51));
                    bValidate = false;
                }

                string sAcknowledgeOn = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACKNOWLEDGE_ON"].ToString();
                // An empty or unparsable ACKNOWLEDGE_ON leaves DateTime.MinValue. The date check
                // below is skipped only when the string is empty.
                DateTime.TryParse(sAcknowledgeOn, out dtAcknowledgeOn);

                // Formatting to yyyy/MM/dd and parsing back drops the time of day, so dates are
                // compared by calendar day. A release at 10:00 and an acknowledgement at 09:00 on
                // the same day count as equal and pass.
                dtReleasedOn = Convert.ToDateTime(dtReleasedOn.ToString("yyyy/MM/dd"));
                dtAcknowledgeOn = Convert.ToDateTime(dtAcknowledgeOn.ToString("yyyy/MM/dd"));

                if (sAcknowledgeOn.Length > 0)
                {
                    // Acknowledging before the release date is rejected only for the Distribution,
                    // Correspondence and Query categories.
                    if (iTransCategoryCode == (int)CEnumerator.Transmittal.Category.Distribution || iTransCategoryCode == (int)CEnumerator.Transmittal.Category.Correspondence || iTransCategoryCode == (int)CEnumerator.Transmittal.Category.Query)
                    {
                        if (dtAcknowledgeOn < dtReleasedOn)
                        {
                            //--Validation - Acknowledge On is before Distribute On
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 53));
                            bValidate = false;
                        }
                    }
                }


                //-Start - Validation for Transmittal Type - Use interface to your distribution and comments
                oUtility = new CUtility(ref moBaton);
                // Rows where the login user is a TO recipient. The next line takes every TO
                // recipient, for the same-organisation check below.
                DataRow[] oDataRowAckMethod = oDSMembers.Tables[0].Select("USER_ID = '" + moBaton.msLoginName.Replace("'", "''") + "'" + "AND TO_CC_DL =" + ((int)CEnumerator.Transmittal.Recipients.To).ToString()); // User record and TO recipients
                DataRow[] oDataRowAckMethodTo =  oDSMembers.Tables[0].Select("TO_CC_DL =" + ((int)CEnumerator.Transmittal.Recipients.To).ToString());
                // Fills iUserOrgID with the login user's origin ID, which is compared with the TO
                // recipients and with the releasing user below.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iUserOrgID, ref sUserEmpName, ref sUserMobileNumber);

                if (iIsLegacy == 0)
                {
                    //get Fields values
                    if (iProjectID > 0) //project type
                    {
                        oDSGetFieldValue = new DataSet();
                        CSQLManager.MakeParm(ref oDSGetFieldValue, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDSGetFieldValue, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String, sTransCode, CEnumerator.DBManager.DBOperators.Equal);
                        // If the setting cannot be read, the method adds message 90 and returns
                        // Failure at once, without running the remaining checks.
                        if (oDBManager.GetFieldValue<byte>("ORDER_TRANSMITTAL_TYPES", "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", ref iAllowTransAckOnlyToRecipients, oDSGetFieldValue) != CEnumerator.ReturnCode.Success)
                        {
                            //-- Validation -ERROR: Unable to acknowledge receipt of your transmittal
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                            return roFunctionReturn;
                        }
                        else
                        {
                            // When restricted, the user qualifies as a direct TO recipient or by
                            // sharing an origin ID with any TO recipient. Example: TO recipients A
                            // with origin 5 and B with origin 8, and a login user with origin 8
                            // who is not listed. The loop reaches B and sets bIsValid.
                            if (Convert.ToInt32(iAllowTransAckOnlyToRecipients) == 1)
                            {
                                bAllowTransOnlyToRecipient = true;
                                if (oDataRowAckMethod != null && oDataRowAckMethod.Length > 0)
                                {
                                    bIsValid = true;
                                }
                                else if (oDataRowAckMethodTo != null && oDataRowAckMethodTo.Length > 0)
                                {
                                    //-Start Check the Acknowledgement user is from 'TO' field
                                    for (int iDataRow = 0; iDataRow < oDataRowAckMethodTo.Length; iDataRow++)
                                    {
                                        // The ref outputs are overwritten on each iteration, and
                                        // the loop stops at the first TO recipient whose origin
                                        // matches.
                                        oUtility.GetUserOrigin(oDataRowAckMethodTo[iDataRow]["USER_ID"].ToString(), ref iOrderID, ref sEmpName, ref sMobileNumber);
                                        if (iOrderID == iUserOrgID)
                                        {
                                            bIsValid = true;
                                            break;
                                        }
                                    }
                                    //--End Check the Acknowledgement user is from 'TO' field
                                }
                            }
                        }
                        //--End Check the transmittal type configuration
                    }
                    else //order type
                    {
                        // This is the same restriction logic, but the setting is looked up by
                        // transmittal type code alone.
                        oDSGetFieldValue = new DataSet();
                        CSQLManager.MakeParm(ref oDSGetFieldValue, "TRANS_CODE", CEnumerator.DBManager.DataTypes.String, sTransCode, CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetFieldValue<byte>("TRANSMITTAL_TYPE_MSTR", "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", ref iAllowTransAckOnlyToRecipients, oDSGetFieldValue) != CEnumerator.ReturnCode.Success)
                        {
                            //-- Validation -ERROR: Unable to acknowledge receipt of your transmittal
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                            return roFunctionReturn;
                        }
                        else
                        {
                            if (Convert.ToInt32(iAllowTransAckOnlyToRecipients) == 1)
                            {
                                bAllowTransOnlyToRecipient = true;
                                if (oDataRowAckMethod != null && oDataRowAckMethod.Length > 0)
                                {
                                    bIsValid = true;
                                }
                                else if (oDataRowAckMethodTo != null && oDataRowAckMethodTo.Length > 0)
                                {
                                    //-Start Check the Acknowledgement user is from 'TO' field
                                    for (int iDataRow = 0; iDataRow < oDataRowAckMethodTo.Length; iDataRow++)
                                    {
                                        oUtility.GetUserOrigin(oDataRowAckMethodTo[iDataRow]["USER_ID"].ToString(), ref iOrderID, ref sEmpName, ref sMobileNumber);
                                        if (iOrderID == iUserOrgID)
                                        {
                                            bIsValid = true;
                                            break;
                                        }
                                    }
                                    //--End Check the Acknowledgement user is from 'TO' field
                                }
                            }
                        }
                        //--End Check the transmittal type configuration
                    }

                    // check user can or not acknowledge
                    if (bAllowTransOnlyToRecipient)
                    {
                        if (!bIsValid)
                        {
                            //--Validation - Unable to acknowledge your transmittal please contact transmittal author
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 113));
                            bValidate = false;
                        }

                        //-if the loggin user is the same as to released user org then unable to acknowledge 
                        oUtility.GetUserOrigin(sReleasedBy, ref iReleasedUserOrgID, ref sReleasedEmpName, ref sReleasedMobileNumber);
                        // A user from the same origin as the releasing user is rejected even when
                        // listed as a TO recipient. For example, release and login both with
                        // origin 5 gives message 115.
                        if (iReleasedUserOrgID == iUserOrgID)
                        {
                            //--Validation - Unable to acknowledge your transmittal
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 115));
                            bValidate = false;
                        }
                    }
                }
                //-End - Validation for Transmittal Type - Use interface to your distribution and comments

                if (bValidate)
                {
                    roFunctionReturn = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception oExc)
            {
                // Exceptions, such as a missing recipient table or a failed Convert.ToDateTime,
                // become message 1 with the exception text, and the method returns Failure.
                oMessageParameters = new List<string> { oExc.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oMessageParameters));
            }
            finally
            {
                // Runs on the early returns too, so the end of the diagnosis is always recorded.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiagnostics = null;
                oDBManager = null;

                oSecurity = null;
                oDSTransmittal = null;
                oDSMembers = null;
                oParameters = null;
                oMessageParameters = null;
            }
            return roFunctionReturn;
        }
        #endregion
    }
}
