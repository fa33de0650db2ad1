/*
 * Creates a checklist as one master row plus one top-level item row, after validating the request.
 * CreateChecklist rejects null input, then calls ValidateCreateChecklist for the add-permission
 * check and the duplicate-description check. It then takes a new id, builds one SQL statement per
 * table from parameter DataSets, and runs both in a single ExecuteSQL call. On success it writes
 * the id back into the input and logs the creation. Both methods report problems by adding
 * messages to the shared baton, return a ReturnCode, and wrap their work in START and END
 * diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
namespace PelvaNix 
{
    public partial class CChecklist
    {
        /// <summary>
        /// Shared state for every method here: the security check reads its login name and every
        /// failure is added to its Messages list. Each helper object (diagnostics, DB manager,
        /// security, tools) is built from this same field.
        /// </summary>
        private CBaton moBaton;   // Set this to a proper value before using the baton    

        public CChecklist(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #region Validations

        /// <summary>
        /// Returns Successful only when the input is non-null, the login has ADD rights on
        /// CHECKLIST, and no CHECKLIST_ITEM_DETAILS row has the first item's description. Failed
        /// results usually leave a message on the baton; a failed security check adds none here.
        /// Any exception becomes a DB_ERROR message and a Failed result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateChecklist(Wrench_DataContract.Checklist.Checklist oCreateChecklist)
        {
            // Starts as Failed so every early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode enReturnValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParm = null;
            DataSet oDataSet = null;
            try
            {
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                if (oCreateChecklist == null)
                {
                    //Create checklist
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_
                          , (int)CEnumerator.BizChecklist.Messages.INVALID_INPUT_PARAMETERS
                          , null
                          , (int)CEnumerator.InfoLevel.Error
                        )
                        , ""
                        , (int)CEnumerator.Modules.NA
                        , (int)CEnumerator.Objects.NA
                        , ""
                        , (int)CEnumerator.Identifiers.NA
                        , null
                        , CEnumerator.MessageType.EXCEPTION
                        , null
                    );
                    return enReturnValue;
                }
          
                CSecurity oSecurity = new CSecurity(ref moBaton);
              
                // The access result is compared with Successful cast to SecurityAccess. Any other
                // value fails validation without adding a message here.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.CHECKLIST, 25, CEnumerator.Masters.Security.ADD, moBaton.msLoginName) != (CEnumerator.SecurityAccess)CEnumerator.ReturnCode.Successful)
                {
                    return enReturnValue;
                }
              
                // Only the first item's description is used as a filter. If the item list is
                // empty, indexing [0] throws and the catch block reports it as DB_ERROR.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.txt, oCreateChecklist.checklistItemDetails[0].ITEM_DESCRIPTION, CEnumerator.DBManager.DBOperators.equal);
                // Any matching row counts as a duplicate, whatever checklist it belongs to.
                if (oDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ID", oDataSet) > 0)
                {
                    // With a positive SL_NO, the duplicate message carries the "Create checklist"
                    // context, the literal 59 and the SL_NO as identifiers. Otherwise all
                    // identifier fields are NA.
                    if (oCreateChecklist.checklistItemDetails[0].SL_NO != null && oCreateChecklist.checklistItemDetails[0].SL_NO > 0)
                    {
                        //Create checklist
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_
                              , (int)CEnumerator.BizChecklist.Messages.CHECKLIST_ALREADY_PRESENT
                              , null
                              , (int)CEnumerator.InfoLevel.Error
                            )
                            , "Create checklist"
                            , 59
                            , (int)oCreateChecklist.checklistItemDetails[0].SL_NO
                            , ""
                            , (int)CEnumerator.Identifiers.NA
                            , null
                            , CEnumerator.MessageType.EXCEPTION
                            , null
                        );
                        enReturnValue = CEnumerator.ReturnCode.Failed;
                        return enReturnValue;
                    }
                    else
                    {
                        //Create checklist
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_
                              , (int)CEnumerator.BizChecklist.Messages.CHECKLIST_ALREADY_PRESENT
                              , null
                              , (int)CEnumerator.InfoLevel.Error
                            )
                            , ""
                            , (int)CEnumerator.Modules.NA
                            , (int)CEnumerator.Objects.NA
                            , ""
                            , (int)CEnumerator.Identifiers.NA
                            , null
                            , CEnumerator.MessageType.EXCEPTION
                            , null
                        );
                        return enReturnValue;
                    }
                }
                // Reached only when none of the checks above returned early.
                enReturnValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                // The exception text becomes the single parameter of the DB_ERROR message.
                oParm = new List<string>();
                oParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_, (int)CEnumerator.BizChecklist.Messages.DB_ERROR, oParm, (int)CEnumerator.InfoLevel.Error)
                    , ""
                    , (int)CEnumerator.Modules.NA
                    , (int)CEnumerator.Objects.NA
                    , ""
                    , (int)CEnumerator.Identifiers.NA
                    , null
                    , CEnumerator.MessageType.EXCEPTION
                    , null
                );
            }
            finally
            {
                // Runs on every exit, including early returns, so each START diagnostic is paired
                // with an END.
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagonstics = null;
                oDBManager = null;
                oDataSet = null;
                oParm = null;
            }
            return enReturnValue;
        }
        #endregion

        /// <summary>
        /// Returns Successful only after both statements run successfully. On success,
        /// oCreateChecklist is updated with the new ids. On any failure the input is left unchanged
        /// and Failed is returned.
        /// </summary>
        public CEnumerator.ReturnCode CreateChecklist(Wrench_DataContract.Checklist.Checklist oCreateChecklist)
        {
            // Defaults to Failed. The validation failure and an unsuccessful ExecuteSQL both
            // return it without adding a message in this method.
            CEnumerator.ReturnCode enReturnValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParm = null;
            int root = -1;
            DataSet oDataSet = null;
            List<string> oSQL = null;
            try
            {
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // This null check returns first, so the null check inside ValidateCreateChecklist
                // is never reached from here.
                if (oCreateChecklist == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_
                              , (int)CEnumerator.BizChecklist.Messages.INVALID_INPUT_PARAMETERS
                              , null
                              , (int)CEnumerator.InfoLevel.Error
                            )
                            , ""
                            , (int)CEnumerator.Modules.NA
                            , (int)CEnumerator.Objects.NA
                            , ""
                            , (int)CEnumerator.Identifiers.NA
                            , null
                            , CEnumerator.MessageType.EXCEPTION
                            , null
                        );
                    return enReturnValue;
                }
                if (ValidateCreateChecklist(oCreateChecklist) == CEnumerator.ReturnCode.Failed)
                {
                    return enReturnValue;
                }
              
                oSQL = new List<string>();
                // One id serves as both the checklist id and the root item's id. For example, with
                // root 42 the master row gets CHECKLIST_ID 42, and the item row gets CHECKLIST_ID
                // 42, CHECKLIST_ITEM_ID 42 and ITEM_LEVEL_CODE_INT "42".
                root = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ID, (int)CEnumerator.ReturnCode.Successful);
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.num, root.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "RECURRING_TYPE", CEnumerator.DBManager.DataTypes.num, oCreateChecklist.checklistHeader.RECURRING_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_HEADER", CEnumerator.DBManager.DataTypes.txt, oCreateChecklist.checklistHeader.CHECKLIST_HEADER.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_FOOTER", CEnumerator.DBManager.DataTypes.txt, oCreateChecklist.checklistHeader.CHECKLIST_FOOTER.ToString(), CEnumerator.DBManager.DBOperators.equal);
                // Statements are only collected here; nothing reaches the database until
                // ExecuteSQL below.
                oSQL.Add(CSQLManager.GetSQL("CHECKLIST_MASTER", oDataSet));
                // A fresh DataSet keeps the item-row parameters from mixing with the master-row
                // parameters already turned into SQL.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.num, root.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.num, root.ToString(), CEnumerator.DBManager.DBOperators.equal);
                // The root item always gets ITEM_LEVEL 0, SL_NO 1 and ITEM_TYPE 1, whatever the
                // input item carries.
                CSQLManager.MakeParm(ref oDataSet, "ITEM_LEVEL", CEnumerator.DBManager.DataTypes.num, "0", CEnumerator.DBManager.DBOperators.equal);
                // A null or empty level code falls back to "1".
                if (!string.IsNullOrEmpty(oCreateChecklist.checklistItemDetails[0].ITEM_LEVEL_CODE))
                {
                    CSQLManager.MakeParm(ref oDataSet, "ITEM_LEVEL_CODE", CEnumerator.DBManager.DataTypes.txt, oCreateChecklist.checklistItemDetails[0].ITEM_LEVEL_CODE, CEnumerator.DBManager.DBOperators.equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDataSet, "ITEM_LEVEL_CODE", CEnumerator.DBManager.DataTypes.txt, "1", CEnumerator.DBManager.DBOperators.equal);
                }
                CSQLManager.MakeParm(ref oDataSet, "SL_NO", CEnumerator.DBManager.DataTypes.num, "1", CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "ITEM_LEVEL_CODE_INT", CEnumerator.DBManager.DataTypes.txt, root.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "ITEM_TYPE", CEnumerator.DBManager.DataTypes.num, 1.ToString(), CEnumerator.DBManager.DBOperators.equal);
                CSQLManager.MakeParm(ref oDataSet, "ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.txt, oCreateChecklist.checklistItemDetails[0].ITEM_DESCRIPTION, CEnumerator.DBManager.DBOperators.equal);
                oSQL.Add(CSQLManager.GetSQL("CHECKLIST_ITEM_DETAILS", oDataSet));
                //Execute SQL
                if (oSQL.Count > 0 && oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Successful)
                {
                    // The new id is written back so the caller can read the ids of what was
                    // created.
                    oCreateChecklist.checklistHeader.CHECKLIST_ID = root;
                    oCreateChecklist.checklistItemDetails[0].CHECKLIST_ITEM_ID = root;
                    // The log entry records the root id and the item description; the two -1
                    // arguments fill the remaining slots.
                    LogOperation(CEnumerator.Checklist.Operations.CREATE, root, "Checklist " + oCreateChecklist.checklistItemDetails[0].ITEM_DESCRIPTION + " has been created", -1, -1);
                    enReturnValue = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception oException)
            {
                oParm = new List<string>();
                oParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CHECKLIST_, (int)CEnumerator.BizChecklist.Messages.DB_ERROR, oParm, (int)CEnumerator.InfoLevel.Error)
                    , ""
                    , (int)CEnumerator.Modules.NA
                    , (int)CEnumerator.Objects.NA
                    , ""
                    , (int)CEnumerator.Identifiers.NA
                    , null
                    , CEnumerator.MessageType.EXCEPTION
                    , null
                );
            }
            finally
            {
                // Runs on every exit, so the END diagnostic is recorded even after the early
                // returns above.
                oDiagonstics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagonstics = null;
                oDBManager = null;
                oSQL = null;
                oParm = null;
                oDataSet = null;
            }
            return enReturnValue;
        }
    }
}
