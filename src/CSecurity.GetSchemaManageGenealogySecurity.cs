using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSecurity
    {

        #region "Private Functions"

        /// <summary>
        /// This function gets the security access right of the users for the various types of securities associated with the product structure. 
        /// </summary>
        /// <param name="iObjectId">Object Reference Id.</param>
        /// <param name="eSecurityType">Security Type</param>		
        /// <param name="sLoginName">Login Name of the User</param>		
        /// <returns>CEnumerator.SecurityAccess. On success the access rights of the users is
        /// returned, otherwise SecurityAccess.NoAccess is returned indicating that the user does not have any access.</returns>
        private Wrench_Shared.CEnumerator.SecurityAccess CheckBOMObjectSecurity(int iObjectId,
                                                                               Wrench_Shared.CEnumerator.ProductStructure.Security eSecurityType,
                                                                               string sLoginName)
        {
            var oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            // Starts at View rather than NoAccess, so a request that skips or passes the workflow
            // step still reaches the genealogy check. That check runs for anything other than
            // CanEdit.
            var eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.View;
            var ePartSecurityType = default(Wrench_Shared.CEnumerator.Part.Security);
            DataSet oDsInput = null;
            List<string> arrMsgParameters = null;
            int iGenoKey = -1;
            int iWfId = -1;
            int iCurWfSeqId = -1;
            int iPartId = -1;
            string sLoginUsers = string.Empty;
            string sGenealogyString = string.Empty;
            string sOutput = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // check for valid bom id and login name
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    // Return Message - 2: Insufficient parameters are passed to the method. {0}
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // get the current workflow id if any, linked to the product to check whether the user has security access through that workflow
                if (eSecurityType == CEnumerator.ProductStructure.Security.CanEdit)
                {
                    // Only CanEdit requests look at workflows. A result above zero means the
                    // product is linked to a workflow, and iWfId then identifies it for the
                    // membership check.
                    if (new CWorkflow(ref moBaton).GetObjectLinkedWF(CEnumerator.Objects.ProductStructure, iObjectId, ref iWfId, ref iCurWfSeqId) > 0)
                    {
                        eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.Workflow, eSecurityType, sLoginName, ref sLoginUsers,
                                                            iWfId, 0);

                        // now if the user has no access ask him to disconnect the product from the workflow (drainage)
                        if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess)
                        {
                            // The login users list fills placeholder {0} of the message.
                            arrMsgParameters = new List<string>();
                            arrMsgParameters.Add(sLoginUsers);
                            // Return Message - 13: This product is currently part of a workflow activity, therefore only the members of this employees : <{0}> are allowed to edit it. \n\nTo allow @@@product@@@ to be edited by anyone, please remove it from the workflow activity by accessing the @@@bom@@@ structure v/s workflow sequence matrix.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 13, arrMsgParameters));
                            // A workflow member list overrides the category tree. When the user is
                            // not in it, the genealogy and parent part checks are skipped
                            // entirely.
                            return eSecurityAccess;
                        }
                    }
                }

                // get the security access corresponding to the security type selected. The genealogy id may be obtained from the current product
                // then check in the genealogy tree for the login, at each step going to the parent
                if (eSecurityAccess != CEnumerator.SecurityAccess.CanEdit)
                {
                    // get the object genealogy key mainly because on retrieving the parent part id from bom hdr, only
                    // part_id field is available.
                    iGenoKey = new CGenealogy(ref moBaton).GetObjectGenokey(Wrench_Shared.CEnumerator.Objects.ProductStructure, iObjectId);

                    // A product with no genealogy key cannot inherit any security, so it is denied
                    // rather than given the default View.
                    if (iGenoKey < 1)
                    {
                        eSecurityAccess = CEnumerator.SecurityAccess.NoAccess;
                        var oTools = new CTools(ref moBaton);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 63));
                        return eSecurityAccess;
                    }

                    // from the genealogy key, now check for various access levels, moving to the parent in each step and 
                    // finish off with an object level check
                    eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.Genealogy, eSecurityType, sLoginName, ref sLoginUsers, iGenoKey, iObjectId);

                    // A View result counts as denial here, whatever security type was asked for.
                    // Only CanEdit from the genealogy check goes on to the part check; anything
                    // else becomes NoAccess and is reported with the genealogy path.
                    if (eSecurityAccess == CEnumerator.SecurityAccess.NoAccess || eSecurityAccess == CEnumerator.SecurityAccess.View)
                    {
                        // Set before the message lookups, so the value returned is always NoAccess
                        // on this path.
                        eSecurityAccess = CEnumerator.SecurityAccess.NoAccess;

                        var oDbMgr = new CDBManager(ref moBaton);
                        oDsInput = new DataSet();

                        // Filters the GENEALOGY row by the key just found so the message can show
                        // the full category path the product sits under.
                        CSQLManager.MakeParm(ref oDsInput, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, iGenoKey.ToString(),
                                                           CEnumerator.DBManager.DBOperators.Equal);

                        // get the genealogy tree for the current object to display in message
                        if (oDbMgr.GetFieldValue("GENEALOGY", "GENEALOGY_STRING",
                                               ref sGenealogyString, oDsInput) != CEnumerator.ReturnCode.DBOpReturnedSucces)
                        {
                            // The denial message needs the genealogy path. If that path cannot be
                            // read, the method throws instead of returning NoAccess without
                            // explanation.
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 3));
                        }

                        // Placeholder {0} takes the login users and {1} the genealogy path, so the
                        // order of these two adds matters.
                        arrMsgParameters = new List<string>();
                        arrMsgParameters.Add(sLoginUsers);
                        arrMsgParameters.Add(sGenealogyString);
                        // Return Message - 12: This product is secured at the security genealogy : <{1}>, and this employee : <{0}> does not have the necessary security right -  CanEdit - to perform this operation. Please contact administrator for more information. 
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 12, arrMsgParameters));
                        return eSecurityAccess;
                    }
                }

                // if the user has edit access to the product check for the security access to part to which the product connects
                if (eSecurityAccess == CEnumerator.SecurityAccess.CanEdit)
                {
                    // Reached only with CanEdit, either from workflow membership or from the
                    // genealogy tree. The final answer is then whatever the parent part grants, so
                    // a product right never exceeds its parent part's right.
                    oDsInput = new DataSet();

                    CSQLManager.MakeParm(ref oDsInput, "BOM_ID", CEnumerator.DBManager.DataTypes.Int, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // Reads the parent part from the header. A failed read throws instead of
                    // returning NoAccess, so the caller sees an error rather than a silent denial.
                    if (new CDBManager(ref moBaton).GetFieldValue
                            ("BOM_HDR", "PARENT_PART_ID", ref iPartId, oDsInput) !=
                        Wrench_Shared.CEnumerator.ReturnCode.DBOpReturnedSucces)
                    {
                        // Return Message - 3: Error Occurred in Accessing the @@@part@@@ to which the current @@@bom@@@ entity Id: <{0}> corresponds. 
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ProductStructure, 3));
                    }

                    // Maps each product structure right to the part right that guards it. CanEdit
                    // needs CanEditAttributes on the part, and CanLevel needs CanAddAswBuilt.
                    switch (eSecurityType)
                    {
                        case CEnumerator.ProductStructure.Security.CanView:
                            ePartSecurityType = CEnumerator.Part.Security.CanView;
                            break;
                        case CEnumerator.ProductStructure.Security.CanEdit:
                            ePartSecurityType = CEnumerator.Part.Security.CanEditAttributes;
                            break;
                        case CEnumerator.ProductStructure.Security.CanDelete:
                            ePartSecurityType = CEnumerator.Part.Security.CanDelete;
                            break;
                        case CEnumerator.ProductStructure.Security.CanAttribute:
                            ePartSecurityType = CEnumerator.Part.Security.CanAttribute;
                            break;
                        case CEnumerator.ProductStructure.Security.CanUseInBOM:
                            ePartSecurityType = CEnumerator.Part.Security.CanUseInBOM;
                            break;
                        case CEnumerator.ProductStructure.Security.CanLevel:
                            ePartSecurityType = CEnumerator.Part.Security.CanAddAswBuilt;
                            break;
                        case CEnumerator.ProductStructure.Security.CanTake:
                            ePartSecurityType = CEnumerator.Part.Security.CanTake;
                            break;
                        case CEnumerator.ProductStructure.Security.CanBuild:
                            ePartSecurityType = CEnumerator.Part.Security.CanBuild;
                            break;
                        default:
                            // For a security type with no part equivalent, the CanEdit already
                            // earned is returned without consulting the parent part.
                            return eSecurityAccess;
                    }

                    // The parent part's answer replaces the product's CanEdit outright, including
                    // a downgrade to NoAccess or View.
                    eSecurityAccess = CheckPartObjectSecurity(iPartId, ePartSecurityType, sLoginName);
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and thrown exceptions, so each
                // Start has a matching Done.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                //---- destroy the variables as a standard practice.
                oDiagnostics = null;
                oDsInput = null;
                arrMsgParameters = null;
            }

            return eSecurityAccess;
        } // End CheckBOMObjectSecurity().

        #endregion //Private Functions

        #region Manage Genealogy Security

        /// <summary>
        /// This function gets gets the schema for the input tables required to manage the
        /// security of a genealogy using the function ManageGenealogySecurity()
        /// </summary>
        /// <returns>Output DataSet with Schema</returns>
        public DataSet GetSchemaManageGenealogySecurity()
        {
            //----- Call in diagnostics- Python Style
            var oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDsTmp = null;
            DataTable oTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                var oTools = new CTools(ref moBaton);
                //---- Create the DataSet
                oDsTmp = new DataSet();
                //---- Table - INPUT_MAIN
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";

                // INPUT_MAIN holds one row per category whose security is being set. The users,
                // groups and security detail tables carry the same PROCESS_ID to tie their rows to
                // it.
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "EXTEND_TO_CHILD", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oTable, "APPLY_TO_ALL_WITH_SAME_NAME", CEnumerator.DBManager.DataTypes.Int,
                                          true);
                oTools.AddInputDataColumn(ref oTable, "INHERIT_FROM_GENO_KEY", CEnumerator.DBManager.DataTypes.Int, true);

                oDsTmp.Tables.Add(oTable);

                //---- Table - INPUT_USERS
                oTable = new DataTable();
                oTable.TableName = "INPUT_USERS";

                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, true);

                oDsTmp.Tables.Add(oTable);

                //---- Table - INPUT_GROUPS
                oTable = new DataTable();
                oTable.TableName = "INPUT_GROUPS";

                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "GROUP_ID", CEnumerator.DBManager.DataTypes.Int, true);

                oDsTmp.Tables.Add(oTable);

                //---- Table - INPUT_SECURITY_DETAILS
                oTable = new DataTable();
                oTable.TableName = "INPUT_SECURITY_DETAILS";

                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "SECURITY_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oTable, "VALUE", CEnumerator.DBManager.DataTypes.Int, true);

                oDsTmp.Tables.Add(oTable);

                // PROCESS_ID is the key of INPUT_MAIN, so a second main row with the same
                // PROCESS_ID is refused when it is added to this table. Rows in the other three
                // tables link back to a main row through this value.
                oDsTmp.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                                                             {oDsTmp.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                //---- destroy the variables as a standard practice.
                oDiagnostics = null;
                oTable = null;
            }

            return oDsTmp;
        } // End of GetSchemaManageGenealogySecurity
        #endregion Manage Genealogy Security

        #region "Validate - Functions"

        /// <summary>
        /// This function validates the data passed in the data set to the function ManageGenealogySecurity()
        /// </summary>
        /// <param name="oDsInput">Input DataTables DataSet; use the <see cref="GetSchemaManageGenealogySecurity"/> function to get the schema.</param>
        /// <returns>Return Code - On successful validation the Return Code 1 CEnumerator.ReturnCode.PassedValidation
        /// is returned indicating the success. Otherwise a values indicating the error is returned.</returns>
        private CEnumerator.ReturnCode ValidateDataManageGenealogySecurity(DataSet oDsInput)
        {
            //----- Call in diagnostics- Python Style
            var oDiagnostics = new CDiagnostics(ref moBaton);

            CTools oTools = null;
            // Failure is the default, so every exit except the final passing check reports
            // failure.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;

            DataRow[] arrDrTmpSecurities = null;
            List<CMessage> arrMsg = null;
            List<string> arrErrMessage = null;
            string sTables = string.Empty;
            string sMandatoryCols = string.Empty;
            string sUniqueCols = string.Empty;

            bool blInputPassedValidation = false;
            bool blInputUsersPassedValidation = false;
            bool blInputGroupsPassedValidation = false;
            bool blInputSecuritiesPassedValidation = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // check for valid input, too mundane
                if (oDsInput == null)
                {
                    // Return Message - 2: Insufficient parameters are passed to the method. {0}
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                    // A null DataSet is reported and returns Failure without touching the tables.
                    return eRetCode;
                }

                arrMsg = new List<CMessage>();
                // MetaData Check - Validate there exist exactly 4 input tables
                if (oDsInput.Tables.Count != 4)
                {
                    // A wrong table count only records a message and validation continues. A table
                    // that is missing entirely will throw on first access and end in the catch
                    // block.
                    arrMsg.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 36));
                }

                //--- Create the instance of Tools
                oTools = new CTools(ref moBaton);

                //--- ======================================  START - INPUT_MAIN ========================================
                //---- Check the Mandatory and the Unique Columns in the INPUT_MAIN table
                sTables = "INPUT_MAIN";
                sMandatoryCols = "PROCESS_ID,GENO_KEY,EXTEND_TO_CHILD,APPLY_TO_ALL_WITH_SAME_NAME,INHERIT_FROM_GENO_KEY";
                // A process id together with a category key must not repeat. The remaining columns
                // are mandatory, so every row must give them.
                sUniqueCols = "PROCESS_ID,GENO_KEY";
                blInputPassedValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref arrMsg,
                                                                             ref oDsInput, sTables, sMandatoryCols, sUniqueCols,
                                                                             null);

                //---- Check for the INPUT_USERS table, it's necessary that atleast one of the two parameters are passed
                if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                {
                    // Clears the INPUT_MAIN flag, so this rule fails the whole validation through
                    // the final check, even though it concerns the other two tables.
                    blInputPassedValidation = false;
                    // Return Message - 25: Atleast one of the parameters INPUT_USERS or INPUT_GROUPS must be passed. 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 25));
                }
                //--- ================================ END - INPUT_MAIN =========================================================


                //--- ======================================  START - INPUT_USERS ========================================
                //---- Check the Mandatory and the Unique Columns in the INPUT_USERS table
                sTables = "INPUT_USERS";
                sMandatoryCols = "PROCESS_ID,LOGIN_NAME";
                // Several users may share one PROCESS_ID, so no uniqueness is enforced here.
                sUniqueCols = string.Empty;
                blInputUsersPassedValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref arrMsg, ref oDsInput, sTables, sMandatoryCols, sUniqueCols, null);
                //--- ================================ END - INPUT_USERS =========================================================

                //--- ======================================  START - INPUT_GROUPS ========================================
                //---- Check the Mandatory and the Unique Columns in the INPUT_GROUPS table
                sTables = "INPUT_GROUPS";
                sMandatoryCols = "PROCESS_ID,GROUP_ID";
                // Several groups may share one PROCESS_ID, so no uniqueness is enforced here.
                sUniqueCols = string.Empty;
                blInputGroupsPassedValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref arrMsg, ref oDsInput, sTables, sMandatoryCols, sUniqueCols, null);
                //--- ================================ END - INPUT_GROUPS =========================================================

                //--- ======================================  START - INPUT_SECURITY_DETAILS ========================================
                // validate the corresponding security records in the INPUT_SECURITY_DETAILS table
                int iMainRow = 0;
                do
                {
                    arrDrTmpSecurities = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("PROCESS_ID = " +
                                                                                              oDsInput.Tables["INPUT_MAIN"].
                                                                                                  Rows[iMainRow]["PROCESS_ID"]);
                    // At least one security right must be supplied for each process. Returning here
                    // still lets the finally block add whatever table messages were already collected.
                    if (arrDrTmpSecurities == null || arrDrTmpSecurities.Length == 0)
                    {
                        // Return Message - 31: To proceed with this operation atleast one security right needs to be set
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 31));
                        return eRetCode;
                    }
                } while (++iMainRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count);

                //---- Check the Mandatory and the Unique Columns in the INPUT_SECURITY_DETAILS table
                sTables = "INPUT_SECURITY_DETAILS";
                sMandatoryCols = "PROCESS_ID,SECURITY_ID,VALUE";
                if (oDsInput.Tables.Contains("INPUT_SECURITY_DETAILS") && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count > 0)
                {
                    // Each security right may appear only once per process. For example, two rows
                    // with PROCESS_ID 5 and SECURITY_ID 3 would fail.
                    sUniqueCols = "PROCESS_ID,SECURITY_ID";
                }
                else
                {
                    sUniqueCols = string.Empty;
                }
                blInputSecuritiesPassedValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref arrMsg, ref oDsInput, sTables, sMandatoryCols, sUniqueCols, null);
                //--- ================================ END - INPUT_SECURITY_DETAILS =========================================================

                //---- Now to the finishing touch.
                if (blInputPassedValidation & blInputSecuritiesPassedValidation & blInputUsersPassedValidation &
                    blInputGroupsPassedValidation)
                {
                    eRetCode = CEnumerator.ReturnCode.PassedValidation;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as a message instead of being thrown. The method then
                // returns Failure, because eRetCode is only changed on the success path.
                arrErrMessage = new List<string>();
                arrErrMessage.Add(ex.Message);
                // Return Message - 1: Error occurred while <{0}>. Error {1}
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, arrErrMessage));
            }
            finally
            {
                // Table validation messages are added in the finally block so they reach the
                // caller on success, on early return and after an exception. They land after any
                // message added directly to moBaton during the method.
                if (arrMsg != null && arrMsg.Count > 0)
                {
                    moBaton.Messages.AddRange(arrMsg);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                //---- destroy the variables as a standard practice.
                oDiagnostics = null;
                oTools = null;
                arrMsg = null;
                arrErrMessage = null;
            }

            return eRetCode;
        } // End - ValidateDataManageGenealogySecurity

        #endregion

    } // End - Class
} // End - Namespace
