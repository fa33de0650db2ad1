/*
 * Updates one block master row and audits the change. The input is validated first. The stored
 * block code is looked up, and a SET clause is built from the populated fields plus edit stamps.
 * Stored MASTERS statement 1023 is then run. A snapshot of the stored row is taken before the
 * update runs. After a successful update, that snapshot and the incoming object go to ManageLog,
 * and the text it gathers on moBaton.AuditChange is written through LogOperation. Predefined
 * list-of-values entries may then be synced. moBaton is the shared context throughout: it carries
 * messages, the login name, the client time zone and the audit list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Design;
using static Wrench_Shared.CEnumerator.Master;
using static Wrench_Shared.CEnumerator.NumberGenerator;
using static Wrench_Shared.CEnumerator.Utilities;
using Config = Wrench_DataContract.Utilities.Config;
namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Failure for null or invalid input or an exception raised before the update runs.
        /// Otherwise it passes on ExecuteSQL's code when that is not Success. It returns Success
        /// after a logged update, or Warning when the list-of-values sync fails after the update.
        /// </summary>
        public CEnumerator.ReturnCode UpdateBlockMaster (BlockMaster oBlockMaster)
        {
            CDiagnostics oDiag;
            oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode oRetCode;
            oRetCode = CEnumerator.ReturnCode.Failure;

            CDBManager oDBManager;
            oDBManager = new CDBManager(ref moBaton);

            CUtility oUtility;
            oUtility = new CUtility(ref moBaton);

            ControlSetting oControlSetting;
            oControlSetting = new ControlSetting();

            Config oConfig;
            oConfig = new Config();

            CTools oTools;
            oTools = new CTools(ref moBaton);

            DataSet oDataSet;
            oDataSet = null;

            DataSet oOldDataSet;
            oOldDataSet = null;

            DataSet oNewDataSet;
            oNewDataSet = null;

            List<string> olsSQlStatement;
            olsSQlStatement = null;

            List<string> olsParameters;
            olsParameters = null;

            List<string> olsItems;
            olsItems = null;

            List<string> olsAuditChange;
            olsAuditChange = null;

            int lnBlockId;
            lnBlockId = -1;

            string lsOldValue;
            lsOldValue = string.Empty;

            string lsNewValue;
            lsNewValue = string.Empty;

            string lsLog;
            lsLog = string.Empty;

            string lsBlockCode;
            lsBlockCode = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null input adds MASTERS message 2 and leaves before any database call.
                if (oBlockMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "", -1, -1, "", 1);
                    return oRetCode;
                }

                if (ValidateUpdateBlockMaster(oBlockMaster) == CEnumerator.ReturnCode.Failure)
                {
                    return oRetCode;
                }

                // BLOCK_ID is nullable; if it has no value, the exception is handled by the catch
                // block below.
                lnBlockId = oBlockMaster.BLOCK_ID.Value;

                oDataSet = new DataSet();

                // This dataset first serves as the BLOCK_ID filter for the lookup below. The field
                // parameters added afterwards go into the same dataset, which later becomes the
                // SET clause.
                CSQLManager.MakeParm(ref oDataSet, "BLOCK_ID", CEnumerator.DBManager.DataTypes.INTEGER, lnBlockId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);

                oDBManager.GetFieldValue<string>("NGEN_BLOCK_MASTER", "BLOCK_CODE", ref lsBlockCode, oDataSet);

                // Code and description are sent only when non-empty. A blank string such as "" is
                // skipped, so these columns keep their stored value rather than being cleared.
                if (oBlockMaster.BLOCK_CODE != null && oBlockMaster.BLOCK_CODE.Length > 0)
                {
                    CSQLManager.MakeParm(ref oDataSet, "BLOCK_CODE", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.BLOCK_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }

                if (oBlockMaster.BLOCK_DESC != null && oBlockMaster.BLOCK_DESC.Length > 0)
                {
                    CSQLManager.MakeParm(ref oDataSet, "BLOCK_DESC", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.BLOCK_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                if (oBlockMaster.BLOCK_TYPE != null)
                {
                    // The numeric type is cast to the BlockType enum and stored as the member
                    // name, not the number.
                    CSQLManager.MakeParm(ref oDataSet, "BLOCK_TYPE", CEnumerator.DBManager.DataTypes.STRING, ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                // The remaining fields are skipped only when null, so an empty DEFAULT_VALUE or
                // QUERY string is written as given.
                if (oBlockMaster.LENGTH != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "LENGTH", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.LENGTH.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                if (oBlockMaster.DATA_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "DATA_TYPE", CEnumerator.DBManager.DataTypes.STRING, ((CEnumerator.NumberGenerator.DataType)oBlockMaster.DATA_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                if (oBlockMaster.DEFAULT_VALUE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "DEFAULT_VALUE", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.DEFAULT_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                if (oBlockMaster.QUERY != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "QUERY", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.QUERY.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                if (oBlockMaster.DATE_FORMAT != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "DATE_FORMAT", CEnumerator.DBManager.DataTypes.STRING, oBlockMaster.DATE_FORMAT.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }

                // Edit stamps are added on every update, with the login name and the current time
                // to the minute.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Minutes, false, CustomDateFormat.DateTimeInFull), CEnumerator.DBManager.DBOperators.Equalto);

                olsSQlStatement = new List<string>();
                olsParameters = new List<string>();
                // Order matters: the SET clause fills the first placeholder of statement 1023 and
                // the block id the second.
                olsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                olsParameters.Add(lnBlockId.ToString());

                olsSQlStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 1023, olsParameters));

                // The row is read here, before ExecuteSQL, so the audit can compare values from
                // before the change with the new ones.
                oOldDataSet = GetMasterOldData("NGEN_BLOCK_MASTER", lnBlockId);

                // Exactly one statement was added above, so this check always passes.
                if (olsSQlStatement.Count > 0)
                {
                    oRetCode = oDBManager.ExecuteSQL(olsSQlStatement);
                }

                // On a failed update, no audit or list-of-values work is done, and ExecuteSQL's
                // code is returned.
                if (oRetCode == CEnumerator.ReturnCode.Success)
                {
                    DataTable oTable = null;
                    // The incoming object becomes a one-table dataset named like the real table,
                    // so ManageLog can line it up with the old snapshot.
                    oTable = CUtility.CreateDataTable<BlockMaster>(oBlockMaster);
                    oTable.TableName = "NGEN_BLOCK_MASTER";
                    oNewDataSet = new DataSet();
                    oNewDataSet.Tables.Add(oTable);
                    olsItems = new List<string>();
                    olsItems.Add("sUpdateBLOCK_MASTER");
                    ManageLog(oNewDataSet, oOldDataSet, olsItems, null);

                    olsAuditChange = moBaton.AuditChange;
                    // Change entries are joined with spaces and one trailing semicolon is dropped.
                    // For example, "A;" and "B;" become "A; B".
                    lsLog = string.Join(" ", olsAuditChange);
                    if (lsLog.EndsWith(";"))
                    {
                        lsLog = lsLog.Remove(lsLog.Length - 1, 1);
                    }
                    LogOperation(CEnumerator.Masters.Operations.Update, 44, lnBlockId, lsLog);
                    oRetCode = CEnumerator.ReturnCode.Success;
                    // Sync runs only when entries are supplied. Its failure lowers the result to
                    // Warning, but the master update already executed stays in place.
                    if (oBlockMaster.blockPredefinedLov != null && oBlockMaster.blockPredefinedLov.Count > 0 && ManagePredefinedLov(oBlockMaster) == CEnumerator.ReturnCode.Failure)
                    {
                        oRetCode = CEnumerator.ReturnCode.Warning;
                    }

                   
                }

            }
            catch (Exception ex)
            {
                // The exception text fills MASTERS message 1, and the return code keeps whatever
                // value it last held.
                olsParameters = new List<string>();
                olsParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, olsParameters, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // The exit diagnosis is recorded on every path, including early returns and
                // exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDataSet = null;
                olsItems = null;
                olsSQlStatement = null;
                oTools = null;
                olsParameters = null;

            }
            return oRetCode;
        }
    }
}
