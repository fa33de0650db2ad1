/*
 * Applies an edit to a saved view: UpdateView checks the input DataSet and reads the view's stored
 * row. It then queues every change as SQL text in one list: column updates, accessibility
 * clean-ups, default-view resets, per-user default rows, and criteria deletions and inserts. That
 * list goes to the database manager in a single ExecuteSQL call at the end, and none of the queued
 * statements runs before that call. GetSchemaManageViewVisibility builds the empty input tables
 * for a view-visibility request, and ValidateDataManageViewVisibility checks a filled DataSet of
 * that shape. Two helpers turn input cells into SQL literal text, and every failure is reported
 * through the shared moBaton message list.
 */
using System;
using System.Collections.Generic;
using System.Data;

// Wrench Namespaces
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_SQLBank;
using CEnumerator = Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success only when at least one statement was queued and ExecuteSQL reports
        /// Success. Every early exit, an empty batch, or a caught exception leaves the result at
        /// Failure. INPUT_MAIN row 0 carries VIEW_ID and the optional new column values. The
        /// optional INPUT_VIEW_USER_DEFAULTS_ADD, INPUT_CRITERIA_REMOVE, INPUT_CRITERIA_ADD and
        /// INPUT_CRITERIA_ADD_KEYVALUE tables carry the child-row changes.
        /// </summary>
        public CEnumerator.ReturnCode UpdateView(DataSet oDsInput)
        {
            // The Entry trace here is paired with the Exit trace in the finally block. The finally
            // block runs on the early returns too, so every call logs both.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Starts as Failure and is changed only after the batch executes successfully, so
            // every return path before that reports Failure.
            CEnumerator.ReturnCode iOutput = CEnumerator.ReturnCode.Failure;
            CDBManager oDBMgr = null;
            List<string> sErros = null;
            int iViewTypeDB = 0;
            int iModuleDB = 0;
            int iObjectTypeDB = 0;
            // Filled from GetNextId for each user-default row; -1 only marks "not yet assigned".
            int iNewViewUserDefaultsId = -1;
            // Filled from GetNextId for each added criterion and reused as the foreign key for
            // that criterion's key-value rows.
            int iNewViewCriteriaId = -1;
            DataSet oDsInsertUpdateValues = null;
            DataSet odsExistingView = null;
            List<string> sSetSQLs = null;
            string sSetColValues = string.Empty;
            string sCreatedByDB = string.Empty;
            // int.TryParse writes 0 into its out argument when parsing fails, so after the
            // database read these -1 starts are replaced by 0 for any value that cannot be read.
            int iUsageDB = -1;
            int iAccessibilityDB = -1;
            int iAccessibility = -1;
            int iObjectSubCategory = -1;
            DataRow[] oDrs = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // Rejects a null DataSet, one without INPUT_MAIN, or one whose INPUT_MAIN has no
                // rows. Every later step reads INPUT_MAIN row 0 without further checks.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains(CEnumerator.TableNames.INPUT_MAIN.ToString()) ||
                    oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CEnumerator.CustomMessages.REQUIRED_INPUT_MISSING, messageType: CEnumerator.MessageType.Error));
                    return iOutput;
                }

                // Field-level validation is delegated to ValidateUpdateView; it is expected to
                // have added its own messages, since none are added here.
                if (this.ValidateUpdateView(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iOutput;
                }

                odsExistingView = new DataSet();

                // check view type, module, object type, created by from db
                sErros = new List<string>();
                // sErros holds the argument list for the SQL template, not error text. VIEW_ID is
                // normalised by FormatIntegerLiteral, so a non-integer id throws FormatException
                // and ends in the catch block.
                sErros.Add(FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["VIEW_ID"]));
                odsExistingView = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.GET_VIEW_INFO, sErros), false);
                // A view id with no stored row is reported as invalid. This stops the update
                // before any statement is queued.
                if (odsExistingView == null || odsExistingView.Tables.Count < 1 || odsExistingView.Tables[CGlobal.iIND0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CustomMessages.INVALID_VIEW_ID_SUPPLIED, messageType: MessageType.Error));
                    return iOutput;
                }

                // Module, object type, view type, usage, accessibility and sub category are taken
                // from the stored row rather than the input. All later branch decisions and
                // template arguments use these stored values.
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.VIEW_TYPE.ToString()].ToString(), out iViewTypeDB);
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.MODULE.ToString()].ToString(), out iModuleDB);
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.OBJECT_TYPE.ToString()].ToString(), out iObjectTypeDB);
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.USAGE.ToString()].ToString(), out iUsageDB);
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.ACCESSIBILITY.ToString()].ToString(), out iAccessibilityDB);
                sCreatedByDB = odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.CREATED_BY.ToString()].ToString();
                int.TryParse(odsExistingView.Tables[CGlobal.iIND0].Rows[CGlobal.iIND0][COLUMNS.OBJECT_SUB_CATEGORY.ToString()].ToString(), out iObjectSubCategory);

                // prepare update values for VIEWS table
                oDsInsertUpdateValues = new DataSet();
                // Every statement built below is appended here in order. Their order in this list
                // is the order they are passed to ExecuteSQL.
                sSetSQLs = new List<string>();

                // 1. VIEW_NAME
                if (oDsInput.Tables[TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["VIEW_NAME"].ToString().Length > 0)
                {
                    // An empty VIEW_NAME cell means "leave unchanged": no parameter is made, so
                    // the column is left out of the SET clause. The same rule holds for each
                    // numbered column below.
                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["VIEW_NAME"].ToString());
                }

                // 2. FILE_ID
                if (oDsInput.Tables[TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["FILE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.FILE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["FILE_ID"].ToString());
                }

                // 3. ACCESSIBILITY
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.ACCESSIBILITY.ToString()].ToString().Length > 0)
                {
                    // If the input value is not an integer, iAccessibility becomes 0 and neither
                    // transition below matches, but the raw text is still passed to MakeParm on
                    // the last line of this block.
                    int.TryParse(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.ACCESSIBILITY.ToString()].ToString(), out iAccessibility);
                    // A PRIVATE to GLOBAL change by someone other than the stored CREATED_BY login
                    // queues the view's user-default deletion. The check compares login names with
                    // a case-sensitive ordinal Equals.
                    if (iAccessibilityDB == (int)CEnumerator.Accessibility.PRIVATE && iAccessibility == (int)CEnumerator.Accessibility.GLOBAL && !sCreatedByDB.Equals(moBaton.msLoginName))
                    {
                        /*
                            * when view's accessibility is changed from private to global, and loginname of person trying to update is not same as the loginname of owner deletion of unwanted view_roles depends on what roles he has been mapped to that particular view
                            * In other words, if a user after saving a view, removes his roles and then changes the view's accessibility from private to global, then the view will not remain in his search even after he becomes a global user. 
                            * So, this problem had to be handled. 
                            * Deletion of view_roles we do only when user's private view is being changed from private to global. 
                            * In other cases, the following code will never be accessed.
                        */
                        sErros = new List<string>();
                        sErros.Add(FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["VIEW_ID"]));
                        sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.DELETE_VIEW_USER_DEFAULTS_FOR_VIEW_ID, sErros));
                    }

                    // A GLOBAL to PRIVATE change queues removal of the view's visibility rows.
                    // Unlike the case above, this applies whoever makes the change.
                    if (iAccessibilityDB == (int)CEnumerator.Accessibility.GLOBAL && iAccessibility == (int)CEnumerator.Accessibility.PRIVATE)
                    {
                        sErros = new List<string>();
                        sErros.Add(FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0]["VIEW_ID"]));
                        sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.DELETE_VIEW_VISIBILITIES_FOR_VIEW_ID, sErros));
                    }

                    // The parameter is made from the raw input text, not from the parsed
                    // iAccessibility.
                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.ACCESSIBILITY.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.ACCESSIBILITY.ToString()].ToString());
                }

                // 4. Is it default view of the module for the user?
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.IS_MODULE_DEFAULT.ToString()].ToString().Length > 0)
                {
                    // IS_MODULE_DEFAULT is passed as a STRING parameter, unlike the INT columns
                    // around it.
                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.IS_MODULE_DEFAULT.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.IS_MODULE_DEFAULT.ToString()].ToString());
                }

                // 5. USAGE
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.USAGE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.USAGE.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.USAGE.ToString()].ToString());
                }

                // resolve update statement as appropraite
                sSetColValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInsertUpdateValues);

                // 6. If (is_default is true) --> remove default status in other cases for that module & its object type
                if (oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][COLUMNS.IS_MODULE_DEFAULT.ToString()].ToString().Length > 0)
                {
                    // Gets only the stored module and object type, not the view id. This statement
                    // is queued ahead of UPDATE_VIEWS, so the reset runs before this view's own
                    // IS_MODULE_DEFAULT value is written in the same batch.
                    sErros = new List<string>();
                    sErros.Add(iModuleDB.ToString());
                    sErros.Add(iObjectTypeDB.ToString());
                    sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.UPDATE_VIEW_NONDEFAULT_EXCEPT_NEW_VIEW, sErros));
                }

                // UPDATE VIEWS TABLE as SQL statement was prepared only for those columns which are to be updated, if not empty
                if (sSetColValues.Length > 0)
                {
                    // Argument order is the SET text first, then the view id, matching the
                    // template's placeholders.
                    sErros = new List<string>();
                    sErros.Add(sSetColValues);
                    sErros.Add(FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][CEnumerator.COLUMNS.VIEW_ID.ToString()]));

                    sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.UPDATE_VIEWS, sErros));
                }

                // 7. ADD Users' preferences to VIEW_USER_DEFAULTS table
                if (oDsInput.Tables.Contains(TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()) && oDsInput.Tables[TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows.Count > 0)
                {
                    // Each row of INPUT_VIEW_USER_DEFAULTS_ADD adds a clean-up statement followed
                    // by one new VIEW_USER_DEFAULTS row. Which clean-up applies depends on the
                    // stored module, object type and view type.
                    for (int iIndSPU = 0; iIndSPU < oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows.Count; iIndSPU++)
                    {
                        sErros = new List<string>();

                        // Utility views in data management whose type is grid view or table schema
                        // take this branch. It queues two removals for the user: one for this view
                        // type and one for the other of the pair.
                        if (iModuleDB == (int)Modules.DATA_MANAGEMENT && iObjectTypeDB == (int)ObjectTypes.UTILITY_VIEW && (iViewTypeDB == (int)CEnumerator.ViewTypes.UTILITY_GRID_VIEW || iViewTypeDB == (int)CEnumerator.ViewTypes.UTILITY_TABLE_SCHEMA))
                        {
                            sErros.Add(iModuleDB.ToString());
                            sErros.Add(iObjectTypeDB.ToString());
                            sErros.Add(iViewTypeDB.ToString());
                            sErros.Add(FormatTextLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"]));

                            // OBJECT_ID becomes a ready comparison fragment: "=42" for a value of
                            // 42, or "IS NULL" when the cell is empty.
                            if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()].ToString().Length > 0)
                            {
                                sErros.Add("=" + FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()]));
                            }
                            else
                            {
                                sErros.Add("IS NULL");
                            }

                            // The first removal targets the stored view type itself.
                            sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.REMOVE_VIEW_USER_DEFAULTS_IS_MODULE_DEFAULT, sErros));

                            sErros = new List<string>();
                            sErros.Add(iModuleDB.ToString());
                            sErros.Add(iObjectTypeDB.ToString());
                            // The second removal targets the paired type. A grid view also clears
                            // the user's table-schema default, and a table schema clears the
                            // grid-view default.
                            if (iViewTypeDB == (int)CEnumerator.ViewTypes.UTILITY_GRID_VIEW)
                            {
                                sErros.Add(((int)CEnumerator.ViewTypes.UTILITY_TABLE_SCHEMA).ToString());
                            }
                            else
                            {
                                sErros.Add(((int)CEnumerator.ViewTypes.UTILITY_GRID_VIEW).ToString());
                            }
                            sErros.Add(FormatTextLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"]));

                            if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()].ToString().Length > 0)
                            {
                                sErros.Add("=" + FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()]));
                            }
                            else
                            {
                                sErros.Add("IS NULL");
                            }

                            sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.REMOVE_VIEW_USER_DEFAULTS_IS_MODULE_DEFAULT, sErros));
                        }
                        else if (iModuleDB == (int)Modules.DATA_MANAGEMENT && iObjectTypeDB == (int)ObjectTypes.UTILITY_VIEW)
                        {
                            sErros.Add(iModuleDB.ToString());
                            sErros.Add(iObjectTypeDB.ToString());
                            sErros.Add(((int)CEnumerator.ViewTypes.UTILITY_GRID_VIEW).ToString());
                            sErros.Add(FormatTextLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"]));
                            if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()].ToString().Length > 0)
                            {
                                sErros.Add("=" + FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.OBJECT_ID.ToString()]));
                            }
                            else
                            {
                                sErros.Add("IS NULL");
                            }
                            // Any stored usage other than GRID_VIEW, including 0 from a failed
                            // parse, is sent as TABLE_SCHEMA.
                            if (iUsageDB == (int)CEnumerator.UtilityViewUsage.GRID_VIEW)
                            {
                                sErros.Add(((int)CEnumerator.UtilityViewUsage.GRID_VIEW).ToString());
                            }
                            else
                            {
                                sErros.Add(((int)CEnumerator.UtilityViewUsage.TABLE_SCHEMA).ToString());
                            }
                            sErros.Add(iViewTypeDB.ToString());

                            sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT, sErros));

                            if (oDsInput.Tables[TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.IS_MODULE_DEFAULT_PERSONAL.ToString()].ToString().Length > 0)
                            {
                                sErros = new List<string>();
                                sErros.Add(iModuleDB.ToString());
                                sErros.Add(iObjectTypeDB.ToString());
                                sErros.Add(FormatTextLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"]));
                                // The personal-default transfer always uses "IS NULL" for the
                                // object, whatever OBJECT_ID the row holds.
                                sErros.Add("IS NULL");
                                if (iUsageDB == (int)CEnumerator.UtilityViewUsage.GRID_VIEW)
                                {
                                    sErros.Add(((int)CEnumerator.UtilityViewUsage.GRID_VIEW).ToString());
                                }
                                else
                                {
                                    sErros.Add(((int)CEnumerator.UtilityViewUsage.TABLE_SCHEMA).ToString());
                                }

                                // table schema views are already universal views with object sub category = -1
                                // however, grid views should be only be according to selected object sub category
                                if (iObjectSubCategory > -1)
                                {
                                    // A stored sub category of 5 sends " = 5". A value below zero
                                    // sends ">=-1", which matches any sub category from -1 upward.
                                    sErros.Add(" = " + iObjectSubCategory.ToString());
                                }
                                else
                                {
                                    sErros.Add(">=-1");
                                }

                                sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT_PERSONAL, sErros));
                            }
                        }
                        else
                        {
                            // Views outside the data-management utility case take only the
                            // personal-default transfer, with the same OBJECT_ID fragment rule.
                            sErros.Add(iModuleDB.ToString());
                            sErros.Add(iObjectTypeDB.ToString());
                            sErros.Add(FormatTextLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"]));
                            if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["OBJECT_ID"].ToString().Length > 0)
                            {
                                sErros.Add("=" + FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["OBJECT_ID"]));
                            }
                            else
                            {
                                sErros.Add("IS NULL");
                            }

                            if (iUsageDB == (int)CEnumerator.UtilityViewUsage.GRID_VIEW)
                            {
                                sErros.Add(((int)CEnumerator.UtilityViewUsage.GRID_VIEW).ToString());
                            }
                            else
                            {
                                sErros.Add(((int)CEnumerator.UtilityViewUsage.TABLE_SCHEMA).ToString());
                            }

                            // Dashboard property views always compare on their exact sub category,
                            // even when it is -1. Other views fall back to ">=-1" for a negative
                            // value.
                            if (iModuleDB == (int)Modules.DASHBOARD && iObjectTypeDB == (int)ObjectTypes.DASHBOARD_PROPERTY)
                            {
                                sErros.Add(" = " + iObjectSubCategory.ToString());
                            }
                            else if (iObjectSubCategory > -1)
                            {
                                sErros.Add(" = " + iObjectSubCategory.ToString());
                            }
                            else
                            {
                                sErros.Add(">=-1");
                            }

                            sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CSQLManager.SQL.TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT_PERSONAL, sErros));
                        }

                        // INSERT into VIEW_USER_DEFAULTS TABLE
                        oDsInsertUpdateValues = new DataSet();
                        // Each user-default row gets its own id from GetNextId before its
                        // statement is built.
                        iNewViewUserDefaultsId = GetNextId(CEnumerator.Utilities.Identifiers.VIEW_USER_DEFAULTS);
                        CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_USER_DEFAULTS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iNewViewUserDefaultsId.ToString());
                        // VIEW_ID is copied from INPUT_MAIN as text, so every new row is tied to
                        // the view being updated.
                        CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][CEnumerator.COLUMNS.VIEW_ID.ToString()].ToString());
                        CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["LOGIN_NAME"].ToString());
                        // Empty OBJECT_ID or IS_MODULE_DEFAULT_PERSONAL cells are left out of the
                        // column list rather than written as values.
                        if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["OBJECT_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.OBJECT_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU]["OBJECT_ID"].ToString());
                        }
                        if (oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.IS_MODULE_DEFAULT_PERSONAL.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.IS_MODULE_DEFAULT_PERSONAL.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_VIEW_USER_DEFAULTS_ADD.ToString()].Rows[iIndSPU][COLUMNS.IS_MODULE_DEFAULT_PERSONAL.ToString()].ToString());
                        }

                        // This overload builds the statement for the named table from the
                        // parameter set. It is queued after this row's clean-up statement, so the
                        // clean-up runs before the new row is written.
                        sSetSQLs.Add(CSQLManager.GetSQL(Wrench_SQLBank.CEnumerator.Tables.VIEW_USER_DEFAULTS.ToString(), oDsInsertUpdateValues));
                    }
                }

                // 8. Remove view criteria (if any marked)
                for (int iIndSPU = 0; iIndSPU < oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_REMOVE.ToString()].Rows.Count; iIndSPU++)
                {
                    // The same argument list feeds both statements below. Key values are deleted
                    // before the criterion row that owns them.
                    sErros = new List<string>();
                    sErros.Add(FormatIntegerLiteral(oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_REMOVE.ToString()].Rows[iIndSPU]["VIEW_CRITERIA_ID"]));
                    sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, (int)CSQLManager.SQL.DELETE_VIEW_CRITERIA_KEY_VALUES, sErros));
                    sSetSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, (int)CSQLManager.SQL.DELETE_VIEW_CRITERIA, sErros));
                }

                // 9. Add new criteria (if any marked)
                if (oDsInput != null && oDsInput.Tables.Count > 1)
                {
                    // Each added criterion gets a new VIEW_CRITERIA_ID. That id is reused for all
                    // of its key-value rows.
                    if (oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows.Count > 0)
                    {
                        for (int iIndSPU = 0; iIndSPU < oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows.Count; iIndSPU++)
                        {
                            iNewViewCriteriaId = GetNextId(CEnumerator.Utilities.Identifiers.VIEW_CRITERIA);

                            // INSERT into VIEW_CRITERIA TABLE
                            oDsInsertUpdateValues = new DataSet();
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_CRITERIA_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iNewViewCriteriaId.ToString());
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[CGlobal.iIND0][CEnumerator.COLUMNS.VIEW_ID.ToString()].ToString());
                            // SL_NO is optional on the criterion. When present, it is the value
                            // that links the criterion to its rows in INPUT_CRITERIA_ADD_KEYVALUE.
                            if (oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.SL_NO.ToString()] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.SL_NO.ToString(), DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.SL_NO.ToString()].ToString());
                            }
                            // PROPERTY_ID, PROPERTY_TYPE and OPERATOR are always written.
                            // PROPERTY_VALUE and the three conditions are written only when
                            // non-empty.
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.PROPERTY_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.PROPERTY_ID.ToString()].ToString());
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.PROPERTY_TYPE.ToString()].ToString());
                            if (!string.IsNullOrEmpty(oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.PROPERTY_VALUE.ToString()].ToString()))
                            {
                                CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.PROPERTY_VALUE.ToString()].ToString());
                            }
                            CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.OPERATOR.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.OPERATOR.ToString()].ToString());
                            if (!string.IsNullOrEmpty(oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION1.ToString()].ToString()))
                            {
                                CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.CONDITION1.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION1.ToString()].ToString());
                            }
                            if (!string.IsNullOrEmpty(oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION2.ToString()].ToString()))
                            {
                                CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.CONDITION2.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION2.ToString()].ToString());
                            }
                            if (!string.IsNullOrEmpty(oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION3.ToString()].ToString()))
                            {
                                CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.CONDITION3.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.CONDITION3.ToString()].ToString());
                            }

                            // The criterion row is queued before its key-value rows, so the parent
                            // is written first in the batch.
                            sSetSQLs.Add(CSQLManager.GetSQL(Wrench_SQLBank.CEnumerator.Tables.VIEW_CRITERIA.ToString(), oDsInsertUpdateValues));

                            // INSERT into VIEW_CRITERIA KEY_VALUE PAIRS
                            oDrs = oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.SL_NO.ToString()] == DBNull.Value ? new DataRow[0] : oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD_KEYVALUE.ToString()].Select(CEnumerator.COLUMNS.SL_NO.ToString() + " =" + oDsInput.Tables[CEnumerator.TableNames.INPUT_CRITERIA_ADD.ToString()].Rows[iIndSPU][CEnumerator.COLUMNS.SL_NO.ToString()].ToString());
                            if (oDrs != null && oDrs.Length > 0)
                            {
                                for (int iIndSPUKeyVal = 0; iIndSPUKeyVal < oDrs.Length; iIndSPUKeyVal++)
                                {
                                    oDsInsertUpdateValues = new DataSet();
                                    // Each matching key-value row becomes one insert carrying the
                                    // new criterion id and its PROPERTY_KEY_VALUE text.
                                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.VIEW_CRITERIA_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iNewViewCriteriaId.ToString());
                                    CSQLManager.MakeParm(ref oDsInsertUpdateValues, CEnumerator.COLUMNS.PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDrs[iIndSPUKeyVal][CEnumerator.COLUMNS.PROPERTY_KEY_VALUE.ToString()].ToString());

                                    sSetSQLs.Add(CSQLManager.GetSQL(Wrench_SQLBank.CEnumerator.Tables.VIEW_CRITERIA_KEY_VALUES.ToString(), oDsInsertUpdateValues));
                                }
                            }
                        }
                    }
                }

                // The && short-circuits: an empty list never reaches ExecuteSQL, and the method
                // then returns Failure even though nothing went wrong.
                if (sSetSQLs.Count > 0 && oDBMgr.ExecuteSQL(sSetSQLs) == CEnumerator.ReturnCode.Success)
                {
                    iOutput = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including FormatException from FormatIntegerLiteral, is turned
                // into an UNHANDLED_EXCEPTION message carrying the exception text. The method then
                // returns Failure without rethrowing.
                sErros = new List<string>();
                sErros.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CEnumerator.CommonMessages.UNHANDLED_EXCEPTION, sErros, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Runs on every path, including the early returns, so the Exit trace always pairs
                // with Entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBMgr = null;
                sErros = null;
                odsExistingView = null;
                oDsInsertUpdateValues = null;
                sSetSQLs = null;
            }

            return iOutput;
        }

        /// <summary>
        /// Returns an empty DataSet describing the expected input for a view-visibility request. It
        /// has an INPUT_MAIN table and an INPUT_VIEW_USER_VISIBILITY table with the columns shown.
        /// Callers fill it in and pass it on for validation.
        /// </summary>
        public DataSet GetSchemaManageViewVisibility()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataTable oDT = null;
            DataSet oDsOutput = null;
            // There is no catch block, so an exception from AddInputDataColumn reaches the caller,
            // while the finally block still logs Exit.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDsOutput = new DataSet();

                #region INPUT

                oDT = new DataTable();
                oDT.TableName = CEnumerator.TableNames.INPUT_MAIN.ToString();

                // PROCESS_ID is added first because it becomes the table's primary key below.
                oTools.AddInputDataColumn(ref oDT, CEnumerator.COLUMNS.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true, true);
                oTools.AddInputDataColumn(ref oDT, CEnumerator.COLUMNS.OBJECT_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDT, CEnumerator.COLUMNS.ACCESSIBILITY.ToString(), CEnumerator.DBManager.DataTypes.INT, true);

                oDsOutput.Tables.Add(oDT);


                oDT = new DataTable();
                oDT.TableName = CEnumerator.TableNames.INPUT_VIEW_USER_VISIBILITY.ToString();

                // PROCESS_ID here matches the INPUT_MAIN column, so visibility rows can be
                // associated with their main row.
                oTools.AddInputDataColumn(ref oDT, CEnumerator.COLUMNS.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref oDT, CEnumerator.COLUMNS.VIEW_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);

                oDsOutput.Tables.Add(oDT);

                // declare primary key
                oDsOutput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[] { oDsOutput.Tables[CEnumerator.TableNames.INPUT_MAIN.ToString()].Columns[CEnumerator.COLUMNS.PROCESS_ID.ToString()] };

                #endregion
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDT = null;
            }

            return oDsOutput;
        }

        /// <summary>
        /// Checks a view-visibility DataSet shaped like GetSchemaManageViewVisibility's output. It
        /// returns Success only when INPUT_MAIN passes and INPUT_VIEW_USER_VISIBILITY either passes
        /// or is empty. Validation messages are gathered in oMessages and appended to moBaton in
        /// the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageViewVisibility(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CTools oTools = null;
            CEnumerator.ReturnCode iOut = CEnumerator.ReturnCode.Failure;
            bool bIsValidationSuccess1 = false;
            bool bIsValidationSuccess2 = false;
            string sTablename = string.Empty;
            string sValidationCols = string.Empty;
            string sKeyCols = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sErros = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // This message is added, but the checks below still run against the DataSet.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CustomMessages.USER_ERROR_SPECIFY_REQUIRED_INPUT_PARAMETER, messageType: CEnumerator.MessageType.Error));
                    }

                    oTools = new CTools(ref moBaton);

                    // Check INPUT_MAIN table 
                    sTablename = TableNames.INPUT_MAIN.ToString();
                    // INPUT_MAIN requires PROCESS_ID, OBJECT_ID and ACCESSIBILITY, with PROCESS_ID
                    // as the key column passed to the validator.
                    sValidationCols = COLUMNS.PROCESS_ID.ToString() + "," + COLUMNS.OBJECT_ID.ToString() + "," + COLUMNS.ACCESSIBILITY.ToString();
                    sKeyCols = COLUMNS.PROCESS_ID.ToString();
                    bIsValidationSuccess1 = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sTableNames: sTablename, sMandatoryColumns: sValidationCols, sKeyColumns: sKeyCols);

                    // Check INPUT_VIEW_USER_VISIBILITY TABLE
                    if (oDsInput.Tables[TableNames.INPUT_VIEW_USER_VISIBILITY.ToString()].Rows.Count > 0)
                    {
                        sTablename = TableNames.INPUT_VIEW_USER_VISIBILITY.ToString();
                        sValidationCols = COLUMNS.PROCESS_ID.ToString() + "," + COLUMNS.VIEW_ID.ToString();
                        // Visibility rows are keyed on PROCESS_ID and VIEW_ID together, so one
                        // process can list several views.
                        sKeyCols = COLUMNS.PROCESS_ID.ToString() + "," + COLUMNS.VIEW_ID.ToString();
                        bIsValidationSuccess2 = oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sTableNames: sTablename, sMandatoryColumns: sValidationCols, sKeyColumns: sKeyCols);
                    }
                    else
                    {
                        bIsValidationSuccess2 = true;
                    }

                    if (bIsValidationSuccess1 && bIsValidationSuccess2)
                    {
                        iOut = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        iOut = CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CustomMessages.REQUIRED_INPUT_MISSING, messageType: CEnumerator.MessageType.Error));
                }
            }
            catch (Exception ex)
            {
                sErros = new List<string>();
                sErros.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)CEnumerator.CommonMessages.UNHANDLED_EXCEPTION, sErros, CEnumerator.MessageType.Error));
            }
            finally
            {
                // Messages are copied here rather than inside the try. This means validation
                // messages still reach moBaton when an exception cuts validation short.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                oMessages = null;
                sErros = null;
            }

            return iOut;
        }

        /// <summary>
        /// Normalises a cell to integer text: " 042 " parses to 42 and returns "42". Invariant
        /// culture keeps the output the same on every machine. Text that is not an integer, or a
        /// null cell, throws; callers depend on an enclosing catch.
        /// </summary>
        private static string FormatIntegerLiteral(object oValue)
        {
            return int.Parse(oValue.ToString().Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL string literal: it's
        /// becomes it''s. Nothing else is changed, and the caller supplies the surrounding quotes.
        /// </summary>
        private static string FormatTextLiteral(object oValue)
        {
            return oValue.ToString().Replace("'", "''");
        }
    }
}
