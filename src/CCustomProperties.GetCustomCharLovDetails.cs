/*
 * Reads and updates custom characteristic list-of-values data through numbered SQL templates from
 * the SQL bank, run by a per-call DB manager. Results come back as return codes, a ref DataSet or
 * a DataResponse, and failures are recorded as text in moBaton.Messages. ResolveCustomLovValues
 * runs one update per object/field row that a characteristic is linked to. GetCustomCharLovDetails
 * builds one batch of queries from the characteristic master rows and names each result table.
 * GetCustomCharClassLinkMaster returns characteristic class link rows after a view-permission
 * check. Each method starts a diagnostics session and ends it in finally, so the end call runs on
 * every return path.
 */
#region NameSpace
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
#endregion NameSpace
namespace PelvaNix
{
    public partial class CCustomProperties
    {
        /// <summary>
        /// Returns Fail at once for a negative ID and, with no message, when no master row matches.
        /// It returns Success once the master check passes, even when template 81 yields no rows
        /// and nothing is updated.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ResolveCustomLovValues(int iCharID)
        {
            Wrench_Utilities.CDiagnostics oWD = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode enRC = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            Wrench_Utilities.CDBManager oDB = null;
            DataSet oDSInput = null;
            List<string> lsSQLParams = null;
            List<string> lsSQL = null;
            string sSql = string.Empty;
            int iFormatCustLOV = -1;
            DataSet dsBillCustomProperty = null;
            try
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisStart);
                // Only negative IDs are rejected here; zero passes through to the database lookup.
                if (iCharID < 0)
                {
                    return enRC;
                }
                if (oDB == null)
                {
                    oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                }
                oDSInput = new DataSet();
                // Each MakeParm call appends an equality condition to oDSInput, so the row count
                // below matches CHAR_ID and LOV_TYPE together.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSInput, "CHAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.infDataTypeNumeric, iCharID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.infOpEquals);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSInput, "LOV_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.infDataTypeNumeric, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.infOpEquals);
                if (oDB.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", oDSInput) >= 1)
                {

                    // The configured value is read once and passed unchanged as the second
                    // parameter of every per-row update.
                    oDB.GetFieldValue("SYS_CONFIG", "FORMAT_CUST_LOV", ref iFormatCustLOV, null);
                    

                    lsSQLParams = new List<string>();
                    lsSQLParams.Add(iCharID.ToString());
                    // Template 81 takes the characteristic ID as its only parameter and yields
                    // OBJECT_TYPE and FIELD_NAME rows.
                    sSql = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BillingManagement, 81, lsSQLParams);
                    //execute query to get object and column names for updating custom lov values
                    dsBillCustomProperty = oDB.GetData(sSql);
                    if (dsBillCustomProperty.Tables.Count > 0 && dsBillCustomProperty.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < dsBillCustomProperty.Tables[0].Rows.Count; i++)
                        {
                            lsSQLParams = null;
                            lsSQLParams = new List<string>();
                            lsSQLParams.Add(iCharID.ToString());
                            lsSQLParams.Add(iFormatCustLOV.ToString());
                            lsSQLParams.Add(dsBillCustomProperty.Tables[0].Rows[i]["OBJECT_TYPE"].ToString());
                            // Parameter order is positional for template 1007: ID, format value,
                            // object type, object table name, field name. OBJECT_TYPE must parse
                            // as an int, or the exception lands in the catch and the method
                            // returns Fail.
                            lsSQLParams.Add(GetCustomObjectTableName(int.Parse(dsBillCustomProperty.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()), false));
                            lsSQLParams.Add(dsBillCustomProperty.Tables[0].Rows[i]["FIELD_NAME"].ToString());
                            sSql = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BillingManagement, 1007, lsSQLParams);                            
                            lsSQL = new List<string>();
                            lsSQL.Add(sSql);
                            if (lsSQL.Count > 0)
                            {
                                // Each row's statement is executed in its own call. A failure
                                // stops the loop and returns Fail, after earlier rows' statements
                                // have already been executed.
                                if (oDB.ExecuteSQL(lsSQL) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                                {
                                    enRC = Wrench_Shared.CEnumerator.ReturnCode.Fail;
                                    return enRC;
                                }
                            }
                        }
                    }
                    enRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }             
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded; enRC is still Fail here because Success is
                // set only after the loop finishes.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oWD = null;
                oDB = null;
                oDSInput = null;
                lsSQLParams = null;
                lsSQL = null;
            }
            return enRC;
        }

        /// <summary>
        /// oDsCustomProperty is replaced only once at least one query has been built. If no master
        /// row is Predefined or has query text, the method returns Fail with no message and leaves
        /// the caller's DataSet unchanged.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetCustomCharLovDetails(List<int> iCharID, ref DataSet oDsCustomProperty)
        {
            Wrench_Utilities.CDiagnostics oWD = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode enRC = Wrench_Shared.CEnumerator.ReturnCode.Fail;
            Wrench_Utilities.CDBManager oDB = null;
            List<string> lsTableNames = null;
            DataSet dsInput = null;
            DataRow[] drList = null;
            DataRow[] drQueries = null;
            List<string> lsSQLParams = null;
            List<string> lsSQL = null;
            string sSQL = string.Empty;
            string sCondnToGetLOV = string.Empty;
            try
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisStart);

                // A null or empty ID list adds message 2 and returns Fail before any database
                // work.
                if (iCharID == null || iCharID.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BillingManagement, 2, null));
                    return enRC;
                }

                if (oDB == null)
                {
                    oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                }

                lsSQL = new List<string>();
                lsTableNames = new List<string>();
                lsSQLParams = new List<string>();
                
                // IDs are joined into a comma list for template 52; for example, [4, 9, 12]
                // becomes "4,9,12".
                sCondnToGetLOV = string.Join(",", iCharID);
                            
                lsSQLParams = new List<string>();
                lsSQLParams.Add(sCondnToGetLOV);
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BillingManagement, 52, lsSQLParams);
                dsInput = new DataSet();

                dsInput = oDB.GetData(sSQL);

                // No master rows for any requested ID adds message 51 and returns Fail.
                if (dsInput == null || dsInput.Tables.Count < 1 || dsInput.Tables[0].Rows.Count < 1)
                {
                    //Custom characteristic details are not available in the system.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BillingManagement, 51, null));
                    return enRC;
                }

                // GetHashCode on an enum gives its underlying integer, so the filter reads
                // "LOV_TYPE = n", where n is that member's numeric value.
                drList = dsInput.Tables[0].Select("LOV_TYPE = " + Wrench_Shared.CEnumerator.CustomLovType.Predefined.GetHashCode().ToString());

                if (drList != null && drList.Length > 0)
                {
                    sCondnToGetLOV = string.Empty;
                    // Field<int> needs CHAR_ID to be a non-null int column. Distinct collapses
                    // repeats, so rows for 4, 4 and 9 give "4,9".
                    sCondnToGetLOV = string.Join(",", drList.AsEnumerable().Select(row => row.Field<int>("CHAR_ID")).Distinct().ToArray());

                    lsSQLParams = new List<string>();
                    lsSQLParams.Add(sCondnToGetLOV);
                    // The query and its table name are added together so that lsSQL and
                    // lsTableNames stay index-aligned for the renaming loop.
                    lsSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BillingManagement, 53, lsSQLParams));
                    lsTableNames.Add("CUSTOM_LOV_DETAILS");
                }

                // Char-based rows carry their own SQL text in the QUERY column, which is run as
                // stored.
                drQueries= dsInput.Tables[0].Select("LOV_TYPE = " + Wrench_Shared.CEnumerator.CustomLovType.CharBased.GetHashCode().ToString());

                if (drQueries != null && drQueries.Length > 0)
                {

                    for (int i = 0; i < drQueries.Length; i++)
                    {
                        // Rows whose QUERY is empty or DBNull (which ToString renders as empty)
                        // add nothing to either list, which keeps the two lists aligned.
                        if (drQueries[i]["QUERY"].ToString().Length > 0)
                        {
                            lsSQL.Add(drQueries[i]["QUERY"].ToString());
                            lsTableNames.Add(drQueries[i]["FIELD_NAME"].ToString());
                        }
                    }
                }

                if (lsSQL.Count > 0)
                {
                    oDsCustomProperty = null;
                    // The whole batch runs in one GetData call, and the result tables are taken to
                    // come back in the same order as lsSQL.
                    oDsCustomProperty = oDB.GetData(lsSQL);
                    // Fewer tables than names adds message 51 and returns Fail; by this point the
                    // ref DataSet has already been overwritten with the new result, which may be
                    // null.
                    if (oDsCustomProperty == null || oDsCustomProperty.Tables.Count < lsTableNames.Count)
                    {
                        //Custom characteristic details are not available in the system.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BillingManagement, 51, null));
                        return enRC;
                    }

                    // Tables are renamed by position. Table 0 is CUSTOM_LOV_DETAILS when
                    // Predefined rows exist; otherwise it takes the first query row's FIELD_NAME.
                    for (int i = 0; i < lsTableNames.Count; i++)
                    {
                        oDsCustomProperty.Tables[i].TableName = lsTableNames[i];
                    }
                    enRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oWD = null;
                oDB = null;
                lsTableNames = null;
                lsSQL = null;
                dsInput = null;
                drList = null;
                drQueries = null;
                lsSQLParams = null;
            }
            return enRC;
        }

        /// <summary>
        /// Returns an empty DataResponse when the security check denies access, when no rows are
        /// found, or when an exception occurs. Only the success path sets ProcessStatus.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetCustomCharClassLinkMaster(Wrench_DataContract.CustomProperties.GetCustomCharClassCharLinksRequest oGetCustomCharClassCharLinksRequest)
        {
            Wrench_Utilities.CDiagnostics oWD = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = new Wrench_Utilities.CDBManager(ref moBaton);
            CCustomProperties cCustomProperties = new CCustomProperties(ref moBaton);
            CUtility cUtility = new CUtility(ref moBaton);
            CSecurity cSecurity = new CSecurity(ref moBaton);

            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            DataSet dsResult = null;
            List<string> lsParams = null;
            List<string> lsParam = null;
            List<string> lsSQLs = null;
            int iClassID = -1;
            try
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisStart);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // View access on the Character object under the TSRT_AUCTION menu is required;
                // anything other than Allow returns the empty response without adding a message.
                if (oCSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Character, (int)Wrench_Shared.CEnumerator.ValidMenus.TSRT_AUCTION, Wrench_Shared.CEnumerator.Masters.Security.STS_VIEW, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                {
                    return oDataResponse;
                }
                // Only a positive CLASS_ID is used; a null, zero or negative value leaves iClassID
                // at -1.
                if(oGetCustomCharClassCharLinksRequest.CLASS_ID!=null && oGetCustomCharClassCharLinksRequest.CLASS_ID>0)
                    iClassID = (int)oGetCustomCharClassCharLinksRequest.CLASS_ID;               

                lsSQLs = new List<string>();
                lsParams = new List<string>();

                // The operator and value feed template 61. Class 7 gives "=" and "7"; no usable
                // class gives ">" and "-1" instead.
                lsParams.Add(iClassID > 0 ? "=" : ">");
                lsParams.Add(iClassID.ToString());

                lsSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BillingManagement, 61, lsParams));
                dsResult = oDB.GetData(lsSQLs);

                if (dsResult == null || dsResult.Tables.Count < 1 || dsResult.Tables[0].Rows.Count < 1)
                {
                    // An empty result adds Search message 240 and returns the empty response.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Search, 240));
                    return oDataResponse;
                }

                // The table is named before conversion, so the response carries it as
                // CharacteristicsClass.
                dsResult.Tables[0].TableName = "CharacteristicsClass";
                oDataResponse = cUtility.ConvertDataSetToDataResponse(dsResult);
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of Search message 1 rather than
                // added on its own.
                lsParam = new List<string>();
                lsParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Search, 1, lsParam));
            }
            finally
            {
                oWD.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oWD = null;
                oDB = null;
                lsParams = null;
                lsParam = null;
                lsSQLs = null;
                cCustomProperties = null;
                cUtility = null;
                dsResult = null;
                cSecurity= null;
            }
            return oDataResponse;

        }
    }
}
