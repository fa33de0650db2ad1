/*
 * Loads the stored details of one certificate of payment into the response. The id and an optional
 * list of section codes are read from the request properties, and a missing or non-positive id is
 * rejected. The read is also refused if any COP_OPERATION_LOG row matches the id with operation
 * type 3, or if the login lacks view access. One named SQL query is then built for each requested
 * section, with any request filter appended, and all of them run in one call. Every exit sets the
 * process status from the return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Utilities.CTools;
using Wrench_Radar;
using System.Net.Sockets;
using System.Net.Security;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        /// <summary>
        /// Method to GetCOPDetails
        /// </summary>
        public CEnumerator.ReturnCode GetCOPDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as Failure so every early return and the catch path report failure; only the
            // line before the final successful return sets Success.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics diagnostics = new(ref moBaton);
            CDBManager DBManager = new(ref moBaton);
            CUtility Utility = new(ref moBaton);
            CSecurity Security = new(ref moBaton);
            CTools Tools = new(ref moBaton);
            DataSet oDataSet;
            List<string> ParamList = new List<string>();
            List<string> ParamValues = null;
            Dictionary<string, string> sqlQueries = null; // To hold multiple SQL queries
            List<int> objectTypesToFetch = null;
            string sFilterConditionSQL = string.Empty;
            // -1 means no id was supplied; it stays so when no COP_ID property carries an int or
            // long value.
            int iCOPID = -1;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Certificate_of_Payment, 2, null));
                    return returnCode;
                }

                // Property names are matched case-insensitively through ToUpper. If COP_ID appears
                // more than once, the last integer value wins.
                foreach (ObjectProperty oObjectProperties in oDataRequest.objectProperties)
                {
                    if (oObjectProperties.PROPERTY is string && oObjectProperties.PROPERTY.ToUpper().Equals("COP_ID"))
                    {
                        if (oObjectProperties.PROPERTY_VALUE is long || oObjectProperties.PROPERTY_VALUE is int)
                        {
                            iCOPID = Convert.ToInt32(oObjectProperties.PROPERTY_VALUE);
                        }
                    }

                    // A single number becomes a one-item list, a List<int> is used as is, and
                    // other values are converted through ToObject. A later COP_PROPERTIES entry
                    // replaces an earlier one. With no such entry the list stays null, which later
                    // means fetch every section.
                    if (oObjectProperties.PROPERTY is string && oObjectProperties.PROPERTY.ToUpper().Equals("COP_PROPERTIES"))
                    {
                        if (oObjectProperties.PROPERTY_VALUE is long || oObjectProperties.PROPERTY_VALUE is int)
                        {
                            objectTypesToFetch = new();
                            objectTypesToFetch.Add((int)oObjectProperties.PROPERTY_VALUE);
                        }
                        else if (oObjectProperties.PROPERTY_VALUE is List<int>)
                        {
                            objectTypesToFetch = new();
                            objectTypesToFetch = oObjectProperties.PROPERTY_VALUE;
                        }
                        else if (oObjectProperties.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            objectTypesToFetch = new();
                            objectTypesToFetch.AddRange(oObjectProperties.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // Covers both the unsupplied -1 and zero or negative ids, and reports the same
                // message 2 as a null request.
                if (iCOPID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Certificate_of_Payment, 2, null));
                    return returnCode;
                }

                oDataSet = new();

                // Both parameters together form the row-count condition, for example COP_ID 42
                // with OPERATION_TYPE 3.
                CSQLManager.MakeParm(ref oDataSet, "COP_ID", CEnumerator.DBManager.DataTypes.Integer, iCOPID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, 3.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                
                // One matching log row is enough to stop the read, with message 34.
                if (DBManager.GetRowCount("COP_OPERATION_LOG", "COP_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Certificate_of_Payment, 34, null));
                    return returnCode;
                }

                CSecurity oSecurity = new(ref moBaton);

                // Any result other than HasAccess returns Failure without adding a message here.
                if (oSecurity.CheckSecurity<CEnumerator.CertificateOfPayment.Security>(CEnumerator.Objects.Certificate_Of_Payment, iCOPID, CEnumerator.CertificateOfPayment.Security.View, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.HasAccess)
                {
                    return returnCode;
                }

                // The filter is wrapped in parentheses and prefixed with AND so it can be appended
                // to each section's conditions. For example, a generated condition "X = 1" becomes
                // " AND ( X = 1 )". An empty result leaves the string empty, so no clause is
                // added.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterConditionSQL = Utility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilterConditionSQL.Length > 0)
                    {
                        sFilterConditionSQL = " AND " + "( " + sFilterConditionSQL + " )";
                    }
                }

                // Dictionary keys name the result sets. Section codes map as 1 details, 2 items, 3
                // attachments, 4 other payment items, 5 bank instrument details and 6 objects,
                // using SQL templates 3 to 8, which are filled in order from ParamValues.
                sqlQueries = new();

                // A null list selects all six sections. A list such as [2, 5] adds only COP_ITEMS
                // and COP_BANK_INSTRUMENT_DETAILS. Codes outside 1 to 6 add nothing, so GetData
                // can receive an empty dictionary.
                if (objectTypesToFetch == null || objectTypesToFetch.Contains(1))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    // The details query takes the language-specific DESCRIPTION field instead of
                    // the filter, so request filters never narrow it.
                    ParamValues.Add(Tools.GetLanguageSpecificField("DESCRIPTION"));
                    sqlQueries.Add("COP_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 3, ParamValues));
                }

                if (objectTypesToFetch == null || objectTypesToFetch.Contains(3))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    ParamValues.Add(sFilterConditionSQL);
                    sqlQueries.Add("COP_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 4, ParamValues));
                }

                if (objectTypesToFetch == null || objectTypesToFetch.Contains(2))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    ParamValues.Add(sFilterConditionSQL);
                    sqlQueries.Add("COP_ITEMS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 5, ParamValues));
                }

                if (objectTypesToFetch == null || objectTypesToFetch.Contains(4))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    ParamValues.Add(sFilterConditionSQL);
                    sqlQueries.Add("COP_OTHER_PAYMENT_ITEMS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 6, ParamValues));
                }

                if (objectTypesToFetch == null || objectTypesToFetch.Contains(5))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    ParamValues.Add(sFilterConditionSQL);
                    // This template takes a third value, the language-specific DESCRIPTION field,
                    // after the filter.
                    ParamValues.Add(Tools.GetLanguageSpecificField("DESCRIPTION"));
                    sqlQueries.Add("COP_BANK_INSTRUMENT_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 7, ParamValues));
                }

                if (objectTypesToFetch == null || objectTypesToFetch.Contains(6))
                {
                    ParamValues = new();
                    ParamValues.Add(iCOPID.ToString());
                    ParamValues.Add(sFilterConditionSQL);
                    sqlQueries.Add("COP_OBJECTS", CSQLManager.GetSQL(CEnumerator.Modules.Certificate_of_Payment, 8, ParamValues));
                }

                // All queries go to the database in one call, and only the DataList of the result
                // is copied into the response.
                oDataResponse.DataList = DBManager.GetData(sqlQueries).DataList;

                returnCode = CEnumerator.ReturnCode.Success;

                return returnCode;
            }
            catch (Exception ex)
            {
                // The exception text is the only parameter of message 1. returnCode is still
                // Failure here, so the method returns Failure after the finally block.
                ParamList = new();
                ParamList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Certificate_of_Payment, 1, ParamList));
            }
            finally
            {

                // Runs after the returns and after the catch, so ProcessStatus always matches the
                // code the method returns.
                moBaton.Messages.ProcessStatus = (int)returnCode;

                // Pairs with the entry diagnosis at the start of the try block, so every call that
                // gets past construction logs both.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                diagnostics = null;
                DBManager = null;
                ParamList = null;
                ParamValues = null;
                sqlQueries = null;
                Utility = null;
                Tools = null;
            }

            return returnCode;
        }
    }
}
