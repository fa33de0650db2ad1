/*
 * Reads and maintains the links between a custom property class and its characteristics. Both read
 * methods first check View permission on the custom property template. They then fill a stored SQL
 * action with a class id comparison and fetch rows through CDBManager. ManageCustomCharClassLink
 * confirms the class exists and turns each requested characteristic change into a statement. It
 * passes the whole list to ExecuteSQL in one call and, on success, looks up the affected
 * characteristic names to write an audit entry. Every method reports problems through
 * moBaton.Messages instead of throwing, and every helper is constructed with the same moBaton by
 * reference.
 */
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using System;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Generic;
using Wrench_FileManager;
using Wrench_Radar;

using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.CustomProperties;
using System.Security.Cryptography;


namespace PelvaNix
{
    public partial class CCustomProperties
    {

        #region ReadObjects
        /// <summary>
        /// Returns the class/characteristic link rows, optionally for one class, restricted to the
        /// requested columns and sorted. If the security check is not Granted, nothing else runs
        /// and the empty DataResponse created below is returned with no message added here.
        /// </summary>
        public DataResponse GetCustomClassCharLinkList(DataRequest oDataRequest)
        {
            // The entry and exit diagnosis calls on this object bracket the method; the exit call
            // sits in finally so it runs on every path out of the try, early returns included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oParent = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataResponse oDataResponse = new DataResponse();

            List<string> loParamValues = null;
            List<string> loMsgParam = null;
            Dictionary<string, string> loSQL = null;

            string lcFilterCondition = string.Empty;
            string lcSortCondition = string.Empty;
            string lcFilterFields = string.Empty;
            // Stays -1 when the request names no class, which later selects the ">" comparison
            // instead of "=".
            int liClassID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                oDBManager = new CDBManager(ref moBaton);
                CSecurity oSec = new CSecurity(ref moBaton);

                if (oSec.CheckSecurity<CEnumerator.Masters.Security>(Objects.CustomPropertyTemplate, (int)Operations.View, CEnumerator.Masters.Security.CustomPropertyTemplate, moBaton.msLoginName) == SecurityAccess.Granted)
                {
                    #region Extract Request Criteria
                    if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                    {
                        // Only the first objectProperties entry is inspected, and only when its
                        // name is exactly CLASS_ID with a non-empty value; any later entries are
                        // ignored. A non-numeric value makes Convert.ToInt32 throw, and the catch
                        // below reports it as a SystemError message.
                        if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "CLASS_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        {
                            liClassID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                        }
                    }
                    #endregion

                    // Process Custom Filter Conditions 
                    oUtility = new CUtility(ref moBaton);
                    CDBManager oCDBMgr = new CDBManager(ref moBaton);

                    if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                    {
                        // The built condition is wrapped so it can be passed as the third template
                        // parameter, e.g. "X = 1" becomes " AND ( X = 1 )". An empty result leaves
                        // the parameter empty.
                        lcFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                        if (lcFilterCondition.Length > 0)
                            lcFilterCondition = " AND " + "( " + lcFilterCondition + " )";
                    }

                    #region Make Filter / Sort
                    // Convert Requested Filter Fields to comma seperated String
                    if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                    {
                        // Requested column names may contain only letters, digits, underscore or
                        // dot, because they are joined straight into the column list. Null entries
                        // skip the check. A rejected name throws, and the catch turns it into a
                        // SystemError message carrying "Invalid filter property name.".
                        if (oDataRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                        {
                            throw new ArgumentException("Invalid filter property name.");
                        }
                        lcFilterFields = string.Join(",", oDataRequest.filterProperties);
                    }
                    else
                    {
                        lcFilterFields = "CLASS_ID,CLASS_NAME";
                    }
                    // Convert Requested Sorting to comma seperated String
                    if (oDataRequest.sortByProperties != null && oDataRequest.sortByProperties.Count > 0)
                    {
                        lcSortCondition = string.Join(",", oDataRequest.sortByProperties);
                    }
                    else
                    {
                        lcSortCondition = "CLASS_NAME";
                    }
                    #endregion

                    loSQL = new Dictionary<string, string>();

                    loParamValues = new List<string>();
                    // Template parameters in order: comparison operator, class id, extra filter.
                    // With CLASS_ID 12 they are "=", "12", filter. With no class they are ">",
                    // "-1", filter.
                    loParamValues.Add((liClassID > 0) ? "=" : ">");
                    loParamValues.Add(liClassID.ToString());
                    loParamValues.Add(lcFilterCondition);

                    // Built inside out: GetSQL fills the stored action with the parameters,
                    // FilterFields restricts the selected columns to lcFilterFields, and MakeOrder
                    // applies lcSortCondition in ascending order. The query is stored under the
                    // key ClassCharLinks.
                    loSQL.Add("ClassCharLinks", CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertiesActions.PopulateCharMastersFilterProperties, loParamValues), lcFilterFields), lcSortCondition, DBManager.OrderBy.AscendingOrder));

                    oDataResponse = oCDBMgr.GetData(loSQL, false);

                    // A null result adds CharLinksNotFound and returns null to the caller.
                    // ProcessStatus is left as it was, not set to OK.
                    if (oDataResponse == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.CharLinksNotFound));
                        return oDataResponse;
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single message parameter, so the caller sees it
                // inside the SystemError message.
                loMsgParam = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.SystemError, loMsgParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                loParamValues = null;
                loMsgParam = null;
                oUtility = null;
            }
            return oDataResponse;
        }
        /// <summary>
        /// Returns the link rows and the characteristic details for one class. Unlike the list
        /// method, it requires a positive CLASS_ID and applies no column filter or sort.
        /// </summary>
        public DataResponse GetCustomClassCharLinkDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oParent = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataResponse oDataResponse = new DataResponse();

            List<string> loParamValues = null;
            List<string> loMsgParam = null;
            Dictionary<string, string> loSQL = null;

            int liClassID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                oDBManager = new CDBManager(ref moBaton);
                CSecurity oSec = new CSecurity(ref moBaton);

                if (oSec.CheckSecurity<CEnumerator.Masters.Security>(Objects.CustomPropertyTemplate, (int)Operations.View, CEnumerator.Masters.Security.CustomPropertyTemplate, moBaton.msLoginName) == SecurityAccess.Granted)
                {
                    #region Extract Request Criteria
                    if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "CLASS_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        {
                            liClassID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                        }
                    }
                    #endregion

                    // A missing, zero or negative class id stops here with INVALID_CLASS_ID and an
                    // Error status; the returned DataResponse is the empty one created above.
                    if (liClassID < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.INVALID_CLASS_ID));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Error;
                        return oDataResponse;
                    }

                    loSQL = new Dictionary<string, string>();

                    loParamValues = new List<string>();
                    loParamValues.Add((liClassID > 0) ? "=" : ">");
                    loParamValues.Add(liClassID.ToString());
                    // Empty third parameter, so the template gets no extra filter condition.
                    loParamValues.Add(string.Empty);
                    loSQL.Add("ClassCharLinks", CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertiesActions.PopulateCharMastersFilterProperties, loParamValues));

                    oDataResponse = oDBManager.GetData(loSQL, false);

                    if (oDataResponse == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.CharLinksNotFound));
                        return oDataResponse;
                    }

                    // loSQL still holds the ClassCharLinks entry. The GetData call below therefore
                    // receives both queries, and its response replaces the one obtained above.
                    loParamValues = new List<string>();
                    loParamValues.Add(liClassID.ToString());
                    // This action takes only the class id as its parameter.
                    loSQL.Add("ClassChars", CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertiesActions.PopulateCharMasterDetails, loParamValues));

                    oDataResponse = oDBManager.GetData(loSQL, false);

                    if (oDataResponse == null)
                    {
                        // A null second result reports ClassCharNotFound; the earlier response has
                        // already been overwritten, so null is returned.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.ClassCharNotFound));
                        return oDataResponse;
                    }

                    // OK is set only when both fetches returned a response.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.OK;
                }
            }
            catch (Exception ex)
            {
                loMsgParam = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, (int)CustomPropertiesMessage.SystemError, loMsgParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDBManager = null;
                loParamValues = null;
                loMsgParam = null;
            }
            return oDataResponse;
        }
        #endregion

        #region ManageObjects
        /// <summary>
        /// Applies one class's characteristic link changes and audits them. Returns Failure unless
        /// ExecuteSQL returns Success. A class-level Edit carrying IS_OBSOLETE is handled as a
        /// single obsolete update; otherwise each characteristic entry is handled by its own
        /// OPERATION_ID.
        /// </summary>
        public ReturnCode ManageCustomCharClassLink(CustomCharClassLinkMaster oCustomCharClassLinkMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eRetCode = ReturnCode.Failure;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CMaster oMaster = new CMaster(ref moBaton);
            DataSet loChar = null;
            DataSet loClass = null;
            DataSet loTemp = null;
            List<string> loSQLs = null;
            List<string> loMsgParam = null;
            List<CustomCharClassChars> customChar = null;
            int classID = -1;
            string className = string.Empty;
            string loCharName = string.Empty;
            string loCharIDs = string.Empty;
            string response = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionEntry);

                if (oCustomCharClassLinkMaster == null)
                {
                    // A null request is rejected before any database access.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomPropertyTemplate, (int)CustomPropertyMessages.CUSTOM_TEMPLATE_NULL));
                    return ReturnCode.Failure;
                }

                // Validation is delegated; on Failure this method returns at once without adding a
                // message of its own.
                if (ValidateManageCustomCharClassLink(oCustomCharClassLinkMaster) == ReturnCode.Failure)
                {
                    return ReturnCode.Failure;
                }

                classID = oCustomCharClassLinkMaster.CLASS_ID;

                #region Validate
                // Check If Class Ids are Valid
                loMsgParam = new List<string>();
                // loMsgParam serves here as the SQL parameter list, holding just the class id.
                loMsgParam.Add(classID.ToString());
                loClass = oDBMgr.GetData(CSQLManager.GetSQL(Modules.CustomPropertyTemplate, (int)CustomPropertyActions.GetCustomClassCharLinkProperties, loMsgParam), false);

                // The class must return at least one row; otherwise INVALID_CLASS is reported and
                // nothing is written.
                if ((loClass == null) || (loClass.Tables.Count == 0) || loClass.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomPropertyTemplate, (int)CustomPropertyMessages.INVALID_CLASS));
                    return ReturnCode.Failure;
                }

                // The name from the first row is used only in the audit text at the end.
                className = loClass.Tables[0].Rows[0]["CLASS_NAME"].ToString();
                #endregion

                #region MakeSQL
                // A class-level Edit with IS_OBSOLETE set takes this branch alone, and the
                // per-characteristic list is not turned into statements. The list is still read
                // for the audit names after a successful execute.
                if (oCustomCharClassLinkMaster.IS_OBSOLETE != null && oCustomCharClassLinkMaster.OPERATION_ID == (int)CustomCharClassLinkOperations.Edit)
                {
                    loChar = new DataSet();
                    loSQLs = new List<string>();
                    loMsgParam = new List<string>();
                    // MakeParm collects the column into loChar. GetSetStatement renders the
                    // collected columns, with the client time zone, as the first template
                    // parameter; the class id follows as the second.
                    CSQLManager.MakeParm(ref loChar, "IS_OBSOLETE", DBManager.DataTypes.NumberType, oCustomCharClassLinkMaster.IS_OBSOLETE.ToString(), DBManager.DBOperators.EqualsTo);
                    loMsgParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loChar));

                    loMsgParam.Add(classID.ToString());
                    loSQLs.Add(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.CustomCharClassLinkObsolete, loMsgParam));
                    // Starts the audit suffix, so the log text ends in " Obsoleted".
                    loCharName = " Obsoleted";
                }
                else
                {
                    if (oCustomCharClassLinkMaster.customCharClassChars != null && oCustomCharClassLinkMaster.customCharClassChars.Count > 0)
                    {

                        loSQLs = new List<string>();

                        // Copied to a list so entries can be read by index in the loop.
                        customChar = oCustomCharClassLinkMaster.customCharClassChars.ToList();

                        for (int idx = 0; idx < customChar.Count; idx++)
                        {

                            // Add builds a new link from the collected columns through the
                            // table-name overload of GetSQL. IS_OBSOLETE is always written as 0,
                            // and CHAR_ID is sent as a string type while CLASS_ID is a number.
                            if (customChar[idx].OPERATION_ID == (int)CustomCharClassLinkOperations.Add)
                            {
                                loChar = new DataSet();
                                CSQLManager.MakeParm(ref loChar, "CLASS_ID", DBManager.DataTypes.NumberType, classID.ToString(), DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loChar, "CHAR_ID", DBManager.DataTypes.StringType, customChar[idx].CHAR_ID.ToString(), DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loChar, "IS_OBSOLETE", DBManager.DataTypes.NumberType, "0", DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loChar, "MULTIPLE_LOV", DBManager.DataTypes.NumberType, customChar[idx].MULTIPLE_LOV.ToString(), DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loChar, "IS_MANDATORY", DBManager.DataTypes.NumberType, customChar[idx].IS_MANDATORY.ToString(), DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loChar, "INHERIT_ON_REVISE", DBManager.DataTypes.NumberType, customChar[idx].INHERIT_ON_REVISE.ToString(), DBManager.DBOperators.EqualsTo);
                                loSQLs.Add(CSQLManager.GetSQL("CUSTOM_CLASS_CHAR_MSTR", loChar));

                            }
                            else if (customChar[idx].OPERATION_ID == (int)CustomCharClassLinkOperations.Edit)
                            {
                                // Edit collects only the fields the request supplies, so nulls
                                // leave those columns unchanged. For example, an entry with only
                                // IS_MANDATORY = 1 yields a one-column update.
                                loChar = new DataSet();
                                if (customChar[idx].IS_OBSOLETE != null)
                                {
                                    CSQLManager.MakeParm(ref loChar, "IS_OBSOLETE", DBManager.DataTypes.NumberType, customChar[idx].IS_OBSOLETE.ToString(), DBManager.DBOperators.EqualsTo);
                                }
                                if (customChar[idx].MULTIPLE_LOV != null)
                                {
                                    CSQLManager.MakeParm(ref loChar, "MULTIPLE_LOV", DBManager.DataTypes.NumberType, customChar[idx].MULTIPLE_LOV.ToString(), DBManager.DBOperators.EqualsTo);
                                }
                                if (customChar[idx].IS_MANDATORY != null)
                                {
                                    CSQLManager.MakeParm(ref loChar, "IS_MANDATORY", DBManager.DataTypes.NumberType, customChar[idx].IS_MANDATORY.ToString(), DBManager.DBOperators.EqualsTo);
                                }
                                if (customChar[idx].INHERIT_ON_REVISE != null)
                                {
                                    CSQLManager.MakeParm(ref loChar, "INHERIT_ON_REVISE", DBManager.DataTypes.NumberType, customChar[idx].INHERIT_ON_REVISE.ToString(), DBManager.DBOperators.EqualsTo);
                                }
                                // When no field was supplied, nothing was collected and no update
                                // statement is added for this entry.
                                if (loChar != null && loChar.Tables.Count > 0 && loChar.Tables[0].Rows.Count > 0)
                                {
                                    loMsgParam = new List<string>();
                                    loMsgParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loChar));
                                    // Parameter order for the update action: set clause, class id,
                                    // characteristic id.
                                    loMsgParam.Add(classID.ToString());
                                    loMsgParam.Add(customChar[idx].CHAR_ID.ToString());
                                    loSQLs.Add(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.UpdateCustomCharClassLink, loMsgParam));
                                }
                            }
                            else if (customChar[idx].OPERATION_ID == (int)CustomCharClassLinkOperations.Delete)
                            {
                                // Delete emits two statements with the same class and
                                // characteristic parameters, the link delete first and then
                                // DeleteCustomClassChar. Entries whose OPERATION_ID matches none
                                // of the three operations add nothing.
                                loMsgParam = new List<string>();
                                loMsgParam.Add(classID.ToString());
                                loMsgParam.Add(customChar[idx].CHAR_ID.ToString());
                                loSQLs.Add(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.DeleteCustomCharClassLink, loMsgParam));
                                loSQLs.Add(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.DeleteCustomClassChar, loMsgParam));
                            }
                        }
                    }

                }

                #endregion

                #region Execute Sql
                // ExecuteSQL runs only when at least one statement was built. Otherwise eRetCode
                // stays Failure, so no audit entry is written and Failure is returned.
                if (loSQLs.Count > 0)
                {
                    eRetCode = oDBMgr.ExecuteSQL(loSQLs);
                }
                // The name lookups run only after the changes were executed successfully.
                if (eRetCode == ReturnCode.Success)
                {
                    // The distinct ids of added entries are joined by commas into one parameter,
                    // e.g. 5, 7, 5 gives "5,7". The names found are appended to the suffix
                    // followed by " added;". The edit and delete blocks below do the same with "
                    // updated;" and " removed;".
                    if (oCustomCharClassLinkMaster.customCharClassChars != null && oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Add).Count() > 0)
                    {
                        response = string.Join(",", oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Add).Select(a => a.CHAR_ID.ToString()).Distinct().ToList());
                        loMsgParam = new List<string>();
                        loMsgParam.Add(response);
                        loChar = oDBMgr.GetData(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.GetCustomCharMstrProperties, loMsgParam), false);
                        if (loChar != null && loChar.Tables.Count > 0 && loChar.Tables[0].Rows.Count > 0)
                        {
                            // Duplicate names are removed before joining, so the audit text lists
                            // each name once.
                            loCharIDs = string.Join(",", loChar.Tables[0].AsEnumerable().Select(row => row.Field<string>("CHAR_NAME")).Distinct().ToArray());
                            loCharName = string.Concat(loCharName, loCharIDs, " added;");
                        }
                    };

                    if (oCustomCharClassLinkMaster.customCharClassChars != null && oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Edit).Count() > 0)
                    {
                        // Same lookup as for Add, over the distinct ids of entries marked Edit.
                        response = string.Join(",", oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Edit).Select(a => a.CHAR_ID.ToString()).Distinct().ToList());
                        loMsgParam = new List<string>();
                        loMsgParam.Add(response);
                        loChar = oDBMgr.GetData(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.GetCustomCharMstrProperties, loMsgParam), false);
                        if (loChar != null && loChar.Tables.Count > 0 && loChar.Tables[0].Rows.Count > 0)
                        {
                            loCharIDs = string.Join(",", loChar.Tables[0].AsEnumerable().Select(row => row.Field<string>("CHAR_NAME")).Distinct().ToArray());
                            loCharName = string.Concat(loCharName, loCharIDs, " updated;");
                        }
                    };

                    if (oCustomCharClassLinkMaster.customCharClassChars != null && oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Delete).Count() > 0)
                    {
                        // The names for removed entries are looked up after the delete statements
                        // have already run.
                        response = string.Join(",", oCustomCharClassLinkMaster.customCharClassChars.Where(a => a.OPERATION_ID == (int)CustomCharClassLinkOperations.Delete).Select(a => a.CHAR_ID.ToString()).Distinct().ToList());
                        loMsgParam = new List<string>();
                        loMsgParam.Add(response);
                        loChar = oDBMgr.GetData(CSQLManager.GetSQL(Modules.CustomProperties, (int)CustomPropertyActions.GetCustomCharMstrProperties, loMsgParam), false);
                        if (loChar != null && loChar.Tables.Count > 0 && loChar.Tables[0].Rows.Count > 0)
                        {
                            loCharIDs = string.Join(",", loChar.Tables[0].AsEnumerable().Select(row => row.Field<string>("CHAR_NAME")).Distinct().ToArray());
                            loCharName = string.Concat(loCharName, loCharIDs, " removed;");
                        }
                    };
                    // Logged as an Edit against the class id, whatever mix of operations ran. For
                    // the obsolete path with class "Pump", the text is "Characteristics Class
                    // Master Pump Obsoleted".
                    oMaster.LogOperation(CEnumerator.Masters.Operations.Edit, (int)Objects.CustomCharClassLink, classID, "Characteristics Class Master " + className + loCharName);
                }
                #endregion
            }

            catch (Exception ex)
            {
                // If the exception comes after ExecuteSQL succeeded, for instance during the name
                // lookups or logging, eRetCode is already Success and is still returned alongside
                // this error message.
                loMsgParam = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomPropertyTemplate, (int)CustomPropertyActions.ErrManageCustomCharClassLink, loMsgParam));
            }
            finally
            {
                // Runs on every exit from the try, including the early Failure returns, so the
                // exit diagnosis always pairs with the entry call.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.FunctionExit);
                oDiag = null;
                oDBMgr = null;
                loChar = null;
                loMsgParam = null;
                loSQLs = null;
                oMaster = null;
                loClass = null;
                loTemp = null;
                customChar = null;
            }

            return eRetCode;
        }
        #endregion

    }
}
