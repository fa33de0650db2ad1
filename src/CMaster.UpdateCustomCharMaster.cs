/*
 * Updates one custom characteristic from a partly filled CustomCharMaster, where null fields mean
 * "leave unchanged". It validates the input and reads the stored field name, LOV type and data
 * type. If the LOV type or data type changes, then for each custom object linked to the
 * characteristic it queues SQL that drops constraints and the column in two tables and re-adds the
 * column with the new SQL type. Next it queues an UPDATE built from the non-null fields and passes
 * every queued statement to ExecuteSQL in one call. Messages and diagnostics go through the shared
 * moBaton, and exceptions become a SystemError message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Transactions;

using Wrench_Shared;
using static Wrench_Shared.CEnumerator;

using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

using Wrench_Utilities;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Microsoft.SqlServer.Server;
using CustomCharMaster = Wrench_DataContract.Master.CustomCharMaster;
using Config = Wrench_DataContract.Utilities.Config;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Custom Character Master

        /// <summary>
        /// Returns Success only when ExecuteSQL reports Success or ValidationSuccess; every other
        /// path returns Error, including the case where nothing was queued, because ExecuteSQL is
        /// then never called.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateCustomCharMaster(CustomCharMaster oCustomCharMaster)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Starting at Error makes each early return below report failure without setting the
            // code again.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);

            ControlSetting oControlSetting = new ControlSetting();
            Config oConfig = new Config();

            CTools oTools = new CTools(ref moBaton);

            // This stays null unless a MakeParm call fills it through ref, so a later check
            // confirms it holds rows before any UPDATE is queued.
            DataSet oInputDataset = null;
            DataSet oCharInfoDataset = null;
            DataSet oCustomObjDataset = null;
            List<string> oMessageParameterList = null;
            List<string> oSQLList = null;

            // This keeps -1 when CHAR_ID is null, and it is the key used by the designation
            // lookup, the UPDATE and the log entry.
            int iCharID = -1;
            int iCurrCharType = -1;
            int iCurrDataType = -1;

            String sSQLString = String.Empty;
            String sQueryString = String.Empty;

            String sCurrFieldName = String.Empty;
            String sDataType = String.Empty;

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // A null request is reported as CharNotFound and returns Error before any database
                // access.
                if (oCustomCharMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CEnumerator.Messages.CharNotFound), "", -1, -1, "", 1);
                    return oReturnCode;
                }

                // check for data validation before updating
                if (ValidateUpdateCustomCharMaster(oCustomCharMaster) == CEnumerator.ReturnCode.ValidationFail)
                {
                    // A validation failure returns Error here without adding a message of its own.
                    return oReturnCode;
                }

                // Check if Char ID is null - the message has already been added to the message bank in the 
                // ValidateUpdateCharMaster function
                if (oCustomCharMaster.CHAR_ID != null)
                {
                    // The explicit cast reads the nullable value, which is safe only inside the
                    // null check.
                    iCharID = (int)oCustomCharMaster.CHAR_ID;
                }

                // get the existing database values and check against the values sent
                oCharInfoDataset = new DataSet();

                oMessageParameterList = new List<string>();
                // CHAR_ID is passed as is; a nullable int with no value turns into an empty string
                // here.
                oMessageParameterList.Add(oCustomCharMaster.CHAR_ID.ToString());

                oCharInfoDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.GetCustomCharInfo, oMessageParameterList));

                // A missing dataset, table or row is reported as CharNotFound, and nothing is
                // changed.
                if (oCharInfoDataset == null || oCharInfoDataset.Tables.Count == 0 || oCharInfoDataset.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CEnumerator.Messages.CharNotFound), "", -1, -1, "", 1);
                    return oReturnCode;
                }

                // The stored field name, not anything in the request, names the column in every
                // table statement below.
                sCurrFieldName = oCharInfoDataset.Tables[0].Rows[0]["FIELD_NAME"].ToString();

                // TryParse writes 0 on failure, so an empty or DBNull LOV_TYPE or DATA_TYPE
                // compares as 0 rather than keeping -1.
                int.TryParse(oCharInfoDataset.Tables[0].Rows[0]["LOV_TYPE"].ToString(), out iCurrCharType);
                int.TryParse(oCharInfoDataset.Tables[0].Rows[0]["DATA_TYPE"].ToString(), out iCurrDataType);

                // Statements are collected in order: column and constraint changes for each linked
                // object first, then the characteristic UPDATE last.
                oSQLList = new List<string>();

                // Check if there is a change in datatype or lov_type
                if (
                    (oCustomCharMaster.CHAR_TYPE != null && oCustomCharMaster.CHAR_TYPE != iCurrCharType) || 
                    (oCustomCharMaster.DATA_TYPE != null && oCustomCharMaster.DATA_TYPE != iCurrDataType) || 
                    (oCustomCharMaster.CHAR_TYPE != null && oCustomCharMaster.CHAR_TYPE == 1 && iCurrCharType != 1)
                    )
                {

                    // we might have to delete some fields in cf_access or cf_access_outdata

                    if (oCustomCharMaster.CHAR_TYPE != null && oCustomCharMaster.CHAR_TYPE != iCurrCharType)
                    {
                        // A changed LOV type always makes the column NVARCHAR(1024), whatever
                        // DATA_TYPE was sent; for example, sending CHAR_TYPE 1 when the stored
                        // value is 0 gives NVARCHAR(1024).
                        sDataType = "NVARCHAR(1024)";
                    }
                    else
                    {
                        // This branch is reached only through the data-type clause of the entry
                        // condition, so DATA_TYPE is non-null here; values outside 0 to 4 fall to
                        // the default.
                        switch (oCustomCharMaster.DATA_TYPE)
                        {
                            case 0: // INT
                                sDataType = "INT";
                                break;
                            case 1: // String
                                // FIELD_SIZE 50 gives NVARCHAR(50).
                                sDataType = "NVARCHAR(" + oCustomCharMaster.FIELD_SIZE.ToString() + ")";
                                break;
                            case 2: // decimal
                                // FIELD_SIZE 18 with DECIMAL_SIZE 2 gives DECIMAL(18,2).
                                sDataType = "DECIMAL(" + oCustomCharMaster.FIELD_SIZE.ToString() + "," + oCustomCharMaster.DECIMAL_SIZE.ToString() + ")";
                                break;
                            case 3: // DATETIME
                                sDataType = "DATETIME";
                                break;
                            case 4: // Text 
                                sDataType = "NVARCHAR(MAX)";
                                break;
                            default:
                                sDataType = "NVARCHAR(1024)";
                                break;
                        }
                    }

                    DataSet oCharDataset = null;
                    String sCFDesignateName = "";
                    String sCFDesignateOutData = "";

                    // GetCustomObjectTableName maps an object type to its main table, or to its
                    // out-data table when passed true; each linked object yields that pair of
                    // tables.
                    CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);

                    // get data for all custom objects connected to this char
                    oMessageParameterList = new List<string>();
                    oMessageParameterList.Add(iCharID.ToString());

                    // Returns one row for each custom object linked to this characteristic; each
                    // row's OBJECT_TYPE picks the table pair that is rebuilt.
                    oCustomObjDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.GetCharDesignationInfo, oMessageParameterList));

                    // For each object, up to six statements are queued: a constraint drop for each
                    // table where the column query finds a row, then a column drop for each table,
                    // then a column add for each table.
                    for (int i = 0; i < oCustomObjDataset.Tables[0].Rows.Count; i++)
                    {
                        // int.Parse throws on a non-numeric OBJECT_TYPE; the catch then reports
                        // SystemError, and since ExecuteSQL has not run yet, nothing is executed.
                        sCFDesignateName = oCustomProperties.GetCustomObjectTableName(int.Parse(oCustomObjDataset.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()));
                        sCFDesignateOutData = oCustomProperties.GetCustomObjectTableName(int.Parse(oCustomObjDataset.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()), true);

                        // check if the field exists in cf_Access
                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCFDesignateName);
                        oMessageParameterList.Add(sCurrFieldName);

                        // Looks up the stored field name in the main table; a row back means there
                        // is a name to drop before the column.
                        oCharDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.GetColumnStructure, oMessageParameterList));

                        // check if this field exists in this table
                        if (oCharDataset != null && oCharDataset.Tables.Count > 0 && oCharDataset.Tables[0].Rows.Count > 0)
                        {
                            oMessageParameterList = new List<string>();
                            oMessageParameterList.Add(sCFDesignateName);
                            // Only the first row's NAME is used, so at most one constraint is
                            // dropped for each table.
                            oMessageParameterList.Add(oCharDataset.Tables[0].Rows[0]["NAME"].ToString());

                            // Constraint drops are queued ahead of the column drop because SQL
                            // Server will not drop a column that a constraint still depends on.
                            oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.DropDBConstraint, oMessageParameterList));
                        }

                        // check if the field exists in cf_Access_outdata
                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCFDesignateOutData);
                        oMessageParameterList.Add(sCurrFieldName);

                        oCharDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.GetColumnStructure, oMessageParameterList));

                        // check if this field exists in this table
                        if (oCharDataset != null && oCharDataset.Tables.Count > 0 && oCharDataset.Tables[0].Rows.Count > 0)
                        {
                            oMessageParameterList = new List<string>();
                            oMessageParameterList.Add(sCFDesignateOutData);
                            oMessageParameterList.Add(oCharDataset.Tables[0].Rows[0]["NAME"].ToString());

                            oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.DropDBConstraint, oMessageParameterList));
                        }
                        // Drop Column
                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCurrFieldName);
                        oMessageParameterList.Add(sCFDesignateName);

                        // The column drop is queued whether or not the structure query found a
                        // row; that check only controls the constraint drop.
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.DropColumn, oMessageParameterList));

                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCurrFieldName);
                        oMessageParameterList.Add(sCFDesignateOutData);

                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.DropColumn, oMessageParameterList));

                        // Add column
                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCFDesignateName);
                        oMessageParameterList.Add(sCurrFieldName);
                        oMessageParameterList.Add(sDataType);

                        // The column is added back under the same field name with the type chosen
                        // above.
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.AddTableColumn, oMessageParameterList));

                        oMessageParameterList = new List<string>();
                        oMessageParameterList.Add(sCFDesignateOutData);
                        oMessageParameterList.Add(sCurrFieldName);
                        oMessageParameterList.Add(sDataType);

                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.AddTableColumn, oMessageParameterList));

                    }
                }

                #region Processing SQL

                //Check the rest of the values, if not null , update them
                if (oCustomCharMaster.CHAR_NAME != null)
                {
                    // Each non-null field adds one parameter row to oInputDataset; fields left
                    // null are not written.
                    CSQLManager.MakeParm(ref oInputDataset, "CHAR_NAME", CEnumerator.DBManager.DataTypes.String, oCustomCharMaster.CHAR_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.DATA_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "DATA_TYPE", CEnumerator.DBManager.DataTypes.Int, oCustomCharMaster.DATA_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.FIELD_SIZE != null)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "FIELD_SIZE", CEnumerator.DBManager.DataTypes.Int, oCustomCharMaster.FIELD_SIZE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.DECIMAL_SIZE != null)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "DECIMAL_SIZE", CEnumerator.DBManager.DataTypes.Int, oCustomCharMaster.DECIMAL_SIZE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.CHAR_TYPE != null)
                {
                    // The request's CHAR_TYPE is stored in the LOV_TYPE column.
                    CSQLManager.MakeParm(ref oInputDataset, "LOV_TYPE", CEnumerator.DBManager.DataTypes.Int, oCustomCharMaster.CHAR_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // DEFAULT_VALUE, like QUERY below, also needs a non-empty value, so an empty
                // string leaves the stored value as it is rather than clearing it.
                if (oCustomCharMaster.DEFAULT_VALUE != null && oCustomCharMaster.DEFAULT_VALUE.Length > 0)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "DEFAULT_VALUE", CEnumerator.DBManager.DataTypes.String, oCustomCharMaster.DEFAULT_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.IS_MANDATORY != null)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "IS_MANDATORY", CEnumerator.DBManager.DataTypes.Int, oCustomCharMaster.IS_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oCustomCharMaster.QUERY != null && oCustomCharMaster.QUERY.Length > 0)
                {
                    CSQLManager.MakeParm(ref oInputDataset, "QUERY", CEnumerator.DBManager.DataTypes.String, oCustomCharMaster.QUERY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oInputDataset != null && oInputDataset.Tables.Count > 0 && oInputDataset.Tables[0].Rows.Count > 0)
                {
                    oMessageParameterList = new List<string>();
                    // The SET clause is built from the collected parameters with the client's time
                    // zone, and iCharID picks the row to update.
                    oMessageParameterList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oInputDataset));
                    oMessageParameterList.Add(iCharID.ToString());

                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, CEnumerator.CustomCharMaster.UpdateCustomCharMaster, oMessageParameterList));
                }

                // With no type change and no non-null fields, the list is empty and the method
                // returns Error.
                if (oSQLList.Count > 0)
                {
                    // The whole list goes to ExecuteSQL in one call, in the order it was queued.
                    oReturnCode = oDBManager.ExecuteSQL(oSQLList);
                }
              
                #endregion

                if (oReturnCode == CEnumerator.ReturnCode.ValidationSuccess || oReturnCode == CEnumerator.ReturnCode.Success)
                {
                    // A null CHAR_NAME drops out of this concatenation as an empty string.
                    LogOperation(CEnumerator.Masters.Operations.ModifyCustomCharMaster, (int)CEnumerator.CustomCharMaster.Characteristics,
                        iCharID, "Characteristics " + oCustomCharMaster.CHAR_NAME + "has been updated");

                    // ValidationSuccess from ExecuteSQL is reported to the caller as Success.
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // If LogOperation throws after ExecuteSQL succeeded, the method still returns that
                // success code, with a SystemError message added as well.
                oMessageParameterList = new List<string>();
                oMessageParameterList.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, CEnumerator.Messages.SystemError, oMessageParameterList));
            }
            finally
            {
                // Runs on every path, including the early returns, so each entry diagnosis is
                // paired with an exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDBManager = null;

                oInputDataset = null;
                oMessageParameterList = null;
                oSQLList = null;
                oCharInfoDataset = null;
                oCustomObjDataset = null;
            }
            return oReturnCode;
        }
		#endregion
	}
}
