/*
 * Validates a genealogy node before it is created or updated. Each problem adds a message to
 * moBaton.Messages, and the method returns Success only when every check passes; any other outcome
 * returns NoReturnCodeSet. Both methods first load a stored row: the parent for create, the node
 * itself for update. Its OBJECT type then selects the permission check for non-admin users and the
 * item table that decides whether a parent may take new children. Missing rows, permission
 * refusals and a negative stored level return at once, while field, depth and duplicate checks
 * keep running so several messages can be reported together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelvaNix.GateWay;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Genealogy;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        /// <summary>
        /// Checks a node to be created under oGeno.PARENT_GENO_KEY. The new node's object type,
        /// permission context and depth all come from the parent row, so a positive parent key that
        /// matches a stored row is required.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateGenealogy(Genealogy oGeno)
        {
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.NoReturnCodeSet; 
            CDiagnostics diags = new CDiagnostics(ref moBaton);
            CTools tools = new CTools(ref moBaton);
            CDBManager dbManager = new CDBManager(ref moBaton);
            CMaster master = new CMaster();
            CSecurity security = new CSecurity(ref moBaton);
            List<string> messageObjects = new List<string>();
            List<string> parms = new List<string>();
            DataSet dsTemp = new DataSet();
            DataSet dsParent = null;
            bool success = true;
            // Deepest level a new node may have. The new level is the parent's LEVEL_NUMBER plus
            // one, so a parent at level 6 gives 7 and passes, while a parent at level 7 gives 8
            // and fails.
            int maxDepth = 7;
            // Stays -1 until the parent row is read, then holds the level the new node would get.
            int nparentLevel = -1;
            // Holds the parent's key, which is used both to load the parent row and as the object
            // that permissions are checked against.
            int roleKey = -1;
            int objectType = -1;
            string objectTable = string.Empty;
            string parentCode = string.Empty;

            try
            {
                diags.WrenchDiagnosis();

                #region Primary key checking

                if (oGeno == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 2, null), "", -1, -1, "");
                    return retVal;
                }

                // A null, zero or negative parent key falls to the else branch, reports message 77
                // and stops validation.
                if (oGeno.PARENT_GENO_KEY != null && oGeno.PARENT_GENO_KEY > 0)
                {
                    roleKey = (int)oGeno.PARENT_GENO_KEY;
                    parms = new List<string>();
                    parms.Add(roleKey.ToString());
                    // SQL 13 loads the parent row by key, and OBJECT, LEVEL_CODE and LEVEL_NUMBER
                    // are read from its first row.
                    dsParent = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, 13, parms), false);
                    if (dsParent == null || dsParent.Tables.Count == 0 || dsParent.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 22, null), "", -1, -1, "");
                        return retVal;
                    }
                    // int.TryParse sets its output to 0 when the value cannot be parsed. An
                    // unreadable OBJECT therefore becomes 0 rather than -1, and an unreadable
                    // LEVEL_NUMBER gives a new level of 1.
                    int.TryParse(dsParent.Tables[0].Rows[0]["OBJECT"].ToString(), out objectType);
                    parentCode = dsParent.Tables[0].Rows[0]["LEVEL_CODE"].ToString();
                    int.TryParse(dsParent.Tables[0].Rows[0]["LEVEL_NUMBER"].ToString(), out nparentLevel);
                    nparentLevel = nparentLevel + 1;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 77, null), "", -1, -1, "");
                    return retVal;
                }

                #endregion

                #region Security and Validation
                // Admins skip permission checks entirely. For other users, the right checked
                // depends on the parent's object type and is always tested against the parent key.
                // A type outside these four is not checked, and a refusal returns NoReturnCodeSet
                // without adding a message in this method.
                if (tools.IsAdminUser(moBaton.msLoginName) == false)
                {
                    if (objectType == (int)CEnumerator.Objects.DOCUMENT)
                    {
                        if (security.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, roleKey, CEnumerator.Document.Security.ADD_INSERT_DOCUMENTS_INTO_WORKFLOW, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.TASK)
                    {
                        if (security.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.TASK, roleKey, CEnumerator.Task.Security.ADD_INSERT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.PART)
                    {
                        if (security.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.PART, roleKey, CEnumerator.Part.Security.ADD_INSERT_SUB_ASSEMBLIES, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.PROJECT)
                    {
                        if (security.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, roleKey, CEnumerator.Project.Security.ADD_INTO_DATABASE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                }

                // From here on, a failed check only clears success, so code, description, depth,
                // duplicate and parent-content problems can all be reported in one pass.
                if (oGeno.LEVEL_CODE == null || oGeno.LEVEL_CODE.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 271, null), "", -1, -1, "");
                    success = false;
                }
                if (oGeno.LEVEL_DESCRIPTION == null || oGeno.LEVEL_DESCRIPTION.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 272, null), "", -1, -1, "");
                    success = false;
                }
                if (nparentLevel > maxDepth)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 74, null), "", -1, -1, "");
                    success = false;
                }


                // Each count query gets a fresh DataSet so parameters from an earlier query are
                // not carried over; the same pattern comes before every GetRowCount below.
                dsTemp = new DataSet();
                // This runs even after the code check above fails. A null LEVEL_CODE then makes
                // ToString throw, and the catch reports a general error instead of the specific
                // message.
                // The code is stored upper-cased (CreateGenealogy, CGenealogy.CreateGenealogy), so it is looked for so.
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_CODE.ToString().ToUpper());
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.PARENT_GENO_KEY.ToString());
                // Counts nodes under the same parent that already use this code, so any match
                // means the code is already taken at that level.
                if (dbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTemp) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 73, null), "", -1, -1, "");
                    success = false;
                }
                // Only these three types map to an item table here. TASK, or any other type,
                // leaves objectTable empty and skips the next check.
                switch (objectType)
                {
                    case (int)CEnumerator.Objects.DOCUMENT:
                        objectTable = "DOC_INFO";
                        break;
                    case (int)CEnumerator.Objects.PROJECT:
                        objectTable = "ORDER_MASTER";
                        break;
                    case (int)CEnumerator.Objects.PART:
                        objectTable = "PART_MASTER";
                        break;
                }

                // If the parent already has rows in its item table, the new child is refused with
                // message 71, which names the parent by the code read from the parent row.
                if (objectTable.Length > 0)
                {
                    dsTemp = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.PARENT_GENO_KEY.ToString());
                    if (dbManager.GetRowCount(objectTable, "GENO_KEY", dsTemp) > 0)
                    {
                        messageObjects = new List<string>();
                        messageObjects.Add(parentCode);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 71, messageObjects), "", -1, -1, "");
                        success = false;
                    }
                }

                #endregion

                // Success is set only if no check above cleared the flag.
                if (success)
                {
                    retVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a failed query or a column missing from the parent row,
                // becomes GENERAL message 1 carrying the exception text, and retVal stays
                // NoReturnCodeSet.
                messageObjects = new List<string>();
                messageObjects.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, messageObjects), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so the diagnosis
                // opened at the start always gets its closing call.
                diags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                diags = null;
                tools = null;
                messageObjects = null;
                dbManager = null;
                dsTemp = null;
                security = null;
            }

            return retVal;
        }
        /// <summary>
        /// Checks changes to an existing node identified by oGeno.GENO_KEY. A null LEVEL_CODE,
        /// LEVEL_DESCRIPTION or PARENT_GENO_KEY in oGeno skips its own checks. The current parent,
        /// object type and level come from the stored row.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateGenealogy(Genealogy oGeno)
        {
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.NoReturnCodeSet;
            CDiagnostics diags = new CDiagnostics(ref moBaton);
            CTools tools = new CTools(ref moBaton);
            CDBManager dbManager = new CDBManager(ref moBaton);
            CMaster master = new CMaster();
            CSecurity security = new CSecurity(ref moBaton);
            List<string> messageObjects = new List<string>();
            List<string> parms = null;
            DataSet dsTemp = new DataSet();
            DataSet dsGenealogy = new DataSet();
            bool success = true;
            string objectTable = string.Empty;
            string parentCode = string.Empty;
            // These three values come from the stored row, not from oGeno, so permissions use the
            // node's current parent even when the request moves it elsewhere.
            int parentKey = -1;
            int objectType = -1;
            int genoLevel = -1;


            try
            {
                diags.WrenchDiagnosis();

                #region Key checking

                if (oGeno == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY_COMPONENTS, 2, null), "", -1, -1, "");
                    return retVal;
                }

                parms = new List<string>();
                parms.Add(oGeno.GENO_KEY.ToString());
                // SQL 3 loads the stored node by its key. If the node is not found, message 3 is
                // reported and validation ends.
                dsGenealogy = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, 3, parms), false);

                if (dsGenealogy == null || dsGenealogy.Tables.Count == 0 || dsGenealogy.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 3, null), "", -1, -1, "");
                    success = false;
                    return retVal;
                }

                // Convert.ToInt32 throws on DBNull, so a stored row whose PARENT_GENO_KEY, OBJECT
                // or LEVEL_NUMBER is DBNull ends in the catch block instead of being validated.
                parentKey = Convert.ToInt32(dsGenealogy.Tables[0].Rows[0]["PARENT_GENO_KEY"]);
                objectType = Convert.ToInt32(dsGenealogy.Tables[0].Rows[0]["OBJECT"]);
                genoLevel = Convert.ToInt32(dsGenealogy.Tables[0].Rows[0]["LEVEL_NUMBER"]);

                #endregion

                #region Security and Validation
                // Uses the same type-to-right mapping as create, but checks against the current
                // parent key from the stored row.
                if (tools.IsAdminUser(moBaton.msLoginName) == false)
                {
                    if (objectType == (int)CEnumerator.Objects.DOCUMENT)
                    {
                        if (security.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT, parentKey, CEnumerator.Document.Security.ADD_INSERT_DOCUMENTS_INTO_WORKFLOW, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.TASK)
                    {
                        if (security.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.TASK, parentKey, CEnumerator.Task.Security.ADD_INSERT, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.PART)
                    {
                        if (security.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.PART, parentKey, CEnumerator.Part.Security.ADD_INSERT_SUB_ASSEMBLIES, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                    else if (objectType == (int)CEnumerator.Objects.PROJECT)
                    {
                        if (security.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, parentKey, CEnumerator.Project.Security.ADD_INTO_DATABASE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return retVal;
                        }
                    }
                }
                #endregion

                #region Validation
                // A stored level below zero stops validation before any field is checked.
                if (genoLevel < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 75, null), "", -1, -1, "");
                    return retVal;
                }

                // Only an empty string is an error here; a null LEVEL_CODE skips both branches and
                // is not checked for duplicates.
                if (oGeno.LEVEL_CODE != null && oGeno.LEVEL_CODE.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 271, parms), "", -1, -1, "");
                    success = false;
                }
                else if (oGeno.LEVEL_CODE != null && oGeno.LEVEL_CODE.Length > 0)
                {
                    // The duplicate check looks for the upper-cased code under the current stored
                    // parent, even when the request moves the node, and leaves the node itself out
                    // with NOT_EQUAL. Resubmitting node 42 with its own code finds no match, while
                    // another child of the same parent that already has that code counts.
                    dsTemp = new DataSet();
                    // The code is stored upper-cased (UpdateGenealogy, CGenealogy.UpdateGenealogy), so it is looked for so.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_CODE.ToString().ToUpper());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, parentKey.ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                    if (dbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTemp) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 73, null), "", -1, -1, "");
                        success = false;
                    }
                }
                // As with the code, only an empty description fails; null is not checked.
                if (oGeno.LEVEL_DESCRIPTION != null && oGeno.LEVEL_DESCRIPTION.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 272, parms), "", -1, -1, "");
                    success = false;
                }

                // Moving to another parent is refused when the new parent already holds items.
                // Unlike create, this also covers TASK through WBS_DETAILS.
                if (oGeno.PARENT_GENO_KEY != null && parentKey != oGeno.PARENT_GENO_KEY)
                {
                    // Unlike create, every type maps to a table here: TASK uses WBS_DETAILS, and
                    // PROJECT or any unlisted type falls to ORDER_MASTER.
                    switch (objectType)
                    {
                        case (int)CEnumerator.Objects.DOCUMENT:
                            objectTable = "DOC_INFO";
                            break;
                        case (int)CEnumerator.Objects.TASK:
                            objectTable = "WBS_DETAILS";
                            break;
                        case (int)CEnumerator.Objects.PART:
                            objectTable = "PART_MASTER";
                            break;
                        default:
                            objectTable = "ORDER_MASTER";
                            break;
                    }

                    dsTemp = new DataSet();
                    // Counts items already attached to the requested new parent; any count above
                    // zero refuses the move.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.PARENT_GENO_KEY.ToString());
                    if (dbManager.GetRowCount(objectTable, "GENO_KEY", dsTemp) > 0)
                    {
                        dsTemp = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.PARENT_GENO_KEY.ToString());
                        // The new parent's LEVEL_CODE is read only to name it in message 71. If
                        // that read does not return Success, message 73 is reported instead, and
                        // success is cleared either way.
                        if (dbManager.GetFieldValue<string>("GENEALOGY", "LEVEL_CODE", ref parentCode, dsTemp) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 73, null), "", -1, -1, "");
                            success = false;
                        }
                        else
                        {
                            messageObjects = new List<string>();
                            messageObjects.Add(parentCode);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 71, messageObjects), "", -1, -1, "");
                            success = false;
                        }
                    }
                }
                #endregion
                // Success is reached only when no field, duplicate or move check cleared the flag.
                if (success)
                {
                    retVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // Unlike create, the exception text is reported under GENEALOGY message 1, not
                // GENERAL.
                messageObjects = new List<string>();
                messageObjects.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, 1, messageObjects), "", -1, -1, "");
            }
            finally
            {
                // Closes the diagnosis on every exit path, early returns included, matching the
                // call at the start of try.
                diags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                diags = null;
                tools = null;
                messageObjects = null;
                dbManager = null;
                dsTemp = null;
                security = null;
            }

            return retVal;
        }
    }
}
