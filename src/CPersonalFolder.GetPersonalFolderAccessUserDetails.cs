/*
 * These members of the partial CPersonalFolder class build personal-folder SQL through
 * CSQLManager.GetSQL, then either run it through CDBManager or hand the text back to the caller.
 * Every method writes to the shared moBaton: it logs Entry and Exit diagnostics around its work,
 * and any exception is caught and turned into a message on moBaton.Messages. Some methods also set
 * or read moBaton.Messages.ProcessStatus, which is how GetObjectPFDtls learns the outcome of
 * GetObjectPersonalFolderDetails. Callers must check return codes and messages, because no
 * exception escapes these methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;

using oWS = Wrench_Shared;
using oWMB = Wrench_MessageBank;
using oWSB = Wrench_SQLBank;
using oWU = Wrench_Utilities;
using System.Web;
using oWM = Wrench_MessageBank;
using ObjectProperty = Wrench_DataContract.Utilities.ObjectProperty;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Reads an optional FILTER_CONDITION entry from the property list, builds the
        /// GetPersonalFolderInfo query with it as the only parameter, and returns whatever GetData
        /// produces. An empty list fails early and returns an empty DataResponse. A null list
        /// throws at the Count check, which is reported through the catch as UNKNOWN_EXCEPTION.
        /// </summary>
        public DataResponse GetPersonalFolderInfo(List<ObjectProperty> objectProperty)
        {
            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            oWU.CDBManager oDB = null;

            DataResponse objectPersonalResponse = new DataResponse();

            List<string> lsSQL = null;
            List<string> lsSQLParams = null;
            string sUserIds = string.Empty;

            Dictionary<string, string> ldSQLs = null;
            string sSQLCountClause = string.Empty;
            string sQueryCondition = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);
                oDB = new oWU.CDBManager(ref moBaton);

                // A list with no entries is treated as missing mandatory data. The early return
                // still passes through finally, so the Exit diagnosis is logged.
                if (objectProperty.Count <= 0)
                {
                    moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.MANDATORY_DATA_MISSING), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION, null);
                    moBaton.Messages.ProcessStatus = (int)CP_BACKEND_COMMUNICATION_PROTOCOL.CP_BACKEND_PROCESS_STATUS.FAILED;
                    return objectPersonalResponse;
                }

                ldSQLs = new Dictionary<string, string>();
                // The property name is compared in upper case, so "filter_condition" also matches.
                // If the name appears more than once, the last value wins. If it is absent, the
                // condition stays as the empty string and is still passed to GetSQL.
                for (int iterator = 0; iterator < objectProperty.Count; iterator++)
                {
                    // PROPERTY is tested through dynamic, so a non-string name is skipped instead
                    // of throwing on ToUpper.
                    if ((((dynamic)objectProperty[iterator].PROPERTY) is string) && ((dynamic)objectProperty[iterator].PROPERTY).ToUpper().Equals("FILTER_CONDITION"))
                    {
                        sQueryCondition = (string)((dynamic)objectProperty[iterator].PROPERTY_VALUE);
                    }
                }

                lsSQLParams = new List<string>();

                lsSQLParams.Add(sQueryCondition.ToString());
                // GetData receives the query together with the dictionary key it is stored under.
                ldSQLs.Add("PERSONAL_FOLDER_INFO", oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.GetPersonalFolderInfo, lsSQLParams));

                if (ldSQLs.Count > 0)
                {
                    objectPersonalResponse = oDB.GetData(ldSQLs);
                }

                // SUCCESS only means GetData returned without throwing; the response may still
                // hold no rows.
                moBaton.Messages.ProcessStatus = (int)CP_BACKEND_COMMUNICATION_PROTOCOL.CP_BACKEND_PROCESS_STATUS.SUCCESS;
            }
            catch (Exception oEX)
            {
                List<string> oParam = new List<string>();
                oParam.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.UNKNOWN, (int)oWM.CMsgManager.CommonMessages.UNKNOWN_EXCEPTION, oParam, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
                moBaton.Messages.ProcessStatus = (int)CP_BACKEND_COMMUNICATION_PROTOCOL.CP_BACKEND_PROCESS_STATUS.FAILED;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                lsSQLParams = null;
                lsSQL = null;
                ldSQLs = null;
            }
            return objectPersonalResponse;
        }

        /// <summary>
        /// Builds the ExtentPersonalFolderViewMode statement from the folder id, the view mode and
        /// the current user id in moBaton, and returns it without executing it. The caller is
        /// expected to run the returned SQL. On an exception the returned list is empty or null,
        /// depending on where the failure happened.
        /// </summary>
        public List<string> ExtentPersonalViewMode(int iFolderId, int iViewMode)
        {
            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            List<string> lsErrMsg = null;

            List<string> lsSQL = null;
            List<string> lsSQLParams = null;
            string sSqlQueryStatment = string.Empty;

            DataSet dataSetResult = new DataSet();

            string sRhythmRecordConditionFilter = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);
                oWU.CDBManager data = new oWU.CDBManager(ref moBaton);
                oWU.CTools oTool = new oWU.CTools(ref moBaton);

                lsSQL = new List<string>();
                lsErrMsg = new List<string>();

                lsSQLParams = new List<string>();
                // The parameter order is folder id, view mode, then user id, and GetSQL receives
                // them in that order.
                lsSQLParams.Add(iFolderId.ToString());
                lsSQLParams.Add(iViewMode.ToString());
                lsSQLParams.Add(moBaton.iUserId.ToString());

                lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.ExtentPersonalFolderViewMode, lsSQLParams));
            }
            catch (Exception oEX)
            {
                lsErrMsg = new List<string>();
                lsErrMsg.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.EXCEPTION, lsErrMsg, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                lsErrMsg = null;
                // lsSQL is not cleared here because it is the value returned below.
                lsSQLParams = null;
            }

            return lsSQL;
        }

        /// <summary>
        /// Runs the ClearPersonalFolderStructureUserCache statement once for all the given user
        /// ids. It returns PASS only when ExecuteSQL reports PASS. A null or empty list, a failed
        /// execution or an exception returns EXCEPTION. Unlike GetPersonalFolderInfo, it leaves
        /// ProcessStatus untouched.
        /// </summary>
        public oWS.CEnumerator.ReturnCode ClearPersonalFolderStructureUserCache(List<int> iUserId)
        {
            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            oWU.CDBManager oDB = null;

            List<string> lsErrMsg = null;
            List<string> lsSQL = null;
            List<string> lsSQLParams = null;
            // The result starts as EXCEPTION, so every exit path that does not reach the PASS
            // assignment reports failure.
            int iReturnValue = (int)oWS.CEnumerator.ReturnCode.EXCEPTION;

            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);

                oDB = new oWU.CDBManager(ref moBaton);

                if (iUserId == null || iUserId.Count() < 1)
                {
                    moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.MANDATORY_DATA_MISSING), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
                    return (oWS.CEnumerator.ReturnCode)iReturnValue;
                }

                lsSQL = new List<string>();
                lsSQLParams = new List<string>();

                // All ids go into one comma-separated parameter, for example [4, 7, 9] becomes
                // "4,7,9", so a single statement covers every user.
                lsSQLParams.Add(string.Join(",", iUserId));
                lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.ClearPersonalFolderStructureUserCache, lsSQLParams));

                if (lsSQL.Count > 0)
                {
                    // If ExecuteSQL does not report PASS, the method returns EXCEPTION without
                    // adding a message of its own.
                    if (oDB.ExecuteSQL(lsSQL) != oWS.CEnumerator.ReturnCode.PASS)
                    {
                        return (oWS.CEnumerator.ReturnCode)iReturnValue;
                    }
                    iReturnValue = (int)oWS.CEnumerator.ReturnCode.PASS;
                }
            }
            catch (Exception oEX)
            {
                lsErrMsg = new List<string>();
                lsErrMsg.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.EXCEPTION, lsErrMsg, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                lsSQL = null;
                lsErrMsg = null;
                lsSQLParams = null;
            }

            return (oWS.CEnumerator.ReturnCode)iReturnValue;
        }

        /// <summary>
        /// Works the same way as ClearPersonalFolderStructureUserCache, but for folder ids and the
        /// ClearPersonalFolderStructureCache statement. For example, [12, 15] is sent as the single
        /// parameter "12,15". It returns PASS only after a successful ExecuteSQL.
        /// </summary>
        public oWS.CEnumerator.ReturnCode ClearPersonalFolderStructureCache(List<int> liFolderIds)
        {
            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            oWU.CDBManager oDB = null;

            List<string> lsErrMsg = null;
            List<string> lsSQL = null;
            List<string> lsSQLParams = null;
            int iReturnValue = (int)oWS.CEnumerator.ReturnCode.EXCEPTION;

            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);

                oDB = new oWU.CDBManager(ref moBaton);

                // A null or empty id list adds MANDATORY_DATA_MISSING and returns the initial
                // EXCEPTION value.
                if (liFolderIds == null || liFolderIds.Count() < 1)
                {
                    moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.MANDATORY_DATA_MISSING), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
                    return (oWS.CEnumerator.ReturnCode)iReturnValue;
                }

                lsSQL = new List<string>();
                lsSQLParams = new List<string>();

                lsSQLParams.Add(string.Join(",", liFolderIds));
                lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.ClearPersonalFolderStructureCache, lsSQLParams));

                if (lsSQL.Count > 0)
                {
                    if (oDB.ExecuteSQL(lsSQL) != oWS.CEnumerator.ReturnCode.PASS)
                    {
                        return (oWS.CEnumerator.ReturnCode)iReturnValue;
                    }
                    iReturnValue = (int)oWS.CEnumerator.ReturnCode.PASS;
                }
            }
            catch (Exception oEX)
            {
                lsErrMsg = new List<string>();
                lsErrMsg.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.EXCEPTION, lsErrMsg, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                lsSQL = null;
                lsErrMsg = null;
                lsSQLParams = null;
            }

            return (oWS.CEnumerator.ReturnCode)iReturnValue;
        }

        /// <summary>
        /// Returns the distinct user ids from the access query that matches the object's published
        /// type. Folders, facilities, documents and infopods each have their own query, each taking
        /// the object id as the only parameter. A type outside these four builds no SQL and returns
        /// an empty list without adding any message.
        /// </summary>
        public List<int> GetPersonalFolderAccessUserDetails(int iPublishedType, int iObjectId)
        {
            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            oWU.CDBManager oDB = null;

            List<string> lsErrMsg = null;
            List<string> lsSQL = null;
            List<string> lsSQLParams = null;
            List<int> liReturnValue = new List<int>();
            DataSet oDsFolder = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);

                oDB = new oWU.CDBManager(ref moBaton);

                lsSQL = new List<string>();
                lsSQLParams = new List<string>();
                // Each case adds exactly one statement, so at most one query runs.
                switch (iPublishedType)
                {
                    case (int)CPersonalFolderCommunicationProtocol.PERSONAL_FOLDER_TYPE.FOLDER:
                        {
                            lsSQLParams.Add(iObjectId.ToString());
                            lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.GetParentFolderAccessUserDtls, lsSQLParams));
                            break;
                        }

                    case (int)CPersonalFolderCommunicationProtocol.PERSONAL_FOLDER_TYPE.FACILITY:
                        {
                            lsSQLParams.Add(iObjectId.ToString());
                            lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.GetPFFacilitySecurityDetail, lsSQLParams));
                            break;
                        }

                    case (int)CPersonalFolderCommunicationProtocol.PERSONAL_FOLDER_TYPE.DOCUMENT:
                        {
                            lsSQLParams.Add(iObjectId.ToString());
                            lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.GetPFDocumentSecurityDetail, lsSQLParams));
                            break;
                        }

                    case (int)CPersonalFolderCommunicationProtocol.PERSONAL_FOLDER_TYPE.INFOPOD:
                        {
                            lsSQLParams.Add(iObjectId.ToString());
                            lsSQL.Add(oWSB.CSQLManager.GetSQL(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWSB.CSQLManager.SQLs.GetPFInfopodSecurityDetail, lsSQLParams));
                            break;
                        }
                }

                if (lsSQL.Count > 0)
                {
                    oDsFolder = new DataSet();
                    oDsFolder = oDB.GetData(lsSQL, false);
                    // Only the first table of the result is read. A null, table-less or row-less
                    // result leaves the list empty.
                    if (oDsFolder != null && oDsFolder.Tables.Count > 0 && oDsFolder.Tables[0].Rows.Count > 0)
                    {
                        // The USER_ID column must hold non-null ints, or Field<int> throws and the
                        // catch leaves the list empty. Duplicates are removed, so rows with 5, 5
                        // and 8 give [5, 8].
                        liReturnValue.AddRange(oDsFolder.Tables[0].AsEnumerable().Select(row => row.Field<int>("USER_ID")).Distinct().ToList<int>());
                    }
                }
            }
            catch (Exception oEX)
            {
                lsErrMsg = new List<string>();
                lsErrMsg.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.PERSONAL_FOLDER, (int)oWM.CMsgManager.CommonMessages.EXCEPTION, lsErrMsg, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                lsSQL = null;
                lsErrMsg = null;
                lsSQLParams = null;
            }

            return liReturnValue;
        }

        /// <summary>
        /// Packs its arguments into a DataRequest, passes it to GetObjectPersonalFolderDetails and
        /// returns the outcome. It writes the resulting DataSet to oDsExplorer. The return value is
        /// not computed here: it is whatever ProcessStatus the called method leaves on moBaton.
        /// Exceptions are reported under the OBJECT_MASTER module, not PERSONAL_FOLDER.
        /// </summary>
        public oWS.CEnumerator.ReturnCode GetObjectPFDtls(int iFolderID, string sFilterCondition, int iRowCount, int iPageNumber, bool bGetCount, string sFieldList, List<string> sCountGroupFields, ref DataSet oDsExplorer, string sOrderByFields = "", bool bAllowDirtyReads = false)
        {
            List<string> lsErrMsg = null;

            oWU.CDiagnostics oDiagnostics = new oWU.CDiagnostics(ref moBaton);
            oWS.CEnumerator.ReturnCode iRetVal = oWS.CEnumerator.ReturnCode.EXCEPTION;
            CPersonalFolder oPfBL = new CPersonalFolder(ref moBaton);
            DataRequest oDataRequest = new DataRequest();
            DataResponse oDataResponse = new DataResponse();

            try
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Entry);

                oDataRequest.objectProperties = new List<ObjectProperty>();

                // The folder id, row count and page number are stored as long values under the
                // names FOLDER_ID, ROW_COUNT and PAGE_COUNT. The page number goes under
                // PAGE_COUNT.
                oDataRequest.objectProperties.Add(new ObjectProperty()
                {
                    PROPERTY = "FOLDER_ID",
                    PROPERTY_VALUE = (long)iFolderID
                });

                oDataRequest.objectProperties.Add(new ObjectProperty()
                {
                    PROPERTY = "ROW_COUNT",
                    PROPERTY_VALUE = (long)iRowCount
                });

                oDataRequest.objectProperties.Add(new ObjectProperty()
                {
                    PROPERTY = "PAGE_COUNT",
                    PROPERTY_VALUE = (long)iPageNumber
                });

                // GET_COUNT and ALLOW_DIRTY_READS are passed through as plain bools.
                oDataRequest.objectProperties.Add(new ObjectProperty()
                {
                    PROPERTY = "GET_COUNT",
                    PROPERTY_VALUE = bGetCount
                });

                oDataRequest.objectProperties.Add(new ObjectProperty()
                {
                    PROPERTY = "ALLOW_DIRTY_READS",
                    PROPERTY_VALUE = bAllowDirtyReads
                });

                // The field list and the order-by text are each wrapped as one list element. With
                // the default sOrderByFields, the sort list holds a single empty string, not an
                // empty list.
                oDataRequest.filterProperties = new List<string>() { sFieldList };

                oDataRequest.sortByProperties = new List<string>() { sOrderByFields };

                // The caller's group-by list is assigned by reference, not copied.
                oDataRequest.groupByProperties = sCountGroupFields;

                oDataRequest.sFilterCondition = sFilterCondition;

                // The result is cast to DataSet. If that cast throws, the exception is caught and
                // oDsExplorer keeps whatever value the caller passed in.
                oDsExplorer = (DataSet)GetObjectPersonalFolderDetails(oDataRequest, true);

                // The numeric ProcessStatus is cast directly to ReturnCode, so success depends on
                // the status value that GetObjectPersonalFolderDetails set on moBaton.
                iRetVal = (oWS.CEnumerator.ReturnCode)moBaton.Messages.ProcessStatus;
            }
            catch (Exception oEX)
            {
                lsErrMsg = new List<string>();
                lsErrMsg.Add(oEX.Message);
                moBaton.Messages.Add(oWM.CMsgManager.GetMessage(oWS.CEnumerator.Modules.OBJECT_MASTER, (int)oWM.CMsgManager.CommonMessages.EXCEPTION, lsErrMsg, 1), string.Empty, -1, -1, string.Empty, 1, null, MessageType.Information, null, oWS.CEnumerator.ReturnCode.EXCEPTION);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(oWS.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lsErrMsg = null;
            }

            return iRetVal;
        }
    }
}
