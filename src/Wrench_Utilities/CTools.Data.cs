using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;

namespace Wrench_Utilities
{
    /// <summary>
    /// Helpers that read, cut and convert the input and output data sets.
    /// </summary>
    public partial class CTools
    {
        #region Constants

        /// <summary>Column that ties the rows of an input data set to one process.</summary>
        private const string PROCESS_ID_COLUMN = "PROCESS_ID";

        #endregion

        #region Input data

        /// <summary>
        /// Checks a request object against the validation attributes of its contract (and of the contracts it holds).
        /// Each broken rule becomes a message in the list.
        /// </summary>
        /// <typeparam name="T">Contract type.</typeparam>
        /// <param name="oRequest">The request.</param>
        /// <param name="roMessages">Receives one message per broken rule.</param>
        /// <returns>True when the request is given and breaks no rule.</returns>
        public bool ValidateInputData<T>(T oRequest, ref List<CMessage> roMessages)
        {
            if (roMessages == null)
            {
                roMessages = new List<CMessage>();
            }
            if (oRequest == null)
            {
                roMessages.Add(new CMessage(typeof(T).Name + " is required."));
                return false;
            }
            int iBefore = roMessages.Count;
            ValidateObject(oRequest, roMessages, new HashSet<object>());
            return roMessages.Count == iBefore;
        }

        /// <summary>
        /// Validates one object and walks into its contract-typed properties and lists.
        /// </summary>
        private static void ValidateObject(object oValue, List<CMessage> oMessages, HashSet<object> oSeen)
        {
            if (oValue == null || oValue is string || oValue.GetType().IsPrimitive || oValue.GetType().IsEnum || !oSeen.Add(oValue))
            {
                return;
            }
            if (oValue is System.Collections.IEnumerable oItems)
            {
                foreach (object oItem in oItems)
                {
                    ValidateObject(oItem, oMessages, oSeen);
                }
                return;
            }
            if (oValue.GetType().Namespace == null || !oValue.GetType().Namespace.StartsWith("Wrench_DataContract", StringComparison.Ordinal))
            {
                return;
            }
            List<ValidationResult> oResults = new List<ValidationResult>();
            Validator.TryValidateObject(oValue, new ValidationContext(oValue), oResults, true);
            oMessages.AddRange(oResults.Select(r => new CMessage(r.ErrorMessage)));
            foreach (System.Reflection.PropertyInfo oProperty in oValue.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.CanRead))
            {
                ValidateObject(oProperty.GetValue(oValue), oMessages, oSeen);
            }
        }

        /// <summary>
        /// The part of a multi-process input data set that belongs to one process: every table with a
        /// PROCESS_ID column keeps only that process's rows.
        /// </summary>
        /// <typeparam name="T">DataSet.</typeparam>
        /// <param name="lProcessId">The process.</param>
        /// <param name="oDsInput">The whole input.</param>
        /// <param name="bKeepCommonTables">True to copy the tables without a PROCESS_ID column whole; false leaves them empty.</param>
        public T GetSingleProcessInputData<T>(long lProcessId, DataSet oDsInput, bool bKeepCommonTables = true) where T : DataSet, new()
        {
            T oDsProcess = new T();
            if (oDsInput == null)
            {
                return oDsProcess;
            }
            foreach (DataTable oDtInput in oDsInput.Tables)
            {
                DataTable oDtProcess = oDtInput.Clone();
                bool bPerProcess = oDtInput.Columns.Contains(PROCESS_ID_COLUMN);
                foreach (DataRow oRow in oDtInput.Rows)
                {
                    if (oRow.RowState == DataRowState.Deleted)
                    {
                        continue;
                    }
                    if (bPerProcess ? Convert.ToString(oRow[PROCESS_ID_COLUMN]) == lProcessId.ToString() : bKeepCommonTables)
                    {
                        oDtProcess.ImportRow(oRow);
                    }
                }
                oDsProcess.Tables.Add(oDtProcess);
            }
            return oDsProcess;
        }

        /// <summary>
        /// Collects the messages on the baton into one text (one message per line).
        /// </summary>
        /// <param name="lProcessId">The process the messages belong to.</param>
        /// <param name="rsMessage">Receives the text.</param>
        public void ManageMessage(long lProcessId, ref string rsMessage)
        {
            string sCodes = string.Empty;
            ManageMessage(lProcessId, ref rsMessage, ref sCodes);
        }

        /// <summary>
        /// Collects the messages on the baton into one text and their codes into a comma separated list.
        /// </summary>
        public void ManageMessage(long lProcessId, ref string rsMessage, ref string rsErrorCodes)
        {
            List<string> oTexts = new List<string>();
            List<string> oCodes = new List<string>();
            for (int i = 0; moBaton.Messages != null && i < moBaton.Messages.Count; i++)
            {
                CMessage oMessage = moBaton.Messages[i];
                oTexts.Add(oMessage.ToString());
                if (oMessage.Code != 0)
                {
                    oCodes.Add(oMessage.Code.ToString());
                }
            }
            rsMessage = string.Join(Environment.NewLine, oTexts);
            rsErrorCodes = string.Join(",", oCodes);
        }

        /// <summary>
        /// Adds one (column, type, value, operator) row to a parameter data set, as CSQLManager.MakeParm does.
        /// </summary>
        public void MakeParm(ref DataSet roDsParameters, string sColumn, CEnumerator.DBManager.DataTypes eType, string sValue, CEnumerator.DBManager.DBOperators eOperator)
        {
            CSQLManager.MakeParm(ref roDsParameters, sColumn, eType, sValue, eOperator);
        }

        /// <summary>
        /// Adds to a table of affected objects the row of one object touched by a process.
        /// </summary>
        /// <param name="roDtAffectivity">The table; made when null.</param>
        public void FillAffectivityDetails(ref DataTable roDtAffectivity, int iProcessId, int iObjectId, CEnumerator.Objects eObjectType, CEnumerator.Document.Operations eOperation, string sDescription)
        {
            if (roDtAffectivity == null)
            {
                roDtAffectivity = new DataTable("AFFECTIVITY_DETAILS");
                roDtAffectivity.Columns.Add(PROCESS_ID_COLUMN, typeof(int));
                roDtAffectivity.Columns.Add("OBJECT_ID", typeof(int));
                roDtAffectivity.Columns.Add("OBJECT_TYPE", typeof(int));
                roDtAffectivity.Columns.Add("OPERATION_ID", typeof(int));
                roDtAffectivity.Columns.Add("DESCRIPTION", typeof(string));
            }
            roDtAffectivity.Rows.Add(iProcessId, iObjectId, (int)eObjectType, (int)eOperation, sDescription);
        }

        #endregion

        #region Output data

        /// <summary>
        /// Turns a data set into the response shape: table name to rows, each row a list of (field, value, type).
        /// </summary>
        public Dictionary<string, List<List<BaseDataType>>> DataSetToList(DataSet oDataSet)
        {
            Dictionary<string, List<List<BaseDataType>>> oList = new Dictionary<string, List<List<BaseDataType>>>();
            if (oDataSet == null)
            {
                return oList;
            }
            foreach (DataTable oTable in oDataSet.Tables)
            {
                List<List<BaseDataType>> oRows = new List<List<BaseDataType>>();
                foreach (DataRow oRow in oTable.Rows)
                {
                    oRows.Add(oTable.Columns.Cast<DataColumn>().Select(c => new BaseDataType
                    {
                        FieldName = c.ColumnName,
                        Value = oRow[c] == DBNull.Value ? null : oRow[c],
                        ValueType = (int)GetDataType(c.DataType)
                    }).ToList());
                }
                oList[oTable.TableName] = oRows;
            }
            return oList;
        }

        /// <summary>
        /// A response whose data list holds the tables of the data set.
        /// </summary>
        public DataResponse ConvertDataSetToDataResponse(DataSet oDataSet)
        {
            return new DataResponse { Token = moBaton.msToken, DataList = DataSetToList(oDataSet) };
        }

        /// <summary>
        /// The data set as JSON text (table name to array of rows).
        /// </summary>
        public string DataSetToJson(DataSet oDataSet)
        {
            return JsonConvert.SerializeObject(oDataSet, Formatting.Indented);
        }

        /// <summary>
        /// Renames the columns of a table by a map of old name to new name; columns not in the map keep their names.
        /// </summary>
        public void ChangeColumnName(ref DataTable roDtTable, Dictionary<string, string> oNames)
        {
            if (roDtTable == null || oNames == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> oName in oNames)
            {
                if (roDtTable.Columns.Contains(oName.Key) && !string.IsNullOrEmpty(oName.Value) && !roDtTable.Columns.Contains(oName.Value))
                {
                    roDtTable.Columns[oName.Key].ColumnName = oName.Value;
                }
            }
        }

        /// <summary>
        /// Looks for a cycle in the references of a table: each row points from its node column to its reference column.
        /// </summary>
        /// <param name="roDtReferences">The references.</param>
        /// <param name="rbIsCyclic">Set to true when some node reaches itself.</param>
        /// <param name="sNodeColumn">Column of the node.</param>
        /// <param name="sReferenceColumn">Column of the node it points to.</param>
        /// <returns>Success when the check ran, Failure when it could not.</returns>
        public CEnumerator.ReturnCode CheckCyclicRefExists(ref DataTable roDtReferences, ref bool rbIsCyclic, string sNodeColumn, string sReferenceColumn)
        {
            rbIsCyclic = false;
            if (roDtReferences == null || !roDtReferences.Columns.Contains(sNodeColumn) || !roDtReferences.Columns.Contains(sReferenceColumn))
            {
                return CEnumerator.ReturnCode.Failure;
            }
            Dictionary<string, List<string>> oEdges = new Dictionary<string, List<string>>();
            foreach (DataRow oRow in roDtReferences.Rows)
            {
                string sNode = oRow[sNodeColumn].ToString().Trim(), sReference = oRow[sReferenceColumn].ToString().Trim();
                if (sNode.Length == 0 || sReference.Length == 0)
                {
                    continue;
                }
                if (!oEdges.ContainsKey(sNode))
                {
                    oEdges[sNode] = new List<string>();
                }
                oEdges[sNode].Add(sReference);
            }
            Dictionary<string, int> oState = new Dictionary<string, int>();
            foreach (string sStart in oEdges.Keys)
            {
                if (!oState.ContainsKey(sStart) && HasCycle(sStart, oEdges, oState))
                {
                    rbIsCyclic = true;
                    break;
                }
            }
            return CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// Depth-first walk; state 1 = on the path, 2 = done.
        /// </summary>
        private static bool HasCycle(string sNode, Dictionary<string, List<string>> oEdges, Dictionary<string, int> oState)
        {
            oState[sNode] = 1;
            List<string> oNext;
            if (oEdges.TryGetValue(sNode, out oNext))
            {
                foreach (string sNext in oNext)
                {
                    int iState;
                    oState.TryGetValue(sNext, out iState);
                    if (iState == 1 || (iState == 0 && HasCycle(sNext, oEdges, oState)))
                    {
                        return true;
                    }
                }
            }
            oState[sNode] = 2;
            return false;
        }

        /// <summary>
        /// The data type a column of the given CLR type carries.
        /// </summary>
        private static CEnumerator.DBManager.DataTypes GetDataType(Type oType)
        {
            if (oType == typeof(int) || oType == typeof(long) || oType == typeof(short) || oType == typeof(byte))
            {
                return CEnumerator.DBManager.DataTypes.Integer;
            }
            if (oType == typeof(decimal) || oType == typeof(double) || oType == typeof(float))
            {
                return CEnumerator.DBManager.DataTypes.Decimal;
            }
            if (oType == typeof(DateTime))
            {
                return CEnumerator.DBManager.DataTypes.DateTime;
            }
            if (oType == typeof(bool))
            {
                return CEnumerator.DBManager.DataTypes.Boolean;
            }
            return oType == typeof(byte[]) ? CEnumerator.DBManager.DataTypes.Binary : CEnumerator.DBManager.DataTypes.String;
        }

        #endregion
    }
}
