/*
 * Builds and checks the input for two task operations in a work breakdown structure: moving a task
 * to a new position and changing its level. Each GetSchema method returns an empty one-table
 * "INPUT_MAIN" DataSet with Int32 columns and PROCESS_ID as its key. Each ValidateData method
 * checks that a filled DataSet has the mandatory and numeric columns it needs.
 * ValidateChangeTaskPosition then reads the task, its lock state and the SLNO range from the
 * database to decide whether the move is allowed. Problems are reported as CMessage entries on
 * moBaton.Messages, and each method returns Unsuccessful unless every check passes.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{
		/// <summary>
		/// Returns the input layout for a position change: one INPUT_MAIN table keyed on
		/// PROCESS_ID, so a filled table can hold each PROCESS_ID at most once.
		/// </summary>
		private DataSet GetSchemaChangeTaskPosition()
		{

			CDiagnostics oObjDia = new CDiagnostics(ref this.moBaton);
			DataSet dsInput = null;
			DataTable dtRecord = null;
			try
			{
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enters);

				CTools oObjTool = new CTools(ref this.moBaton);

				dsInput = new DataSet();
				dtRecord = new DataTable();
				dtRecord.TableName = "INPUT_MAIN";
				oObjTool.AddInputDataColumn(ref dtRecord, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int32, true, true, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "TASK_ID", CEnumerator.DBManager.DataTypes.Int32, false, false, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "MOVEUP_DOWN", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "CHECK_IN_REQUIRED", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);

                // The table must be added to the DataSet before the next line, because that line
                // finds it by name through dsInput.Tables["INPUT_MAIN"].
                dsInput.Tables.Add(dtRecord);
				//Define the Unique key as the Primary Key
				dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				// There is no catch here, so a failure while building columns reaches the caller,
				// and the Leaves trace is still written on the way out.
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaves);

				oObjDia = null;
				dtRecord = null;
			}
			return dsInput;
		}

		/// <summary>
		/// Returns Successfull only when oDsInput is not null and CTools.ValidateInputDataTable
		/// accepts INPUT_MAIN. A null DataSet gives Unsuccessful without adding any message.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataChangeTaskPosition(DataSet oDsInput)
		{
			CDiagnostics oObjDia = new CDiagnostics(ref this.moBaton);
			CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Unsuccessful;
			List<string> MessageLabels = null;
			List<CMessage> loMessages = null;

			string sTableName = string.Empty;
			string sMandatory = string.Empty;
			string sNumeric = string.Empty;

			try
			{
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enters);

				if (oDsInput != null)
				{
					loMessages = new List<CMessage>();
					
                    //Check if the dataset has any table available or not
					if (oDsInput.Tables.Count < 1)
					{
						//No input table found
						loMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 24));
					}

					// Validation goes on even when the no-table message was added above, so both
					// that message and any found by ValidateInputDataTable are reported together.
					CTools oObjTools = new CTools(ref this.moBaton);
					sTableName = "INPUT_MAIN";
					// CHECK_IN_REQUIRED must be present but is not in the numeric list, so a
					// non-numeric value passes here. ValidateChangeTaskPosition later reads such a
					// value as 0.
					sMandatory = "PROCESS_ID,TASK_ID,MOVEUP_DOWN,CHECK_IN_REQUIRED";
					sNumeric = "PROCESS_ID,TASK_ID,MOVEUP_DOWN";

					if (oObjTools.ValidateInputDataTable(CEnumerator.Modules.WorkBreakdownStructure, ref loMessages, ref oDsInput, sTableName, sMandatory, sNumeric))
					{
						enmReturnCode = CEnumerator.ReturnCode.Successfull;
					}
				}
			}
			catch (Exception ex)
			{
				// The exception text becomes the label of message 1, and the result stays
				// Unsuccessful.
				MessageLabels = new List<string>();
				MessageLabels.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, MessageLabels));
			}
			finally
			{
				// Collected messages are copied to the baton in finally, so they are kept even
				// when an exception cut validation short.
				if (loMessages != null && loMessages.Count > 0)
				{
					moBaton.Messages.AddRange(loMessages);
				}
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaves);

				oObjDia = null;
				loMessages = null;
				MessageLabels = null;
			}
			return enmReturnCode;
		}

        /// <summary>
        /// Checks whether the task in row 0 of INPUT_MAIN may be moved. Missing input, a missing
        /// task and a failed View security check stop the method at once. Lock and boundary
        /// failures only clear iResult, so several of their messages can be reported in one call.
        /// </summary>
        private CEnumerator.ReturnCode ValidateChangeTaskPosition(DataSet oDsInput)
        {
            CDiagnostics oObjDia = new CDiagnostics(ref this.moBaton);

            CDBManager oObjDBManager = null;
            CSecurity oObjCSecurity = null;

            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Unsuccessful;
            DataSet dsTask = null;
            DataSet dsParam = null;
            DataSet dsUserParms = null;
            DataSet dsParentData = null;

            List<string> sParms = null;
            List<string> MessageLabels = null;

            bool iResult = true;
            int iTaskID = -1;
            int iWBSID = -1;
            int iParentID = -1;
            int iSLNo = -1;
            int iMinSLNo = -1;
            int iMaxSLNo = -1;
            int iIsLocked = -1;
            int iCheckInRequired = -1;
            string sLockedBy = string.Empty;
            string sLockedByName = string.Empty;

            try
            {
                oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enters);

                // Only the first row is used. Message 2 covers a missing DataSet, a missing table,
                // an empty table or a TASK_ID that is not an integer.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID) == false)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 2));
                    return enmReturnCode;
                }

                // If CHECK_IN_REQUIRED is empty or not numeric, TryParse sets it to 0, which takes
                // the "check-in not required" path in the lock check below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"].ToString(), out iCheckInRequired);
                oObjDBManager = new CDBManager(ref this.moBaton);
                oObjCSecurity = new CSecurity(ref this.moBaton);
                sParms = new List<string>();

                sParms.Add(iTaskID.ToString());
                // SQL 4 is run with the task id, and its result is limited to PARENT_ID, SLNO and
                // WBS_ID.
                dsTask = oObjDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 4, sParms), "PARENT_ID,SLNO,WBS_ID"), false);
                // No result set at all gives Diagnostics message 26. A result set with no rows
                // means the task was not found and gives message 499.
                if (dsTask == null || dsTask.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Diagnostics, 26));
                    return enmReturnCode;
                }

                if (dsTask.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 499));
                    iResult = false;
                    return enmReturnCode;
                }

				// A failed TryParse sets its out value to 0, not to the -1 it started with. For
				// example, a DBNull WBS_ID leaves iWBSID at 0.
				int.TryParse(dsTask.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSID);
                int.TryParse(dsTask.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentID);
                int.TryParse(dsTask.Tables[0].Rows[0]["SLNO"].ToString(), out iSLNo);
				
				// When View access is not Allow, the method returns Unsuccessful without adding a
				// message here.
				if (oObjCSecurity.CheckSecurity(CEnumerator.Objects.WorkBreakdownStructure, iWBSID, CEnumerator.WorkBreakdownStructure.Security.View, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
				{
					iResult = false;
					return enmReturnCode;
				}

				// Now find the Lock status of the task
				sParms = new List<string>();
                sParms.Add(iWBSID.ToString());
                dsParam = new DataSet();
                // SQL 1 is keyed by the WBS id, so the lock state read here belongs to the whole
                // structure, not to the single task.
                dsParam = oObjDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 1, sParms), "IS_LOCKED, LOCKED_BY"), false);

                // Check the Status
                if (dsParam != null && dsParam.Tables.Count > 0 && dsParam.Tables[0].Rows.Count > 0)
                {
                    // When no lock row comes back, this block is skipped and the structure counts
                    // as unlocked.
                    int.TryParse(dsParam.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out iIsLocked);
                    sLockedBy = dsParam.Tables[0].Rows[0]["LOCKED_BY"].ToString();
                    // If check-in is required, a lock blocks the move only when someone else holds
                    // it (message 627). If check-in is not required, any lock blocks it, even one
                    // held by the current user (message 628).
                    if (iIsLocked == 1)
                    {
                        // The Object is Locked
                        if (iCheckInRequired == 1)
                        {
                            // Only the stored locker name is upper-cased. msLoginName is compared
                            // exactly as it is stored.
                            if (sLockedBy.ToUpper() != this.moBaton.msLoginName)
                            {
                                dsUserParms = null;
                                // Builds a LOGIN_NAME = locker filter and reads
                                // USER_MSTR.USER_NAME, so the message names the person who holds
                                // the lock.
                                CSQLManager.MakeParm(ref dsUserParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLockedBy, CEnumerator.DBManager.DBOperators.EqualTo);
                                oObjDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sLockedByName, dsUserParms);
                                MessageLabels = new List<string>();
                                MessageLabels.Add(sLockedByName);
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 627, MessageLabels));
                                iResult = false;
                            }
                        }
                        else
                        {
                            // Same lookup as the check-in branch, so message 628 also names the
                            // lock holder.
                            dsUserParms = null;
                            CSQLManager.MakeParm(ref dsUserParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLockedBy, CEnumerator.DBManager.DBOperators.EqualTo);
                            oObjDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sLockedByName, dsUserParms);
                            MessageLabels = new List<string>();
                            MessageLabels.Add(sLockedByName);
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 628, MessageLabels));
                            iResult = false;
                        }
                    }
                }

                // Get Min and Max Entries for SLNO
                sParms = new List<string>();
                sParms.Add(iParentID.ToString());
                sParms.Add(iWBSID.ToString());
                // SQL 83 takes the parent id and the WBS id and returns the largest and smallest
                // SLNO. These are the end positions the task can occupy.
                dsParentData = oObjDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 83, sParms), "MAX_SLNO,MIN_SLNO"), false);
                if (dsParentData == null || dsParentData.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Diagnostics, 26));
                    iResult = false;
                }

                // No rows means the range could not be found, which is reported as message 499.
                if (dsParentData.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 499));
                    iResult = false;
                    return enmReturnCode;
                }

                // Either bound stays 0 if its value is not numeric, because of how TryParse works.
                int.TryParse(dsParentData.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iMaxSLNo);
                int.TryParse(dsParentData.Tables[0].Rows[0]["MIN_SLNO"].ToString(), out iMinSLNo);

                // Check if Move Up or Down from the top and bottom respectively
                if (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MOVEUP_DOWN"].ToString()) == 1)
                {
                    // MOVEUP_DOWN = 1 is checked against the maximum, and any other value against
                    // the minimum. For example, with SLNO 1 to 5: a task at 5 with value 1 gives
                    // message 510, and a task at 1 with value 0 gives message 511. A non-numeric
                    // MOVEUP_DOWN makes int.Parse throw, and this is reported through message 1.
                    if (iSLNo == iMaxSLNo)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 510));
                        iResult = false;
                    }
                }
                else
                {
                    if (iSLNo == iMinSLNo)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 511));
                        iResult = false;
                    }
                }

                // Success needs iResult to still be true, which means no lock or boundary check
                // failed.
                if (iResult)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the label of message 1, and the result stays
                // Unsuccessful.
                MessageLabels = new List<string>();
                MessageLabels.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, MessageLabels));
            }
            finally
            {
                // The Leaves trace runs on every exit, including the early returns inside the try
                // block.
                oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaves);
                oObjDia = null;
                oObjDBManager = null;
                oObjCSecurity = null;
                dsTask = null;
                dsParam = null;
                sParms = null;
                MessageLabels = null;
            }

            return enmReturnCode;

        }

		/// <summary>
		/// Returns the input layout for a level change. It matches the position layout except that
		/// INDENT_OUTDENT takes the place of MOVEUP_DOWN.
		/// </summary>
		private DataSet GetSchemaChangeTaskLevel()
		{

			CDiagnostics oObjDia = new CDiagnostics(ref this.moBaton);
			DataSet dsInput = null;
			DataTable dtRecord = null;
			try
			{
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enters);

				CTools oObjTool = new CTools(ref this.moBaton);

				dsInput = new DataSet();
				dtRecord = new DataTable();
				dtRecord.TableName = "INPUT_MAIN";
				oObjTool.AddInputDataColumn(ref dtRecord, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int32, true, true, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "TASK_ID", CEnumerator.DBManager.DataTypes.Int32, false, false, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "INDENT_OUTDENT", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);
				oObjTool.AddInputDataColumn(ref dtRecord, "CHECK_IN_REQUIRED", CEnumerator.DBManager.DataTypes.Int32, true, false, null, null, null, false, false, 0);

                // As with the position layout, the table must be added before the primary key is
                // set by looking up the table name.
                dsInput.Tables.Add(dtRecord);
				//Define the Unique key as the Primary Key
				dsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				// Exceptions are not caught here either, so they reach the caller after the Leaves
				// trace is written.
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaves);

				oObjDia = null;
				dtRecord = null;
			}
			return dsInput;
		}

		/// <summary>
		/// Follows the same rules as ValidateDataChangeTaskPosition: a null input gives
		/// Unsuccessful without a message, and success depends only on ValidateInputDataTable.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataChangeTaskLevel(DataSet oDsInput)
		{
			CDiagnostics oObjDia = new CDiagnostics(ref this.moBaton);
			CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Unsuccessful;
			List<string> MessageLabels = null;
			List<CMessage> loMessages = null;

			string sTableName = string.Empty;
			string sMandatory = string.Empty;
			string sNumeric = string.Empty;

			try
			{
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enters);

				if (oDsInput != null)
				{
					loMessages = new List<CMessage>();
					
                    //Check if the dataset has any table available or not
					if (oDsInput.Tables.Count < 1)
					{
						//No input table found
						loMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 24));
					}

					CTools oObjTools = new CTools(ref this.moBaton);
					sTableName = "INPUT_MAIN";
					// INDENT_OUTDENT must be numeric, while CHECK_IN_REQUIRED only has to be
					// present.
					sMandatory = "PROCESS_ID,TASK_ID,INDENT_OUTDENT,CHECK_IN_REQUIRED";
					sNumeric = "PROCESS_ID,TASK_ID,INDENT_OUTDENT";

					if (oObjTools.ValidateInputDataTable(CEnumerator.Modules.WorkBreakdownStructure, ref loMessages, ref oDsInput, sTableName, sMandatory, sNumeric))
					{
						enmReturnCode = CEnumerator.ReturnCode.Successfull;
					}
				}
			}
			catch (Exception ex)
			{
				MessageLabels = new List<string>();
				MessageLabels.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, MessageLabels));
			}
			finally
			{
				// Messages are added to the baton here, so they survive an exception raised during
				// validation.
				if (loMessages != null && loMessages.Count > 0)
				{
					moBaton.Messages.AddRange(loMessages);
				}
				oObjDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leaves);

				oObjDia = null;
				loMessages = null;
				MessageLabels = null;
			}
			return enmReturnCode;
		}
	}
}
