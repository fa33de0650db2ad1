/*
 * Strips custom-property and property values that are already stored for an object, so that only
 * new or changed values remain. GetAllCustomPropertyColumnNames collects the CHAR_FIELD names of
 * each input table, looks them up with query 86 and records the returned FIELD_NAME values per
 * table name. RemoveAllExistingCustomPropertyColumnNames queries either the main or the base
 * custom tables for each property row, depending on whether the object's revision matches the
 * stored INT_REV_NO, and deletes the rows whose value is found.
 * RemoveAllExistingPropertyColumnNames compares the first property row with the object's stored
 * row and sets equal columns to DBNull. All three methods share moBaton through CDBManager and
 * report exceptions as a critical message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// For Handling Checklist
    /// </summary>
    public partial class CChecklist
    {
        /// <summary>
        /// Returns Success once every table has been processed, and Error if an exception is
        /// caught. diColumnNames is only added to and never cleared; when it is null the lookups
        /// still run, nothing is recorded, and the result is still Success.
        /// </summary>
        public CEnumerator.ReturnCode GetAllCustomPropertyColumnNames(DataSet oDsInput, CEnumerator.Objects eObjects, ref Dictionary<string, List<string>> diColumnNames, bool bConsiderNull = false)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> sCustomColumnNames = new List<string>();
            List<string> sParameters = new List<string>();
            List<string> sChrFieldParams = new List<string>();
            List<string> sLovChrFieldParams = new List<string>();
            List<string> sColumnNames = new List<string>();
            try
            {

                foreach (DataTable dt in oDsInput.Tables)
                {
                    List<string> arlColumnNames = new List<string>();
                    sCustomColumnNames = new List<string>();
                    // With bConsiderNull set, every distinct CHAR_FIELD is taken, including rows
                    // whose CHAR_VALUE is null. The LOV list stays empty in this case, because it
                    // is assigned only in the else branch and bConsiderNull does not change during
                    // a call.
                    if (bConsiderNull)
                        sChrFieldParams = (from row in dt.AsEnumerable()
                                           select row.Field<string>("CHAR_FIELD")).Distinct().ToList();
                    else
                    {
                        // This list is not made distinct, so a field repeated on several rows
                        // gives several entries, and each entry gets its own placeholder below.
                        sChrFieldParams = (from row in dt.AsEnumerable()
                                           where row.Field<string>("CHAR_VALUE") != null
                                           select row.Field<string>("CHAR_FIELD")).ToList();
                        // Fields that carry a list-of-values id are taken even when CHAR_VALUE is
                        // null; a LOV_ID of null or 0 does not count.
                        sLovChrFieldParams = (from row in dt.AsEnumerable()
                                              where row.Field<int?>("LOV_ID") != null && row.Field<int?>("LOV_ID") != 0
                                              select row.Field<string>("CHAR_FIELD")).Distinct().ToList();
                    }

                    List<SQL> sSQLs = new List<SQL>();

                    if (sChrFieldParams != null && sChrFieldParams.Count() > 0)
                        sCustomColumnNames.AddRange(sChrFieldParams);
                    if (sLovChrFieldParams != null && sLovChrFieldParams.Count() > 0)
                        sCustomColumnNames.AddRange(sLovChrFieldParams);
                    if (sCustomColumnNames != null && sCustomColumnNames.Count() > 0)
                    {
                        sParameters = new List<string>();
                        // Builds one numbered placeholder per name and passes them as a single
                        // template argument. For example, three names give "{0},{1},{2}", and the
                        // names themselves are bound through Parameter in the same order.
                        sParameters.Add(string.Join(",", sCustomColumnNames.Select((sField, iIndex) => "{" + iIndex + "}")));
                        sSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.MainRepository, 86, sParameters), Parameter = sCustomColumnNames });
                    }

                    if (sSQLs.Count > 0)
                    {
                        DataSet dsData = oDBManager.GetData(sSQLs);
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            // Only the first result table is read. Each FIELD_NAME is wrapped in
                            // the same marker text on both sides.
                            arlColumnNames.AddRange((from row in dsData.Tables[0].AsEnumerable()
                                                     select "*_NCS_SINGLE_QUOTES_*" + row.Field<String>("FIELD_NAME") + "*_NCS_SINGLE_QUOTES_*").ToList());

                        }
                    }


                    // A table name that is already a key keeps its earlier list, and a table with
                    // no matching names gets no entry at all.
                    if (diColumnNames != null && !diColumnNames.Keys.Contains(dt.TableName) && arlColumnNames.Count > 0)
                        diColumnNames.Add(dt.TableName, arlColumnNames);


                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                sColumnNames = new List<string>();
                sColumnNames.Add(err.Message);
                // The exception text is the message parameter; entries already added to
                // diColumnNames for earlier tables stay in place.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MainRepository, (int)CMessageBank.MainRepository.eMethodException, sColumnNames, (int)CEnumerator.MessageType.CriticalError), "", -1, -1, "", (int)CEnumerator.MessageType.CriticalError);
            }

            finally
            {
                //Unloading Objects
                oDBManager = null;
                sCustomColumnNames = null;
                sParameters = null;
                sColumnNames = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// For Removing All already Existing Custom column properties using BLL
        /// </summary>
        public void RemoveAllExistingCustomPropertyColumnNames(DataTable oDtCustomProperty, int iObjectType, int iObjectId, int iObjectRevNo)
        {

            Dictionary<string, List<string>> diColumnNames = new Dictionary<string, List<string>>();
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> sCustomColumnNames = new List<string>();
            List<string> sParameters = new List<string>();
            List<string> sColumnNames = new List<string>();
            DataTable dtLOV = null;
            int iLOV_ID = -1;
            string sCustomObjectTableName = string.Empty;
            string sBaseCustomObjectTableName = string.Empty;
            CCustomProperties oCustomProperty = new CCustomProperties(ref moBaton);
            string sCHAR_VALUE = string.Empty;
            DataSet oData = null;
            DataSet oParms = null;
            DataSet dsMaxRev = new DataSet();
            int iMaxRevNo = -1;
            bool isCurrentRevNoEqualToMaxRevNo = false;
            try
            {
                // The second argument picks the base table name over the main one. The non-LOV
                // queries further down choose between these two names.
                sCustomObjectTableName = oCustomProperty.GetCustomObjectTableName(iObjectType, false);
                sBaseCustomObjectTableName = oCustomProperty.GetCustomObjectTableName(iObjectType, true);
                // Only AssemblyHeader and Task can set isCurrentRevNoEqualToMaxRevNo. For any
                // other object type it stays false, so every lookup goes to the base-table
                // queries.
                switch (iObjectType)
                {
                    case (int)CEnumerator.Objects.AssemblyHeader:
                        {
                            sParameters = new List<string>();
                            sParameters.Add(iObjectId.ToString());
                            // The field filter keeps INT_REV_NO, and the first row's value is used
                            // as iMaxRevNo. For example, if iObjectRevNo is 3 and that value is
                            // "3", the main-table queries are used. If parsing fails, iMaxRevNo
                            // becomes 0.
                            dsMaxRev = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Assembly, 1, sParameters), "GENO_KEY AS MODULE_ID, INT_REV_NO,ORDER_ID"));
                            if (dsMaxRev != null && dsMaxRev.Tables.Count > 0 && dsMaxRev.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsMaxRev.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iMaxRevNo);
                                if (iObjectRevNo == iMaxRevNo)
                                {
                                    isCurrentRevNoEqualToMaxRevNo = true;
                                }
                            }

                            break;
                        }
                    case (int)CEnumerator.Objects.Task:
                        {
                            sParameters = new List<string>();
                            sParameters.Add(iObjectId.ToString());
                            // TASK_REVNO is aliased to INT_REV_NO so that the parsing below is the
                            // same as in the assembly case.
                            dsMaxRev = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Schedule, 4, sParameters), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO,ORDER_ID"));
                            if (dsMaxRev != null && dsMaxRev.Tables.Count > 0 && dsMaxRev.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsMaxRev.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iMaxRevNo);
                                if (iObjectRevNo == iMaxRevNo)
                                {
                                    isCurrentRevNoEqualToMaxRevNo = true;
                                }
                            }

                            break;
                        }
                }

                // The sorted copy is iterated while rows are removed from oDtCustomProperty
                // itself. This keeps the loop index valid as the input table shrinks. The sort
                // setting remains on the input table's DefaultView afterwards.
                dtLOV = new DataTable();
                //Making a copy of the datatable.
                oDtCustomProperty.DefaultView.Sort = "CHAR_FIELD,CHAR_VALUE ASC";
                dtLOV = oDtCustomProperty.DefaultView.ToTable();
                for (int iCtr = 0; iCtr < dtLOV.Rows.Count; iCtr++)
                {
                    iLOV_ID = -1;
                    // A null or non-numeric LOV_ID parses to 0 and goes to the value branch. For
                    // example, an empty LOV_ID gives 0, so the row is checked by CHAR_VALUE rather
                    // than by LOV.
                    int.TryParse(dtLOV.Rows[iCtr]["LOV_ID"].ToString(), out iLOV_ID);
                    if (iLOV_ID > 0)
                    {
                        if (isCurrentRevNoEqualToMaxRevNo)
                        {
                            //MainTable Query                     
                            sParameters = new List<string>();
                            sParameters.Add(iObjectType.ToString());
                            sParameters.Add(dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString());
                            sParameters.Add(iObjectId.ToString());
                            sParameters.Add(iObjectRevNo.ToString());
                            sParameters.Add(iLOV_ID.ToString());

                            // Query 83 checks the main table and query 84, below, the base table.
                            // Both take the same five parameters in the same order.
                            oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Administration, 83, sParameters));

                        }
                        else
                        {
                            //Base Table Query
                            sParameters = new List<string>();
                            sParameters.Add(iObjectType.ToString());
                            sParameters.Add(dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString());
                            sParameters.Add(iObjectId.ToString());
                            sParameters.Add(iObjectRevNo.ToString());
                            sParameters.Add(iLOV_ID.ToString());

                            oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Administration, 84, sParameters));


                        }

                        // A first row with a non-empty CHAR_ID means this field and LOV pair is
                        // already stored for the object.
                        if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0 && oData.Tables[0].Rows[0]["CHAR_ID"].ToString().Length > 0)
                        {
                            // Select runs against the input table, not the copy, so every row with
                            // this field and LOV id is removed at once. Later copy rows for the
                            // same pair query again but find nothing left to remove.
                            DataRow[] drToRemove = oDtCustomProperty.Select(" CHAR_FIELD = '" + dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString() + "'" + " AND LOV_ID = " + iLOV_ID.ToString());
                            if (drToRemove != null && drToRemove.Length > 0)
                            {
                                for (int jCtr = 0; jCtr < drToRemove.Length; jCtr++)
                                {
                                    oDtCustomProperty.Rows.Remove(drToRemove[jCtr]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single quotes are doubled only for the DataTable filter built further
                        // down; the queries receive the raw CHAR_VALUE as a bound parameter.
                        sCHAR_VALUE = dtLOV.Rows[iCtr]["CHAR_VALUE"].ToString().Replace("'", "''");
                        //The field is taken as a column: only a field of a characteristic is looked for
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "FIELD_NAME", CEnumerator.DBManager.DataTypes.String, dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A field with no FIELD_NAME row in CUSTOM_CHAR_MSTR is skipped before its
                        // name is used as a column in the query condition.
                        if (oDBManager.GetRowCount("CUSTOM_CHAR_MSTR", "FIELD_NAME", oParms) < 1)
                        {
                            continue;
                        }
                        if (isCurrentRevNoEqualToMaxRevNo)
                        {
                            sParameters = new List<string>();
                            sParameters.Add(sCustomObjectTableName);
                            sParameters.Add(iObjectType.ToString());
                            sParameters.Add(iObjectId.ToString());
                            sParameters.Add(iObjectRevNo.ToString());
                            //Changed this to NVARCHAR since CC_81182_1 was not getting identified if datatype is INT
                            sParameters.Add(" AND ISNULL( CAST ( " + dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString() + " AS NVARCHAR) ,*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*) = {0}");
                            oData = oDBManager.GetData(new List<SQL> { new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Administration, 82, sParameters), Parameter = new List<string> { dtLOV.Rows[iCtr]["CHAR_VALUE"].ToString() } } });

                        }
                        else
                        {
                            //Base Table Query
                            sParameters = new List<string>();
                            sParameters.Add(sBaseCustomObjectTableName);
                            sParameters.Add(iObjectType.ToString());
                            sParameters.Add(iObjectId.ToString());
                            sParameters.Add(iObjectRevNo.ToString());
                            //Changed this to NVARCHAR since CC_81182_1 was not getting identified if datatype is INT
                            sParameters.Add(" AND ISNULL( CAST ( " + dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString() + " AS NVARCHAR) ,*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*) = {0}");

                            // Same condition as in the main-table case, but run against the base
                            // table name.
                            oData = oDBManager.GetData(new List<SQL> { new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Administration, 82, sParameters), Parameter = new List<string> { dtLOV.Rows[iCtr]["CHAR_VALUE"].ToString() } } });

                        }

                        // A non-empty OBJECT_ID in the first result row means the value already
                        // exists for this object.
                        if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0 && oData.Tables[0].Rows[0]["OBJECT_ID"].ToString().Length > 0)
                        {
                            // The main-table filter treats a null CHAR_VALUE as empty, but the
                            // base-table filter does not. For example, a row with a null value
                            // gives an empty sCHAR_VALUE; it is removed in the main case but not
                            // matched in the base case.
                            DataRow[] drToRemove = oDtCustomProperty.Select(" CHAR_FIELD = '" + dtLOV.Rows[iCtr]["CHAR_FIELD"].ToString() + "'" + (isCurrentRevNoEqualToMaxRevNo ? " AND ISNULL(CHAR_VALUE,'') = '" : " AND CHAR_VALUE = '") + sCHAR_VALUE + "'");
                            if (drToRemove != null && drToRemove.Length > 0)
                            {
                                for (int jCtr = 0; jCtr < drToRemove.Length; jCtr++)
                                {
                                    oDtCustomProperty.Rows.Remove(drToRemove[jCtr]);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                sColumnNames = new List<string>();
                sColumnNames.Add(err.Message);
                // Rows removed before the exception stay removed from oDtCustomProperty.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MainRepository, (int)CMessageBank.MainRepository.eMethodException, sColumnNames, (int)CEnumerator.MessageType.CriticalError), "", -1, -1, "", (int)CEnumerator.MessageType.CriticalError);
            }
            finally
            {
                //Unloading Objects
                oDBManager = null;
                sCustomColumnNames = null;
                sParameters = null;
                sColumnNames = null;
            }

        }


        /// <summary>
        /// Only the first row of oDtProperty is examined, and a column is set to DBNull when it
        /// equals the stored value. Object types other than AssemblyHeader and Task load no data,
        /// so no INPUT_MAIN table exists and nothing changes.
        /// </summary>
        public void RemoveAllExistingPropertyColumnNames(DataTable oDtProperty, int iObjectType, int iObjectId, int iObjectRevNo)
        {

            Dictionary<string, List<string>> diColumnNames = new Dictionary<string, List<string>>();
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> sCustomColumnNames = new List<string>();
            List<string> sParameters = new List<string>();
            List<string> sColumnNames = new List<string>();
            string sColumnName = string.Empty;
            try
            {
                List<SQL> SQLs = new List<SQL>();
                DataSet oData = new DataSet();
                DateTime dtProperty = new DateTime();
                DateTime dtValue = new DateTime();
                decimal decProperty = new decimal();
                decimal decValue = new decimal();
                double dblProperty = 0.0;
                double dblValue = 0.0;
                switch (iObjectType)
                {
                    case (int)CEnumerator.Objects.AssemblyHeader:
                        {
                            sParameters = new List<string>();
                            sParameters.Add(iObjectId.ToString());
                            SQLs = new List<SQL>();
                            SQLs.Add(new SQL
                            {
                                Query = CSQLManager.GetSQL(CEnumerator.Modules.Assembly, 1),
                                Parameter = sParameters
                            });
                            oData = oDBManager.GetData(SQLs);
                            // The table is renamed so the column loop can look it up by name. A
                            // null result from GetData makes this line throw, and the exception is
                            // reported by the catch below.
                            oData.Tables[0].TableName = "INPUT_MAIN";
                            break;
                        }
                    case (int)CEnumerator.Objects.Task:
                        {
                            sParameters = new List<string>();
                            sParameters.Add(iObjectId.ToString());
                            SQLs = new List<SQL>();
                            SQLs.Add(new SQL
                            {
                                Query = CSQLManager.GetSQL(CEnumerator.Modules.Schedule, 4),
                                Parameter = sParameters
                            });
                            oData = oDBManager.GetData(SQLs);
                            oData.Tables[0].TableName = "INPUT_MAIN";
                            break;
                        }
                }

                //Input_Main table
                for (int iCtr = 0; iCtr < oDtProperty.Columns.Count; iCtr++)
                {
                    sColumnName = oDtProperty.Columns[iCtr].ColumnName;
                    // IDOC_ID is never cleared. Columns missing from the stored row are left as
                    // they are.
                    if (sColumnName != "IDOC_ID" && oData.Tables.Contains("INPUT_MAIN") && oData.Tables["INPUT_MAIN"].Columns.Contains(sColumnName))
                    {
                        // If oDtProperty has no rows, Rows[0] throws and the catch reports it.
                        // Dates that fail to parse become DateTime.MinValue.
                        if (oData.Tables["INPUT_MAIN"].Columns[sColumnName].DataType == typeof(DateTime))
                        {
                            DateTime.TryParse(oDtProperty.Rows[0][sColumnName].ToString(), out dtProperty);
                            DateTime.TryParse(oData.Tables["INPUT_MAIN"].Rows[0][sColumnName].ToString(), out dtValue);
                            if (oDtProperty.Rows[0][sColumnName] != DBNull.Value)
                            {
                                // Dates are compared only to the minute. For example, 10:15:20 and
                                // 10:15:59 on the same day both format to "10:15", so the input is
                                // cleared.
                                if (dtProperty.ToString("dd-MM-yyyy HH:mm") != dtValue.ToString("dd-MM-yyyy HH:mm"))
                                {
                                    // fine
                                }
                                else
                                {
                                    oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                                }
                            }
                            else
                            {
                                oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                            }

                        }
                        else if (oData.Tables[0].Columns[sColumnName].DataType == typeof(decimal))
                        {
                            // Unparsable or empty values become 0. An empty input against a stored
                            // 0 therefore counts as equal, and the input is cleared.
                            decimal.TryParse(oDtProperty.Rows[0][sColumnName].ToString(), out decProperty);
                            decimal.TryParse(oData.Tables["INPUT_MAIN"].Rows[0][sColumnName].ToString(), out decValue);
                            if (decProperty != decValue)
                            {
                                //Fine
                            }
                            else
                            {
                                oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                            }
                        }
                        else if (oData.Tables[0].Columns[sColumnName].DataType == typeof(double))
                        {
                            // Doubles are compared exactly after parsing, so any difference in the
                            // parsed values keeps the input.
                            double.TryParse(oDtProperty.Rows[0][sColumnName].ToString(), out dblProperty);
                            double.TryParse(oData.Tables["INPUT_MAIN"].Rows[0][sColumnName].ToString(), out dblValue);
                            if (dblProperty != dblValue)
                            {
                                //Fine
                            }
                            else
                            {
                                oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                            }
                        }
                        else
                        {
                            if (oDtProperty.Rows[0][sColumnName] != DBNull.Value)
                            {
                                // Other types are compared as strings. A stored DBNull converts to
                                // an empty string, so an empty input string is cleared.
                                if (oDtProperty.Rows[0][sColumnName].ToString() != oData.Tables["INPUT_MAIN"].Rows[0][sColumnName].ToString())
                                {
                                    //Fine

                                }
                                else
                                {
                                    oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                                }
                            }
                            else
                            {
                                oDtProperty.Rows[0][sColumnName] = DBNull.Value;
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                sColumnNames = new List<string>();
                sColumnNames.Add(err.Message);
                // Columns already cleared before the exception remain DBNull.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MainRepository, (int)CMessageBank.MainRepository.eMethodException, sColumnNames, (int)CEnumerator.MessageType.CriticalError), "", -1, -1, "", (int)CEnumerator.MessageType.CriticalError);
            }
            finally
            {
                //Unloading Objects
                oDBManager = null;
                sCustomColumnNames = null;
                sParameters = null;
                sColumnNames = null;
            }

        }




    }
}
