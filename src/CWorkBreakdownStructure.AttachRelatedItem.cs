/*
 * Attaches related items (documents, WBS tasks, worksheets, forms or users) to a WBS task in one
 * unit of work. The input DataSet carries the task in INPUT_MAIN and the items in
 * INPUT_TASK_RELATED_ITEMS_CREATE. After validation, the method reads the task row and each item's
 * revision and progress, and queues one WBS_OBJECTS statement per item together with three
 * template-update statements. A transaction begins only after all these reads succeed. Inside it,
 * the queued SQL, the template item details, the transmittal queue and work status of document
 * items, the task's SET fields and the completion of document-linked tasks are written in that
 * order. The finally block commits when every step reported Success and otherwise rolls the
 * transaction back.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Error = Wrench_Shared.CEnumerator.Task.Error;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;

using System.Linq;

namespace PelvaNix
{
    #region WBS Logic
   public partial class CWorkBreakdownStructure 
    {
        #region "Attach Related Item"
        /// <summary>
        /// Returns Success only when every read, write and the commit succeed. Every other exit
        /// returns Failure. Most of them first add a message to moBaton.Messages. The validator
        /// exits, a failed transaction start, a transmittal Failure and a failed document-task
        /// completion return without adding one here. A failed commit is logged rather than added
        /// as a message.
        /// </summary>
        private ReturnCode AttachRelatedItem(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

			CDBManager oDBManager;

			CTools oTools;
            CTransmittal oTransmittal;

            // eTransactionReturnCode stays ResultsNotFound until the transaction is begun. The
            // finally block commits or rolls back only when it holds Success, so exits before the
            // transaction starts leave nothing to close.
            ReturnCode eReturnCode = ReturnCode.Failure, eTransactionReturnCode = ReturnCode.ResultsNotFound, enmReturnCode = ReturnCode.Failure;
			Objects eObjects = Objects.Unknown;

			DataSet oDataset = null, oDsCreate = null, oDsExistingItems = null, oDsWorkAutomation = null;
			DataRow row = null; 
			string SQL = string.Empty, assign_string = string.Empty;

			List<string> lstQueryRepo = null; List<string> oParameters = null;
            List<Wrench_DataContract.Utilities.SQL> objSQLs = null;
            decimal WorkProgress = -1;
			// iDocCreated is reused: in the first loop it receives an item's revision number, and
			// in the second loop a document's TRANSMITTAL_NEEDED flag.
			int iObjectType = -1, iLinkType = -1, dTaskID = -1, iTaskRevNo = -1, iObjectID = -1, iDocCreated=-1, iWFRunId = -1, iGENORevNo = -1;
            decimal dCorrID = -1;
			// Once set to true, bIsFalg, bIsTask and bRunSQl are never cleared. They record
			// whether any row had a baseline-revision link, a DOCUMENT object or a workflow run.
			bool bIsFalg = false, bIsTask = false, bRunSQl = false;
            int iErrCountBeforeCall = -1, iErrCountAfterCall = -1, iErrorDifference;

            oDBManager = new CDBManager(ref moBaton);
			oTools = new CTools(ref moBaton);
            oTransmittal = new CTransmittal(ref moBaton);

            try
			{
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionStart);

				// Tables are looked up by name. A DataSet with two or more tables but no
				// INPUT_MAIN or INPUT_TASK_RELATED_ITEMS_CREATE makes the indexer return null and
				// throw, and the catch reports that as an unexpected error.
				if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count < 1)
				{

					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Error.UserWarning), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
					return eReturnCode;
				}

				#region Validate Input

				// Both validators must return Success. If either fails, the call ends with Failure
				// before the task is read.
				if (ValidateDataAttachRelatedItem(oDsInput) != ReturnCode.Success)
					return eReturnCode;

                if (ValidateAttachRelatedItem(oDsInput) != ReturnCode.Success)
                    return eReturnCode;

                #endregion

                #region "Fetch Task Details"
                // A TASK_ID that is not an integer leaves dTaskID at 0, and that 0 is what gets
                // queried and written below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out dTaskID);
				
				lstQueryRepo = new List<string>();
                objSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                
                oParameters = new List<string>();
				oParameters.Add(dTaskID.ToString());

                // The column list given to FilterFields names the four task columns used later.
                // TASK_REVNO goes into every WBS_OBJECTS row, and the other three drive the
                // DOC_CREATED_ON and STATUS_UPDATE_METHOD updates after the loops.
                objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 4), "TASK_REVNO,DOC_CREATED_ON,IS_DOCUMENTTASK,STATUS_UPDATE_METHOD"),
                    Parameter = oParameters
                });
                oDataset = oDBManager.GetData(objSQLs);

				// A null result, or one with no tables, is treated as a database error. A table
				// with no rows means the task does not exist.
				if (oDataset == null || oDataset.Tables.Count == 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
					return eReturnCode;
				}

				lstQueryRepo = new List<string>();
				// Task Does not Exist
				if (oDataset.Tables[0].Rows.Count == 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Error.TaskDoesNotExist), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
					return eReturnCode;
				}

				// The task's revision is read once and written into every WBS_OBJECTS row built
				// below.
				int.TryParse(oDataset.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevNo);

                #endregion

                #region Prepare Transaction
                // First pass over the items. For each one it reads revision and progress, queues
                // its WBS_OBJECTS statement and looks for a workflow run. Nothing is written yet,
                // so an error here returns before any transaction exists.
                for (int i=0; i<oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count; i++){

					// Reset for each row. For document rows the GENO_KEY parse overwrites it, and
					// a missing or non-numeric key gives 0.
					iGENORevNo = -1;

					int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_TYPE"].ToString(), out iObjectType);
					int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["LINK_TYPE"].ToString(), out iLinkType);

					// This flag is sticky. Example: with rows linked as Task and then
					// Basline_Revision, bIsFalg becomes true at the second row and stays true.
					if (iLinkType == (int)(LinkType.Basline_Revision)) {
						bIsFalg = true;
					}

					// OBJECT_TYPE is cast to the enum without a range check. A value that matches
					// no case below goes straight to building its WBS_OBJECTS row.
					eObjects = (Objects)iObjectType;

					switch (eObjects)
					{
						case Objects.DOCUMENT:

							#region Sync Document

							oDsCreate = new DataSet();
							// Records that a document was attached. Together with bIsFalg, this
							// gates the DOC_CREATED_ON update after the loops.
							bIsTask = true;

							oParameters = new List<string>();
                            objSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                            oParameters.Add(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString());
                            // Reads the document's internal revision, completion percentage and
                            // GENO_KEY. The percentage becomes this row's PERCENTAGE_PROGRESS
                            // unless the link type is Task.
                            objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Doc, (int)SQLDocument.GetDoc), "INT_REV_NO,PERCENTAGE_COMPLETED_DOC,GENO_KEY"),
                                Parameter = oParameters
                            });
                            oDsCreate = oDBManager.GetData(objSQLs);
                           

							if (oDsCreate == null || oDsCreate.Tables.Count < 1 || oDsCreate.Tables[0].Rows.Count < 1)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Doc, (int)Error.NoDocument), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
								return eReturnCode;
							}
							int.TryParse(oDsCreate.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iDocCreated);

							decimal.TryParse(oDsCreate.Tables[0].Rows[0]["PERCENTAGE_COMPLETED_DOC"].ToString(), out WorkProgress);
							int.TryParse(oDsCreate.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGENORevNo);

							// For a baseline-revision link, the document's GENO_KEY is counted in
							// DP_LEVEL_DOC with GENO_CORRES = 1. Only when such rows exist is a
							// correspondence looked up and queued for attachment.
							if(iLinkType == Convert.ToInt32(LinkType.Basline_Revision))
							{
								oDsExistingItems = null;
								CSQLManager.MakeParm(ref oDsExistingItems, "GENO_KEY", (int)DBManager.DataTypes.DbDataTypeInt, iGENORevNo.ToString(), DBManager.DBOperators.DbOperatorEquals);
								CSQLManager.MakeParm(ref oDsExistingItems, "GENO_CORRES", (int)DBManager.DataTypes.DbDataTypeInt, "1", DBManager.DBOperators.DbOperatorEquals);
								if (oDBManager.GetRowCount("DP_LEVEL_DOC", "GENO_CORRES", oDsExistingItems) > 0)
								{
									oDsExistingItems = null;
									CSQLManager.MakeParm(ref oDsExistingItems, "IDOC_ID", (int)DBManager.DataTypes.DbDataTypeInt, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString(), DBManager.DBOperators.DbOperatorEquals);
									// The correspondence is found by IDOC_ID equal to the item's
									// OBJECT_ID. A failed lookup or a CORR_ID of 0 or less
									// attaches nothing. Otherwise oDsInput must contain an
									// ATTACH_CORRESPONDENCE table for the Select below.
									if ((oDBManager.GetFieldValue("DOC_CORRESPONDENCE", "CORR_ID", ref dCorrID, oDsExistingItems) == ReturnCode.Success) && dCorrID > 0)
									{
										// has correspondence - attach correspondence
										if (oDsInput.Tables["ATTACH_CORRESPONDENCE"].Select("CORR_ID = " + dCorrID).Length == 0)
										{
											// Reached only when ATTACH_CORRESPONDENCE has no row
											// with this CORR_ID, so documents that share a
											// correspondence add it once. The row goes into the
											// caller's DataSet and takes PROCESS_ID from
											// INPUT_MAIN.
											row = oDsInput.Tables["ATTACH_CORRESPONDENCE"].NewRow();
											row["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
											row["CORR_ID"] = dCorrID;
											row["GROUP_CAPTION"] = "";
											oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Add(row);
										}
									}
								}
							}

							#endregion

							break;

						case Objects.WBSTask:

							#region Sync Task
							oDsCreate = new DataSet(); 
							oParameters = new List<string>();
                            objSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                            oParameters.Add(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString());
                            // Uses the same task query as the main task, filtered to the related
                            // task's TASK_REVNO and PERCENT_COMPLETED.
                            objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, 4), "TASK_REVNO,PERCENT_COMPLETED"),
                                Parameter = oParameters
                            });
                            oDsCreate = oDBManager.GetData(objSQLs);

							if (oDsCreate == null || oDsCreate.Tables.Count < 1 || oDsCreate.Tables[0].Rows.Count < 1)
							{
								// ErrorMsg: Task Does not Exist
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Error.TaskDoesNotExist), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
								return eReturnCode;
							}

							int.TryParse(oDsCreate.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iDocCreated);

							decimal.TryParse(oDsCreate.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out WorkProgress);
							#endregion
							
							break;
                        case Objects.Worksheet:
                            oDsCreate = null; oParameters = new List<string>();
                            oParameters.Add(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString());
                            // Unlike the document and task cases, GetSQL merges the parameters
                            // into the SQL text. The result goes to the GetData overload that
                            // takes a single query string.
                            oDsCreate = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WorkSheet, (int)SQLWorkSheet.GetDocumentDetail, oParameters), "INT_REV_NO,PERCENT_COMPLETED"), false);

                            if (oDsCreate == null || oDsCreate.Tables.Count < 1 || oDsCreate.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkSheet, (int)Error.WorksheetDoesNotExist), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                                return eReturnCode;
                            }

                            int.TryParse(oDsCreate.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iDocCreated);

                            decimal.TryParse(oDsCreate.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out WorkProgress);

                            break;

                        case Objects.Form:
                            oDsCreate = new DataSet(); oParameters = new List<string>();
                            oParameters.Add(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString());
                            oDsCreate = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Forms, (int)SQLForms.GetFormDetail, oParameters), "INT_REV_NO,PERCENT_COMPLETED"), false);

                            if (oDsCreate == null || oDsCreate.Tables.Count < 1 || oDsCreate.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Forms, (int)Error.FormDoesNotExist), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                                return eReturnCode;
                            }

                            int.TryParse(oDsCreate.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iDocCreated);

                            decimal.TryParse(oDsCreate.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out WorkProgress);

                            break;

                        case Objects.User:
                            // A user has no revision or progress of its own, so both are 0. The
                            // row still takes the input WEIGHTAGE unless it is linked as Task.
                            iDocCreated = 0;
                            WorkProgress = 0;
                            break;
                    }
					// Reset to null so MakeParm starts a fresh parameter set. This keeps columns
					// from the fetch above or the previous row out of this statement.
					oDsCreate = null;
					CSQLManager.MakeParm(ref oDsCreate, "TASK_ID", (int)DBManager.DataTypes.DbDataTypeInt, dTaskID.ToString(), DBManager.DBOperators.DbOperatorEquals);
					CSQLManager.MakeParm(ref oDsCreate, "TASK_REV_NO", (int)DBManager.DataTypes.DbDataTypeInt, iTaskRevNo.ToString(), DBManager.DBOperators.DbOperatorEquals);
					CSQLManager.MakeParm(ref oDsCreate, "LINK_TYPE", (int)DBManager.DataTypes.DbDataTypeInt, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["LINK_TYPE"].ToString(), DBManager.DBOperators.DbOperatorEquals);
					CSQLManager.MakeParm(ref oDsCreate, "OBJECT_ID", (int)DBManager.DataTypes.DbDataTypeInt, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString(), DBManager.DBOperators.DbOperatorEquals);
					CSQLManager.MakeParm(ref oDsCreate, "OBJECT_TYPE", (int)DBManager.DataTypes.DbDataTypeInt, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_TYPE"].ToString(), DBManager.DBOperators.DbOperatorEquals);

					// Task links carry zero weight and zero progress, while any other link takes
					// the fetched progress and the caller's WEIGHTAGE. Example: a document at 40
					// percent with WEIGHTAGE 25 yields PERCENTAGE_PROGRESS 40 and WEIGHTAGE 25.
					// The same document linked as Task yields 0 and 0.
					if (iLinkType == Convert.ToInt32(LinkType.Task))
					{
						CSQLManager.MakeParm(ref oDsCreate, "WEIGHTAGE", (int)DBManager.DataTypes.DbDataTypeDecimal, "0", DBManager.DBOperators.DbOperatorEquals);
						CSQLManager.MakeParm(ref oDsCreate, "PERCENTAGE_PROGRESS", (int)DBManager.DataTypes.DbDataTypeDecimal, "0", DBManager.DBOperators.DbOperatorEquals);
					}
					else
					{
						CSQLManager.MakeParm(ref oDsCreate, "PERCENTAGE_PROGRESS", (int)DBManager.DataTypes.DbDataTypeDecimal, WorkProgress.ToString(), DBManager.DBOperators.DbOperatorEquals);
						CSQLManager.MakeParm(ref oDsCreate, "WEIGHTAGE", (int)DBManager.DataTypes.DbDataTypeDecimal, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["WEIGHTAGE"].ToString(), DBManager.DBOperators.DbOperatorEquals);
					}
					CSQLManager.MakeParm(ref oDsCreate, "WORK_PERCENT", (int)DBManager.DataTypes.DbDataTypeInt, "0", DBManager.DBOperators.DbOperatorEquals);
					CSQLManager.MakeParm(ref oDsCreate, "LAST_EDITED_BY", (int)DBManager.DataTypes.DbDataTypeText, moBaton.msLoginName, DBManager.DBOperators.DbOperatorEquals);
					// The edit time is taken without the client time zone, unlike the
					// DOC_CREATED_ON value set later.
					CSQLManager.MakeParm(ref oDsCreate, "LAST_EDITED_ON", (int)DBManager.DataTypes.DbDataTypeDateTime, oTools.GetDate(TimeAccuracy.EndOfSeconds), DBManager.DBOperators.DbOperatorEquals);

					// This statement is only queued here. All WBS_OBJECTS statements run together
					// with the template updates once the transaction has begun.
					lstQueryRepo.Add(CSQLManager.GetSQL("WBS_OBJECTS", oDsCreate));

					oDsExistingItems = null;
					CSQLManager.MakeParm(ref oDsExistingItems, "OBJECT_ID", (int)DBManager.DataTypes.DbDataTypeInt, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString(), DBManager.DBOperators.DbOperatorEquals);
					// WF_RUN identifies objects by a text type code from GetObjectTypeCode, not by
					// the integer OBJECT_TYPE stored in WBS_OBJECTS.
					CSQLManager.MakeParm(ref oDsExistingItems, "OBJECT_TYPE", (int)DBManager.DataTypes.DbDataTypeText, CSQLManager.GetObjectTypeCode(eObjects,Modules.WorkFlow), DBManager.DBOperators.DbOperatorEquals);
                    // Because && short-circuits, GetFieldValue runs only when a run row exists. If
                    // the row exists but its RUN_ID cannot be read, the call aborts with NoMDWKey.
                    if (oDBManager.GetRowCount("WF_RUN", "RUN_ID", oDsExistingItems) > 0 && (oDBManager.GetFieldValue("WF_RUN", "RUN_ID", ref iWFRunId, oDsExistingItems) == ReturnCode.Failure))
                    {
                        // ErrorMsg: Unable to fetch WFMDWKEY
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Error.NoMDWKey), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                    // iWFRunId is not reset between rows. Once any item yields a positive run id,
                    // bRunSQl stays true, and the template item details are later updated instead
                    // of inserted.
                    if (iWFRunId > 0)
                    {
                        bRunSQl = true;
                    }
                }
				#endregion

				// The three template updates are appended after all WBS_OBJECTS statements, and
				// each takes only the task id.
				oParameters = new List<string>();
                oParameters.Add(dTaskID.ToString());

                lstQueryRepo.Add(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateTaskTemplateForAllProcesses, oParameters));
                lstQueryRepo.Add(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateTaskTemplateForAllWFActivities, oParameters));
                lstQueryRepo.Add(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateTaskTemplateForAllWFItems, oParameters));

                // The transaction starts here, after all reads. A start that reports Failure
                // returns with nothing to undo. From this point, any early return leaves
                // eReturnCode at Failure, so the finally block rolls back.
                eTransactionReturnCode = oDBManager.DBTransaction(DBManager.DBTransactionCode.DbTransactionBegin);
				if (eTransactionReturnCode == ReturnCode.Failure)
					return eReturnCode;

				// Runs every queued WBS_OBJECTS statement, then the three template updates, in
				// list order.
				if (oDBManager.ExecuteSQL(lstQueryRepo) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                    return eReturnCode;
                }

                // Chooses update or insert of the template item details depending on whether any
                // item was found in WF_RUN. Both statements take only the task id.
                if (bRunSQl)
                {
                    oParameters = new List<string>();
                    oParameters.Add(dTaskID.ToString());

                    lstQueryRepo = new List<string>();

                    objSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                    objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateTaskTemplateItemDetails),
                        Parameter = oParameters
                    });
                    if (oDBManager.ExecuteSQL(objSQLs) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                }
                else
                {
                    oParameters = new List<string>();
                    oParameters.Add(dTaskID.ToString());

                    lstQueryRepo = new List<string>();

                    objSQLs = new List<Wrench_DataContract.Utilities.SQL>();

                    objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.Task, (int)SQLTask.InsertIntoTaskTemplateItemDetails),
                        Parameter = oParameters
                    });
                    if (oDBManager.ExecuteSQL(objSQLs) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                }

                #region Manage Transmittal
                // Second pass, inside the transaction. Only DOCUMENT items are processed further,
                // for transmittal queueing, baseline properties and work status.
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count; i++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_ID"].ToString(), out iObjectID);

                    // The test compares text, not numbers. An OBJECT_TYPE of "03" was parsed as 3
                    // in the first pass but does not match here.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["OBJECT_TYPE"].ToString().Equals(((int)Objects.DOCUMENT).ToString()))
                    {
                        #region Manage Trn Queues for Documents
                        oDsWorkAutomation = new DataSet();
                        oParameters = new List<string>();
                        objSQLs = new List<Wrench_DataContract.Utilities.SQL>();

                        oParameters.Add(iObjectID.ToString());

                        // Reads only the document's TRANSMITTAL_NEEDED flag, using the same
                        // document query as the first pass.
                        assign_string = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Doc, (int)SQLDocument.GetDoc), "TRANSMITTAL_NEEDED");

                        objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = assign_string ,
                            Parameter = oParameters
                        });
                        oDsWorkAutomation = oDBManager.GetData(objSQLs);

                        // The document was found in the first pass, but a missing row here still
                        // aborts and rolls back.
                        if (oDsWorkAutomation == null || oDsWorkAutomation.Tables.Count < 1 || oDsWorkAutomation.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Doc, (int)Error.NoDocument), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                            return eReturnCode;
                        }

                        int.TryParse(oDsWorkAutomation.Tables[0].Rows[0]["TRANSMITTAL_NEEDED"].ToString(), out iDocCreated);
                        // Cleared for each document so the ExecuteSQL below runs only this
                        // document's work-status update.
                        lstQueryRepo = new List<string>();

                        // Only documents flagged as needing a transmittal are queued against this
                        // task.
                        if (iDocCreated == (int)FlagStatus.Yes)
                        {
                            // Snapshot of the message count, so any messages the transmittal call
                            // adds can be removed afterwards.
                            iErrCountBeforeCall = moBaton.Messages.Count;
                            enmReturnCode = oTransmittal.ManageTransmitalQueue(dTaskID, iObjectID, Objects.WBSTask);
                            // Failure aborts the whole attach and rolls back. ResultsNotFound is
                            // tolerated, and any other code lets processing continue unchanged.
                            if (enmReturnCode == ReturnCode.Failure)
                            {
                                return eReturnCode;
                            }
                            if (enmReturnCode == ReturnCode.ResultsNotFound)
                            {
                                //Dont show these messages to user on document link to a task
                                iErrCountAfterCall = moBaton.Messages.Count;
                                iErrorDifference = iErrCountAfterCall - iErrCountBeforeCall;
                                // Removes the messages that ManageTransmitalQueue added by
                                // deleting at the snapshot index again and again. Example: 3
                                // messages before and 5 after gives a difference of 2, so
                                // RemoveAt(3) runs twice.
                                for (int count = 0; count < iErrorDifference; count++)
                                {
                                    moBaton.Messages.RemoveAt(iErrCountBeforeCall);
                                }

                            }

                        }
                        #endregion

                        // LINK_TYPE is parsed again because iLinkType still holds the value from
                        // the last row of the first pass.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows[i]["LINK_TYPE"].ToString(), out iLinkType);
                        if (iLinkType == (int)(LinkType.Basline_Revision))
                        {
                            // For baseline-revision links, this runs before the document's work
                            // status is updated.
                            ResolveTaskDocProperties(dTaskID, iObjectID, Objects.WBSTask);
                        }

                        oParameters = new List<string>();

                        oParameters.Add(iObjectID.ToString());
                        
                        // UpdateWorkStatus is keyed by the document id, not the task id.
                        lstQueryRepo.Add(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateWorkStatus, oParameters));
                        if (oDBManager.ExecuteSQL(lstQueryRepo) != ReturnCode.Success)
                        {
                            // ErrorMsg: Unable to Update Task Status.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                            return eReturnCode;
                        }
                    }
                }
                #endregion

                #region Update DB_Task-DocCreatedON
                // DOC_CREATED_ON is set only when all of these hold: IS_DOCUMENTTASK is 1,
                // DOC_CREATED_ON is still null, the items included at least one document, and at
                // least one item had a baseline-revision link. The document and the
                // baseline-revision link may be different rows. The length check keeps int.Parse
                // away from an empty value, but a non-numeric value throws and is caught below.
                if (oDataset.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString().Length > 0 &&
                     int.Parse(oDataset.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString()) == 1 &&
                   oDataset.Tables[0].Rows[0]["DOC_CREATED_ON"] == System.DBNull.Value && bIsTask && bIsFalg)
                {

                    oDsCreate = new DataSet();
                    CSQLManager.MakeParm(ref oDsCreate, "DOC_CREATED_ON", (int)DBManager.DataTypes.DbDataTypeDateTime, oTools.GetDate(TimeAccuracy.EndOfSeconds, bClientTimeZone: true), DBManager.DBOperators.DbOperatorEquals);
                    // Only a SET fragment is built here, using client time. It is written together
                    // with any status-method change in a single UpdateTask statement.
                    SQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCreate);
                }
                #endregion

                #region Update DB_Task-Status_Update_Method
                // Decides using the task values read before the loops, not values changed by the
                // writes above. The length check guards int.Parse against an empty value.
                if (oDataset.Tables[0].Rows[0]["STATUS_UPDATE_METHOD"].ToString().Length > 0 && int.Parse(oDataset.Tables[0].Rows[0]["STATUS_UPDATE_METHOD"].ToString()) == (int)StatusUpdateMethod.Manual)
                {
                    lstQueryRepo = new List<string>();

                    objSQLs = new List<Wrench_DataContract.Utilities.SQL>();

                    oParameters = new List<string>();
                    oParameters.Add(dTaskID.ToString());
                    objSQLs.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.GetTask), "WF_TEAM_ID,STATUS"),
                        Parameter = oParameters
                    });
                    // Reads the task's WF_TEAM_ID and STATUS inside the transaction. A result with
                    // no tables is a database error, while an empty table leaves the update method
                    // unchanged.
                    oDsExistingItems = oDBManager.GetData(objSQLs);

                    if (oDsExistingItems == null || oDsExistingItems.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                        return eReturnCode;
                    }

                    // If any row has a positive WF_TEAM_ID, STATUS_UPDATE_METHOD is set to the
                    // integer value of FlagStatus.Yes.
                    if (oDsExistingItems.Tables[0].Select("WF_TEAM_ID > 0").Length != 0)
                    {

                        oDsCreate = new DataSet();
                        CSQLManager.MakeParm(ref oDsCreate, "STATUS_UPDATE_METHOD", (int)DBManager.DataTypes.DbDataTypeInt, ((int)(FlagStatus.Yes)).ToString(), DBManager.DBOperators.DbOperatorEquals);

                        // Fragments are joined with a comma. Example: when both updates are due,
                        // SQL becomes the DOC_CREATED_ON fragment, a comma, then the
                        // STATUS_UPDATE_METHOD fragment.
                        if (SQL.Length > 0)
                        {
                            SQL = SQL + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCreate);
                        }
                        else
                        {
                            SQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCreate);
                        }
                    }

                }
                #endregion

                #region Update DB_Task
                // An empty SQL means neither condition held, so the task row is not updated.
                if (SQL.Length > 0)
                {
                    lstQueryRepo = new List<string>();
                    oParameters = new List<string>();

                    // The SET text and the task id are the two parameters of UpdateTask, in that
                    // order.
                    oParameters.Add(SQL);
                    oParameters.Add(dTaskID.ToString());
                    lstQueryRepo.Add(CSQLManager.GetSQL(Modules.Task, (int)SQLTask.UpdateTask, oParameters));

                    if (oDBManager.ExecuteSQL(lstQueryRepo) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicLayer, (int)Error.DatabaseAPIError), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
                        return eReturnCode;
                    }
                }
                #endregion

                #region Update Complete Document Task

                // Runs inside the same transaction. Any result other than Success returns Failure
                // and rolls the transaction back.
                if(CompleteDocumentLinkedTask(dTaskID) != ReturnCode.Success)
                    return eReturnCode;

                #endregion

               

                // No path in this method sets Warning, so reaching this point always yields
                // Success, which the finally block turns into a commit.
                if (eReturnCode != ReturnCode.Warning)
					eReturnCode = ReturnCode.Success;
			}
			catch (Exception err)
			{
				// An exception thrown after the transaction began leaves eReturnCode at Failure,
				// so the finally block rolls back.
				oParameters = new List<string>();
				oParameters.Add(err.Message);

				// ErrorMsg: Unexpected Error '%1'
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Error.UnexpectedError, oParameters), string.Empty, -1, -1, string.Empty, (int)MessageType.User, null, MessageType.User, null, ReturnCode.Failure);
			}
			finally
			{

				// The transaction is committed only when every step succeeded and the transaction
				// was begun; otherwise it is rolled back if it was begun. eTransactionReturnCode
				// is reset first, which marks the transaction closed whether or not the commit
				// works.
				if (eReturnCode == ReturnCode.Success)
				{
					// Manage Transaction
					if (eTransactionReturnCode == ReturnCode.Success)
					{
						eTransactionReturnCode = ReturnCode.ResultsNotFound;
						if (oDBManager.DBTransaction(DBManager.DBTransactionCode.DbTransactionCommit) != ReturnCode.Success)
						{
							// A failed commit is logged and turns the result into Failure. The
							// success path returns only after the finally block, so the caller
							// sees that Failure.
							oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" + " Transaction Commit Failed");
							eReturnCode = ReturnCode.Failure;
						}
					}
				}
				else
				{
					if (eTransactionReturnCode == ReturnCode.Success)
					{
						eTransactionReturnCode = ReturnCode.ResultsNotFound;
						if (oDBManager.DBTransaction(DBManager.DBTransactionCode.DbTransactionRollBack) != ReturnCode.Success)
						{
							// A failed rollback is also logged. The result is already Failure on
							// this path, so the assignment only restates it.
							oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" + " Transaction Rollback Failed");
							eReturnCode = ReturnCode.Failure;
						}
					}
				}
				// Diagnostics are closed on every exit, including early returns and exceptions.
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEnd);
				oDiagnostics = null;
				oDBManager = null;
				oTools = null;
				oDsWorkAutomation = null;
				oDsExistingItems = null;
				oDsCreate = null;
				oParameters = null;
				lstQueryRepo = null;
                oTransmittal = null;
                oDataset = null;
                objSQLs = null;
                assign_string = null;
            }

            return eReturnCode;
		}
        #endregion
    }
    #endregion
}
