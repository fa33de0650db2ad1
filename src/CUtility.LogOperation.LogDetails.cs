/*
 * Writes audit log rows for a batch of object operations. The settings for every distinct object
 * type in the batch are fetched once up front. Then, for each LogDetails entry, the code picks a
 * header table, detail table and id sequence by object type. It queues one header insert, plus one
 * detail insert for each property it can resolve when settings were found. All queued statements
 * go to ExecuteSQL in a single call, and any exception becomes a critical message on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using ObjectType = Wrench_Shared.CEnumerator.ObjectType;
using Identifiers = Wrench_Shared.CEnumerator.Utilities.Identifiers;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns ReturnCode.Failure without touching the database when the list is null or empty,
        /// or when an exception is thrown before execution finishes. Otherwise it returns whatever
        /// ExecuteSQL reports for the queued statements. NEW_VALUE and OLD_VALUE in the caller's
        /// list may be rewritten in place by GetRefrenceValue.
        /// </summary>
        public ReturnCode LogOperation(List<LogDetails> olstlogDetails)
        {
            #region DECLARATION
            
            // The diagnostics, database and tools helpers all receive moBaton by ref, so they work
            // against the same shared context as this class.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var oDBManager = new CDBManager(ref moBaton);
            var oTools = new CTools(ref moBaton);
            var oReturnCode = ReturnCode.Failure;
            DataSet oDSOperationLogModuleSettings = null;
            List<string> ostrArrayIUD;
            List<string> oMsgProps;
            DataSet odsParameters;
            var oLogDetails = new LogDetails();
            var strSQLOperationLog = string.Empty;
            var strSQLOperationLogDetails = string.Empty;
            var strJMSIds = string.Empty;
            var strWorkStationID = string.Empty;
            var strLogPropertyCondition = string.Empty;
            var strJMSObjectColumnName = string.Empty;
            var strJMSObjectLogTable = string.Empty;
            var strJMSObjectLogDetailTable = string.Empty;
            var intIdOperationLog = -1;
            // Holds the property id for the current detail row. It is reset to -1 for each
            // property, and only values above zero produce a detail insert.
            var intIdOperationLogDetails = -1;
            var strObjectTypes = string.Empty;

            #endregion

            try
            {
                // The Debug diagnosis is paired with the Release call in finally, which also runs
                // when the empty-input check returns early here.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Debug); if (olstlogDetails == null || olstlogDetails.Count < 1) { return oReturnCode; }

                #region getting all the settings saved in database
                // Any exception while reading the workstation id is swallowed. strWorkStationID
                // then stays empty, and that empty string is what gets stored as IP_ADDRESS.
                try
                {
                    strWorkStationID = moBaton.msWorkStationID;
                }
                catch { }
                // Integer object types are joined with commas: entries with types 5, 5 and 7 give
                // "5,7", which is spliced into an IN clause. A non-empty list always yields a
                // non-empty string here.
                strObjectTypes = string.Join(",", olstlogDetails.Select(x => x.OBJECT_TYPE).Distinct().ToArray());
                if (strObjectTypes.Length > 0)
                {
                    ostrArrayIUD = new List<string>();
                    // The condition fragment is the argument list for the
                    // spsLogHeaderSettingTableNames query. Its first table is searched later by
                    // OBJECT_TYPE, TABLE_NAME and FIELD_NAME to find property ids.
                    ostrArrayIUD.Add(" AND OBJECT_TYPE IN(" + strObjectTypes + ")");
                    oDSOperationLogModuleSettings = oDBManager.GetData(CSQLManager.GetSQL(Modules.Log, SqlLog.spsLogHeaderSettingTableNames, ostrArrayIUD), false);
                }
                #endregion getting all the settings saved in database

                // The same list is reused as the batch of insert statements. Statements are added
                // in input order, with each header directly followed by its own details.
                ostrArrayIUD = new List<string>();
                for (int iLoopA = 0; iLoopA < olstlogDetails.Count; iLoopA++)
                {
                    int oObjectType = olstlogDetails[iLoopA].OBJECT_TYPE;
                    // Each case reserves a new header id from its own sequence and names the
                    // header table, the detail table and the column that holds the object id.
                    // TENDER_ATTACHMENTS shares the tender tables, and RISK_MANAGEMENT shares the
                    // risk register tables.
                    switch (oObjectType)
                    {
                        case (int)ObjectType.JMS:
                            intIdOperationLog = GetNextId(Identifiers.WrJmsOperationLog);
                            strJMSObjectLogTable = "JMS_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "JMS_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "JMS_ID";
                            break;
                        case (int)ObjectType.TENDER:
                        case (int)Objects.TENDER_ATTACHMENTS:
                            intIdOperationLog = GetNextId(Identifiers.TENDER_OPERATION_LOG);
                            strJMSObjectLogTable = "TENDER_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "TENDER_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "TENDER_ID";
                            break;
                        case (int)ObjectType.DPR_PRIME:
                            intIdOperationLog = GetNextId(Identifiers.WrRfiOperationLog);
                            strJMSObjectLogTable = "RFI_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "RFI_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "RFI_ID";
                            break;
                        case (int)ObjectType.RiskRegister:
                        case (int)Objects.RISK_MANAGEMENT:
                            intIdOperationLog = GetNextId(Identifiers.RiskRegisterOperationLog);
                            strJMSObjectLogTable = "RISK_REGISTER_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "RISK_REGISTER_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "RISK_REGISTER_ID";
                            break;
                        case (int)ObjectType.Risks:
                            intIdOperationLog = GetNextId(Identifiers.RISK_OPERATION_LOG_ID);
                            strJMSObjectLogTable = "RISK_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "RISK_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "RISK_ID";
                            break;
                        case (int)ObjectType.COP:
                            intIdOperationLog = GetNextId(Identifiers.ContractorOperatioinLog);
                            strJMSObjectLogTable = "COP_OPERATION_LOG";
                            strJMSObjectLogDetailTable = "COP_OPERATION_LOG_DTL";
                            strJMSObjectColumnName = "COP_ID";
                            break;
                    }
                    // A fresh parameter set per entry carries the new log id, operation type and
                    // object id under the type-specific column. Revision, sub-item id, sub-item
                    // type and description are added only when present.
                    odsParameters = new DataSet();
                    CSQLManager.MakeParm(ref odsParameters, "OPERATION_LOG_ID", DBManager.DataTypes.Int, intIdOperationLog.ToString(), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParameters, "OPERATION_TYPE", DBManager.DataTypes.Int, olstlogDetails[iLoopA].OPERATION_ID.ToString(), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParameters, strJMSObjectColumnName, DBManager.DataTypes.Int, olstlogDetails[iLoopA].OBJECT_ID.ToString(), DBManager.DBOperators.EqualTo);
                    if (olstlogDetails[iLoopA].INT_REV_NO != null)
                    {
                        CSQLManager.MakeParm(ref odsParameters, "INT_REV_NO", DBManager.DataTypes.Int, olstlogDetails[iLoopA].INT_REV_NO.ToString(), DBManager.DBOperators.EqualTo);
                    }
                    if (olstlogDetails[iLoopA].SUB_ITEM_OBJECT_ID != null)
                    {
                        CSQLManager.MakeParm(ref odsParameters, "OBJECT_ID", DBManager.DataTypes.Int, olstlogDetails[iLoopA].SUB_ITEM_OBJECT_ID.ToString(), DBManager.DBOperators.EqualTo);
                    }
                    if (olstlogDetails[iLoopA].SUB_ITEM_OBJECT_TYPE != null)
                    {
                        CSQLManager.MakeParm(ref odsParameters, "OBJECT_TYPE", DBManager.DataTypes.Int, olstlogDetails[iLoopA].SUB_ITEM_OBJECT_TYPE.ToString(), DBManager.DBOperators.EqualTo);
                    }

                    if (!string.IsNullOrEmpty(olstlogDetails[iLoopA].LOG_DESCRIPTION))
                    {
                        CSQLManager.MakeParm(ref odsParameters, "LOG_DESCRIPTION", DBManager.DataTypes.Text, olstlogDetails[iLoopA].LOG_DESCRIPTION.ToString(), DBManager.DBOperators.EqualTo);
                    }
                    CSQLManager.MakeParm(ref odsParameters, "USER_ID", DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBManager.DBOperators.EqualTo);
                    // LOG_TIME is taken from oTools.GetDate at Accuracy3 as each header is built,
                    // so entries in one batch can carry slightly different times.
                    CSQLManager.MakeParm(ref odsParameters, "LOG_TIME", DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Accuracy3), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParameters, "IP_ADDRESS", DBManager.DataTypes.Text, strWorkStationID.ToString(), DBManager.DBOperators.EqualTo);
                    // GetSQL turns the table name and parameter set into one statement string;
                    // nothing is executed until every entry has been processed.
                    ostrArrayIUD.Add(CSQLManager.GetSQL(strJMSObjectLogTable, odsParameters));
                    // Detail rows are built only when the settings query returned at least one row
                    // and the entry has property details; otherwise only the header is logged.
                    if (oDSOperationLogModuleSettings != null && oDSOperationLogModuleSettings.Tables.Count > 0 && oDSOperationLogModuleSettings.Tables[0].Rows.Count > 0 && olstlogDetails[iLoopA].logPropertyDetails != null && olstlogDetails[iLoopA].logPropertyDetails.Count > 0)
                    {
                        for (int iLoopJ = 0; iLoopJ < olstlogDetails[iLoopA].logPropertyDetails.Count; iLoopJ++)
                        {
                            intIdOperationLogDetails = -1;
                            // A negative PROPERT_ID means the id must be looked up in the
                            // settings. A non-negative id is used directly, though zero is then
                            // dropped by the check before the detail insert.
                            if (olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].PROPERT_ID < 0)
                            {
                                // The lookup first matches object type, table and field, for
                                // example OBJECT_TYPE = 5 AND TABLE_NAME = 'ORDERS' AND FIELD_NAME
                                // = 'STATUS'. If no row matches, it retries with object type and
                                // field only. In both cases the PROPERTY_ID of the first matching
                                // row is used, and -1 remains when neither matches.
                                strLogPropertyCondition = "OBJECT_TYPE = " + olstlogDetails[iLoopA].OBJECT_TYPE + " AND TABLE_NAME = '" + olstlogDetails[iLoopA].TABLE_NAME + "' AND FIELD_NAME = '"
                                    + olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].FIELD_NAME + "'";
                                if (oDSOperationLogModuleSettings.Tables[0].Select(strLogPropertyCondition).Length != 0)
                                {
                                    intIdOperationLogDetails = Convert.ToInt32(oDSOperationLogModuleSettings.Tables[0].Select(strLogPropertyCondition)[0]["PROPERTY_ID"].ToString());
                                }
                                else
                                {
                                    strLogPropertyCondition = "OBJECT_TYPE = " + olstlogDetails[iLoopA].OBJECT_TYPE + " AND FIELD_NAME = '"
                                    + olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].FIELD_NAME + "'";
                                    if (oDSOperationLogModuleSettings.Tables[0].Select(strLogPropertyCondition).Length != 0)
                                    {
                                        intIdOperationLogDetails = Convert.ToInt32(oDSOperationLogModuleSettings.Tables[0].Select(strLogPropertyCondition)[0]["PROPERTY_ID"].ToString());
                                    }
                                }

                                if (olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].NEW_VALUE != null)
                                {
                                    // GetRefrenceValue receives the table, the field, the raw
                                    // value and the sibling property list. Its result overwrites
                                    // the value in the caller's list, and because it takes the
                                    // property id by ref it can also change the id used below.
                                    olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].NEW_VALUE = GetRefrenceValue(olstlogDetails[iLoopA].TABLE_NAME, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].FIELD_NAME, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].NEW_VALUE, olstlogDetails[iLoopA].logPropertyDetails, ref intIdOperationLogDetails);
                                }
                                if (olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].OLD_VALUE != null)
                                {
                                    olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].OLD_VALUE = GetRefrenceValue(olstlogDetails[iLoopA].TABLE_NAME, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].FIELD_NAME, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].OLD_VALUE, olstlogDetails[iLoopA].logPropertyDetails, ref intIdOperationLogDetails);
                                }
                            }
                            else
                            {
                                intIdOperationLogDetails = (int)olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].PROPERT_ID;
                            }
                            // A detail is skipped when no positive property id was found. It is
                            // also skipped when the field is the object id column itself, whose
                            // value is already written on the header row.
                            if (intIdOperationLogDetails > 0 && olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].FIELD_NAME != strJMSObjectColumnName)
                            {
                                // Each detail row links back to its header through
                                // intIdOperationLog. It stores the action id, plus the new and old
                                // values as text when they are not null.
                                odsParameters = new DataSet();
                                CSQLManager.MakeParm(ref odsParameters, "OPERATION_LOG_ID", DBManager.DataTypes.Int, intIdOperationLog.ToString(), DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref odsParameters, "PROPERTY_ID", DBManager.DataTypes.Int, intIdOperationLogDetails.ToString(), DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref odsParameters, "ACTION_ID", DBManager.DataTypes.Int, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].ACTION_ID.ToString(), DBManager.DBOperators.EqualTo);
                                if (olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].NEW_VALUE != null)
                                {
                                    CSQLManager.MakeParm(ref odsParameters, "NEW_VALUE", DBManager.DataTypes.Text, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].NEW_VALUE.ToString(), DBManager.DBOperators.EqualTo);
                                }
                                if (olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].OLD_VALUE != null)
                                {
                                    CSQLManager.MakeParm(ref odsParameters, "OLD_VALUE", DBManager.DataTypes.Text, olstlogDetails[iLoopA].logPropertyDetails[iLoopJ].OLD_VALUE.ToString(), DBManager.DBOperators.EqualTo);
                                }

                                ostrArrayIUD.Add(CSQLManager.GetSQL(strJMSObjectLogDetailTable, odsParameters));
                            }
                        }
                    }
                }
                // With non-empty input the list holds at least one header statement, so ExecuteSQL
                // runs once with every header and detail insert for the batch.
                if (ostrArrayIUD != null && ostrArrayIUD.Count > 0)
                {
                    oReturnCode = oDBManager.ExecuteSQL(ostrArrayIUD);
                }
            }
            catch (Exception oException)
            {
                // The exception message is the only argument to LOG001, which is added to moBaton
                // as a Critical message. The return code stays Failure unless ExecuteSQL had
                // already returned.
                oMsgProps = new List<string> { oException.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Log, LOG.LOG001, oMsgProps), type: MessageType.Critical);
            }
            finally
            {
                // Ends the diagnostics scope opened at the start and drops the local references on
                // every exit path, including the early return for empty input.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Release);
                oDiagnostics = null;
                oMsgProps = null;
                odsParameters = null;
                oDSOperationLogModuleSettings = null;
            }

            return oReturnCode;
        }
    }
}
