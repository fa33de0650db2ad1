/*
 * Creates a new work breakdown structure from the caller's dataset and, separately, reads a task's
 * action items for a given revision. CreateWBS takes ORDER_ID and REMARKS from the first row of
 * the input, reserves a new id and builds three SQL statements (header, users, access). Each
 * statement is built from a fresh parameter dataset via MakeParm and GetSQL, and all three are
 * executed in one ExecuteSQL call. It then optionally links an order, writes the new id back into
 * the caller's INPUT_MAIN table and logs the creation. Both methods share moBaton for login name,
 * server id and messages, and bracket their work with diagnosis entry and exit calls.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using System.Web;
using System.Web.Services.Protocols;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using PelvaNix;

using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns the action items for one revision of a task. The id must be positive and the
        /// revision zero or more: id 5 with revision 0 runs the query, id 0 throws. The two values
        /// go to the SQL template as strings, id first, and bAllowDirtyReads is forwarded to
        /// GetData.
        /// </summary>
        private DataSet GetTaskActionItems(int iTaskId, int iTaskRevNo, Boolean bAllowDirtyReads = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBM = new CDBManager(ref this.moBaton);
            DataSet oDSOutput = null;

            List<String> oParameters = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeEntry);

                if (iTaskId > 0 && iTaskRevNo > -1)
                {
                    oParameters = new List<string>();
                    oParameters.Add(iTaskId.ToString());
                    oParameters.Add(iTaskRevNo.ToString());
                    oDSOutput = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BL, (int)(CEnumerator.SQL.BL.TS.TaskActionItems)
                                                                , oParameters)
                                             , bAllowDirtyReads);
                }
                else
                {
                    // Invalid input throws rather than returning null, so callers get a
                    // NucleusException instead of an empty result.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BL, (int)CEnumerator.Messages.BL.TS.InputInvalid));
                }

                return oDSOutput;
            }
            finally
            {
                // Runs on both the normal return and the thrown exception, so the exit diagnosis
                // always pairs with the entry call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeExit);
                oDBM = null;
                oDiag = null;
                oParameters = null;
            }
        }

        /// <summary>
        /// Reports failure by adding a message to moBaton.Messages and returning Error; only a full
        /// success returns OK. Because oDsInput is passed by ref, on success the caller's dataset
        /// gains a WBS_ID value in row 0 of INPUT_MAIN.
        /// </summary>
        private CEnumerator.ReturnCode CreateWBS(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CTools oUtils = new CTools(ref this.moBaton);
            // Starts as Error so every early return below reports failure without setting it
            // again.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Error;
            // C# is case-sensitive, so this local oDSInput holds SQL parameters and is a different
            // variable from the parameter oDsInput, which is the caller's data.
            DataSet oDSInput;
            DataColumn oDCCol = null;
            List<String> oParameters = new List<string>();

            Int32 iUID = -1;
            Int32 iProjectId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeEntry);

                // Rejects a null dataset, one with no tables, or a first table with no rows, since
                // row 0 is read below.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, (int)CEnumerator.Messages.BL.TS.InputInvalid, null));
                    return enReturnCode;
                }

                #region CREATE_STRUC
                // The id is taken before any statement is built so the header, users and access
                // rows all share it.
                iUID = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.WBS, 1);

                oParameters = new List<string>();

                oDSInput = new DataSet();
                CSQLManager.MakeParm(ref oDSInput, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                      iUID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER,
                                     (Convert.ToString((int)CEnumerator.WorkBreakdownStructure.Status.Active)), CEnumerator.DBManager.DBOperators.Equal);
                // A newly created structure always starts at revision 0.
                CSQLManager.MakeParm(ref oDSInput, "WBS_REVNO", CEnumerator.DBManager.DataTypes.INTEGER,
                             "0", CEnumerator.DBManager.DBOperators.Equal);
                // TENANT_ID and SERVER_ID below are both filled from moBaton.iServerId.
                CSQLManager.MakeParm(ref oDSInput, "TENANT_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                     moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "CREATED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                     moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                                      oUtils.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.YYYYmmDDhhMMss),
                                      CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                     moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                                      oUtils.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.YYYYmmDDhhMMss),
                                      CEnumerator.DBManager.DBOperators.Equal);

                // ORDER_ID is added only when it parses to a positive number. For example, "12" is
                // added, while "" or "0" is left out. A failed TryParse sets iProjectId to 0,
                // which also skips the linking step later.
                if (Int32.TryParse(oDsInput.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectId) && iProjectId > 0)
                {
                    CSQLManager.MakeParm(ref oDSInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                    iProjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // Converting a DBNull value with ToString gives an empty string, so a null REMARKS
                // is stored as empty text.
                CSQLManager.MakeParm(ref oDSInput, "REMARKS", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                     oDsInput.Tables[0].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "SERVER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                     moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                oParameters.Add(CSQLManager.GetSQL("WBS_HEADER", oDSInput));
                // Each statement needs its own parameter set; reusing the dataset would carry the
                // header fields into the WBS_USERS statement.
                oDSInput = new DataSet();

                CSQLManager.MakeParm(ref oDSInput, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                      iUID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                     moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // Adds the creating login to WBS_USERS with permission value 1.
                CSQLManager.MakeParm(ref oDSInput, "WBS_PERMISSION", CEnumerator.DBManager.DataTypes.INTEGER,
                                     "1", CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                               moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                                     oUtils.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.YYYYmmDDhhMMss),
                                      CEnumerator.DBManager.DBOperators.Equal);
                oParameters.Add(CSQLManager.GetSQL("WBS_USERS", oDSInput));
                oDSInput = new DataSet();

                CSQLManager.MakeParm(ref oDSInput, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                      iUID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_ACCESS_BY", CEnumerator.DBManager.DataTypes.NVARCHAR,
                                     moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSInput, "LAST_ACCESS_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                                     oUtils.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.YYYYmmDDhhMMss),
                                      CEnumerator.DBManager.DBOperators.Equal);
                oParameters.Add(CSQLManager.GetSQL("WBS_ACCESS", oDSInput));
                #endregion

                #region SET_DATA
                // All three statements go to the database in one call; the order link is only
                // attempted after they succeed.
                if (new CDBManager(ref this.moBaton).ExecuteSQL(oParameters) != CEnumerator.ReturnCode.OK)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, (int)CEnumerator.Messages.WBS.DataSetInvalid));
                    return enReturnCode;
                }
                #endregion

                #region LINK_ORDER
                // Linking runs only for a valid order id. If it fails, the header, users and
                // access rows have already been written, yet the method still returns Error.
                if (iProjectId > 0)
                {
                    if (LinkProjectAndWBS(iProjectId, iUID) != CEnumerator.ReturnCode.OK)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, (int)CEnumerator.Messages.BL.WBS.LinkOrderError));
                        return enReturnCode;
                    }
                }
                #endregion

                #region SAVE_NEW_ID
                // Adds the column first if it is missing, so the assignment below does not throw
                // for a table that lacks WBS_ID.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("WBS_ID"))
                {
                    oDCCol = new DataColumn("WBS_ID", typeof(System.Int32));
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add(oDCCol);
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"] = iUID;
                // Commits the new value so the caller's dataset does not show the id as a pending
                // edit.
                oDsInput.AcceptChanges();
                #endregion

                // Logging is reached only after the insert and any link have succeeded.
                LogOperation(CEnumerator.LogOperations.Create,
                             CEnumerator.Objects.WBS,
                             iUID, 0, "WBS added", -1, 0, -1);

                enReturnCode = CEnumerator.ReturnCode.OK;
                return enReturnCode;
            }
            catch (Exception oException)
            {
                // Any exception is turned into a message plus Error, so callers must check the
                // return code instead of catching.
                this.moBaton.Messages.Add(oException.Message);
                return enReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CodeExit);
                oDiag = null;
                oDSInput = null;
                oParameters = null;
                oUtils = null;
            }
        }
    }
}
