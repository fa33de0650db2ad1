/*
 * Turns one request for a project's RFI type into a batch of SQL statements and runs them in a
 * single ExecuteSQL call. The request's detail record picks one of three paths: delete the type,
 * add it, or update only the fields that were supplied. User groups on the request are then queued
 * for removal or insertion under the same order and type ids. The outcome is reported as a return
 * code, and on the null-request and exception paths an error message is also added to the shared
 * baton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract.Projects;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Success only when at least one statement was queued and ExecuteSQL reports
        /// Success, and NothingToDo when the batch is empty. Every other exit, including a null
        /// request, failed validation, a thrown exception or a failed execution, leaves the initial
        /// Exception code in place.
        /// </summary>
        public CEnumerator.ReturnCode ManageProjectRFITypes(ProjectRFITypes projectRFITypes)
        {
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.Exception;
            // The diagnostics object is built before the try block, so a failure in its
            // constructor is not turned into a baton message by the catch below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lstMessageArgs = null;
            List<string> lstAllSQL = null;
            CTools oTools = null;
            DataSet dsData = null;
            List<string> tempArgs = null;

            List<RFITypeUserGroups> lstRFITypeUserGroups = new List<RFITypeUserGroups>();
            List<RFITypeUserGroups> lstNewRFITypeUserGroups = new List<RFITypeUserGroups>();

            string sSetStatements = string.Empty;
            // Both ids default to -1 so they stay defined when the request leaves them null; they
            // are used by every path below, including the user-group statements.
            int iRFITypeId = -1;
            int iOrderId = -1;            

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exception);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (projectRFITypes == null)
                {
                    // This is the only early exit that adds a message here; the caller sees
                    // Exception together with this error.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
                    return retVal;
                }

                // Validation is expected to record its own user message, so this branch returns
                // without adding one. It answers -1 on each refusal and SUCCESS only when all checks pass (CProjects.ValidateManageProjectRFITypes).
                if (ValidateManageProjectRFITypes(projectRFITypes) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return retVal;                 
                }

                lstAllSQL = new List<string>();
                #region RFIType
                // User-group handling is nested inside this block too, so a request with null
                // RFITypeDetails queues nothing at all and ends as NothingToDo, even if it carries
                // user groups.
                if (projectRFITypes.RFITypeDetails != null)
                {
                   
                    // int.TryParse writes 0 into its out argument when parsing fails, so a value
                    // that does not parse as an int yields 0 here, not the -1 default.
                    if (projectRFITypes.RFITypeDetails.RFI_TYPE_ID != null)
                        int.TryParse(projectRFITypes.RFITypeDetails.RFI_TYPE_ID.ToString(), out iRFITypeId);

                    if (projectRFITypes.RFITypeDetails.ORDER_ID != null)
                        int.TryParse(projectRFITypes.RFITypeDetails.ORDER_ID.ToString(), out iOrderId);
                    
                    // OPERATION_ID is read with .Value, so a null operation id throws at this
                    // point and the request ends in the catch block with an Exception result.
                    if (projectRFITypes.RFITypeDetails.OPERATION_ID.Value == (int)CEnumerator.RFITypeOperationEnum.Delete)
                    {                        
                        // Both delete templates take the order id first and the RFI type id
                        // second, so these two arguments must stay in this order.
                        tempArgs = new List<string>();
                        tempArgs.Add(iOrderId.ToString());
                        tempArgs.Add(iRFITypeId.ToString());
                        lstAllSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2165, tempArgs));
                        lstAllSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2166, tempArgs));
                    }
                    else if (projectRFITypes.RFITypeDetails.OPERATION_ID.Value == (int)CEnumerator.RFITypeOperationEnum.Add)
                    {
                        dsData = new DataSet();
                        // A detail field is added as a parameter only when it is neither null nor
                        // int.MinValue, so omitted fields are simply absent from the generated
                        // statement.
                        if (iRFITypeId != int.MinValue)
                            CSQLManager.MakeParm(ref dsData, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, iRFITypeId.ToString(), CEnumerator.DBManager.DBOperators.Normal);

                        if (projectRFITypes.RFITypeDetails.ORDER_ID != null)
                        {
                            if (projectRFITypes.RFITypeDetails.ORDER_ID != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }

                        if (projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID != null)
                        {
                            if (projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }

                        if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR != null)
                        {
                            if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "RFI_COORDINATOR", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.RFI_COORDINATOR.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }
                        if (projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY != null)
                        {
                            if (projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "IS_RFI_COORDINATOR_MANDATORY", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_HIGH != null)
                        {
                            if (projectRFITypes.RFITypeDetails.AGEING_DAYS_HIGH != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_HIGH.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_LOW != null)
                        {
                            if (projectRFITypes.RFITypeDetails.AGEING_DAYS_LOW != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_LOW.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_MEDIUM != null)
                        {
                            if (projectRFITypes.RFITypeDetails.AGEING_DAYS_MEDIUM != int.MinValue)
                                CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_MEDIUM.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        }

                        // The creator and creation date are always added, with the creator taken
                        // from the baton's current user and the date formatted through CTools.
                        CSQLManager.MakeParm(ref dsData, "CREATED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        CSQLManager.MakeParm(ref dsData, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.All, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMdd), CEnumerator.DBManager.DBOperators.Normal);

                        // The statement is built from the table name and whatever parameters the
                        // DataSet holds at this point.
                        lstAllSQL.Add(CSQLManager.GetSQL("ORDER_RFI_TYPES", dsData));
                    }
                    else if (projectRFITypes.RFITypeDetails.OPERATION_ID.Value == (int)CEnumerator.RFITypeOperationEnum.Update)
                    {
                        dsData = new DataSet();
                        tempArgs = new List<string>();
                     

                        // Unlike the add path, fields here are filtered only on null, so an
                        // int.MinValue value is passed through into the set clause.
                        if (projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID != null)
                            CSQLManager.MakeParm(ref dsData, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR != null)
                           CSQLManager.MakeParm(ref dsData, "RFI_COORDINATOR", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.RFI_COORDINATOR.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        if (projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY != null)
                            CSQLManager.MakeParm(ref dsData, "IS_RFI_COORDINATOR_MANDATORY", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_HIGH != null)
                            CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_HIGH.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_LOW != null)
                            CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_LOW.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                        if (projectRFITypes.RFITypeDetails.AGEING_DAYS_MEDIUM != null)
                            CSQLManager.MakeParm(ref dsData, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.Numeric, projectRFITypes.RFITypeDetails.AGEING_DAYS_MEDIUM.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                                           
                        // The set clause is built from the collected parameters using the client's
                        // time zone; if no field was supplied it comes back empty and no update
                        // statement is queued.
                        sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsData);

                        if (sSetStatements.Length > 0)
                        {
                            tempArgs = new List<string>();
                            tempArgs.Add(sSetStatements);
                            // This template takes the set clause, then the RFI type id, then the
                            // order id, which is the reverse of the id order used by the delete
                            // templates.
                            tempArgs.Add(iRFITypeId.ToString());
                            tempArgs.Add(iOrderId.ToString());
                            lstAllSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1051, tempArgs));
                        }
                    }

                    if (projectRFITypes.RFITypeUserGroups != null)
                    {

                        //delete the user groups marked for deletion
                        lstRFITypeUserGroups = projectRFITypes.RFITypeUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.RFITypeOperationEnum.Delete).ToList();
                        if (lstRFITypeUserGroups != null && lstRFITypeUserGroups.Count > 0)
                        {
                            tempArgs = new List<string>();
                            tempArgs.Add(iOrderId.ToString());
                            tempArgs.Add(iRFITypeId.ToString());
                            // The selected codes become one comma-separated list with duplicates
                            // removed, and a null code is written as -1; for example, codes 5,
                            // null, 5 and 7 give "5,-1,7".
                            tempArgs.Add(string.Join(",", lstRFITypeUserGroups.Select(x =>
                            {
                                if (x.USER_GROUP_CODE != null)
                                    return x.USER_GROUP_CODE;
                                return -1;
                            }).Distinct().ToList()));
                            lstAllSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2164, tempArgs));
                        }
                        
                    }
                    if (projectRFITypes.RFITypeUserGroups != null)
                    {
                        // New groups are inserted only when the type is being added or updated, so
                        // groups marked Add on a type being deleted are ignored.
                        if ( projectRFITypes.RFITypeDetails.OPERATION_ID.Value == (int)CEnumerator.RFITypeOperationEnum.Update ||
                            projectRFITypes.RFITypeDetails.OPERATION_ID.Value == (int)CEnumerator.RFITypeOperationEnum.Add )
                        {
                            lstNewRFITypeUserGroups = projectRFITypes.RFITypeUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.RFITypeOperationEnum.Add).ToList();
                            if (lstNewRFITypeUserGroups != null && lstNewRFITypeUserGroups.Count > 0)
                            {
                                for (int i = 0; i < lstNewRFITypeUserGroups.Count(); i++)
                                {
                                    dsData = new DataSet();

                                    CSQLManager.MakeParm(ref dsData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                                    // USER_GROUP_CODE is read with .Value, so a group marked Add
                                    // with a null code throws here and the whole batch is
                                    // abandoned before anything runs.
                                    CSQLManager.MakeParm(ref dsData, "USER_GROUP_CODE", CEnumerator.DBManager.DataTypes.Numeric, lstNewRFITypeUserGroups[i].USER_GROUP_CODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Normal);
                                    CSQLManager.MakeParm(ref dsData, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, iRFITypeId.ToString(), CEnumerator.DBManager.DBOperators.Normal);

                                    // These statements are queued after the type statement and the
                                    // group removals, so the batch order is type change, then
                                    // removals, then insertions.
                                    lstAllSQL.Add(CSQLManager.GetSQL("ORDER_RFI_TYPE_USER_GROUPS", dsData));
                                }

                            }
                        }
                    }
                }
                #endregion RFIType
                if (lstAllSQL != null && lstAllSQL.Count > 0)
                {
                    // The whole batch is handed over in one call; any result other than Success
                    // leaves retVal at Exception and adds no message here.
                    if (oDBManager.ExecuteSQL(lstAllSQL) == CEnumerator.ReturnCode.Success)
                    {
                        retVal = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // NothingToDo arises when the request carries no details, or when an update
                    // supplies no fields and no user-group changes.
                    retVal = CEnumerator.ReturnCode.NothingToDo;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the argument of the error message, and retVal
                // keeps its Exception value.
                lstMessageArgs = new List<string>();
                lstMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstMessageArgs, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
            }
            finally
            {
                // The finally block also runs on the early returns inside the try, so this
                // termination call is reached on every exit after the diagnostics object is
                // created.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TerminateSuccess);
                oDiag = null;
                oDBManager = null;
                lstAllSQL = null;
                oTools = null;
                lstMessageArgs = null;
                lstRFITypeUserGroups = null;
                lstNewRFITypeUserGroups = null;
            }

            return retVal;
        }
    }
}
