#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;   
using System.Linq;


using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Genealogy;
using PelvaNix.GateWay;
using Wrench_DataContract;
using Newtonsoft.Json.Linq;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// Summary: This class contains the business logic for the Copy.
    /// </summary>
    public partial class CGenealogy
    {

        #region "Members"

        /// <summary>
        /// Validates a copy or move request before any change is made and returns Successful only
        /// when every check passes. Most checks record their error and keep going, so the caller
        /// gets every problem in one pass. Missing keys, a denied security check, unreadable node
        /// data, moving a root node or moving a node onto itself stop at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCopyGenealogy(GenealogyCopy oGenealogyCopy)
        {
            var loDataSet = new DataSet();
            var loDBManager = new CDBManager(ref moBaton);
            var loEnviron = new CDiagnostics(ref moBaton);
            var loTools = new CTools(ref moBaton);
            var loGateway = new CMaster();
            var loSecurity = new CSecurity(ref moBaton);
            var lsParms = new List<string>();
            var lsParms2 = new List<string>();
            DataSet loDataSetCheck = null;
            DataSet loDataSetParent = null;
            var lnOriginPORKey = -1;
            var lnTargetKey = -1;
            var lnTargetLevelNumber = -1;
            var lnParentPORKey = -1;
            string tsPORTable = string.Empty;
            string tsTargetLevelCode = string.Empty;
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.Failed;
            // Stays true until a check fails, so later checks still run and add their messages
            // before the final status is set.
            bool validation = true;   // save false for long enough to trigger all the needed validation messages.

            try
            {
                loEnviron.WrenchDiagnosis();

                //Step 1:  Ensure we have the basic parameters needed.
                if (oGenealogyCopy == null || oGenealogyCopy.GENO_KEYS == null || oGenealogyCopy.GENO_KEYS.Count() < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_GenoKeyMissing, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                // With no parent key, lnTargetKey stays -1. Steps 2 to 5 are then skipped, but the
                // remaining node checks still run so their errors are reported too.
                if (oGenealogyCopy.PARENT_GENO_KEY != null)
                    lnTargetKey = (int)oGenealogyCopy.PARENT_GENO_KEY;
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_ParentGenoKeyMissing, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    // first save this status, but keep going to give more information on other problems that need to be solved.
                    validation = false;   // save this information for long enough to get all possible errors.
                }

                //Step 2: Get the basic information of the target node.
                if (lnTargetKey > 0)
                {
                    // at this point, the destination has to exist in genealogy.
                    lsParms2 = new List<string>();
                    lsParms2.Add(lnTargetKey.ToString());
                    loDataSetParent = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GenealogyData, (int)CEnumerator.GenealogySQLs.Genealogy_POR_And_Date, lsParms2), false);
                    // A target key with no row in the lineage query is treated as invalid.
                    // lnParentPORKey and the level values then keep their -1 and empty defaults.
                    if (loDataSetParent == null || loDataSetParent.Tables.Count == 0 || loDataSetParent.Tables[0].Rows.Count == 0)   // no lineage history
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_GenoKeyInvalid, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        validation = false;   // save this information for long enough to get all possible errors.
                    }
                    else
                    {
                        // OBJECT is the target's object type; the security and folder checks
                        // branch on it. LEVEL_NUMBER feeds the depth limit, and LEVEL_CODE is
                        // shown in the not-valid-folder message.
                        lnParentPORKey = Convert.ToInt32(loDataSetParent.Tables[0].Rows[0]["OBJECT"]);
                        lnTargetLevelNumber = Convert.ToInt32(loDataSetParent.Tables[0].Rows[0]["LEVEL_NUMBER"]);
                        tsTargetLevelCode = loDataSetParent.Tables[0].Rows[0]["LEVEL_CODE"].ToString();
                    }
                }

                //Step 3: Verify the security, now that we know how many we're moving.
                if (lnTargetKey > 0 && !loTools.IsAdminUser(moBaton.msLoginName))
                {
                    if (lnParentPORKey == (int)CEnumerator.Objects.Document && loSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.Document, lnTargetKey, CEnumerator.Document.Security.GENEALOGY_EDIT_TARGET, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                        return CEnumerator.ReturnCode.Failed;
                    else if (lnParentPORKey == (int)CEnumerator.Objects.Task && loSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, lnTargetKey, CEnumerator.Task.Security.GENEALOGY_EDIT_TARGET, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                        return CEnumerator.ReturnCode.Failed;
                    else if (lnParentPORKey == (int)CEnumerator.Objects.Part && loSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.Part, lnTargetKey, CEnumerator.Part.Security.GENEALOGY_EDIT_TARGET, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                        return CEnumerator.ReturnCode.Failed;
                    else if (lnParentPORKey == (int)CEnumerator.Objects.Project && loSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, lnTargetKey, CEnumerator.Project.Security.GENEALOGY_ADD, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                        return CEnumerator.ReturnCode.Failed;
                }

                //Step 4: Evaluate for this current node.
                if (lnParentPORKey == (int)CEnumerator.Objects.Document || lnParentPORKey == (int)CEnumerator.Objects.Task || lnParentPORKey == (int)CEnumerator.Objects.Part || lnParentPORKey == (int)CEnumerator.Objects.Project)
                {
                    if (lnTargetKey > 0)
                    {
                        switch (lnParentPORKey)
                        {
                            case (int)CEnumerator.Objects.Document:
                                tsPORTable = "DOC_INFO";
                                break;
                            case (int)CEnumerator.Objects.Task:
                                tsPORTable = "WBS_DETAILS";
                                break;
                            case (int)CEnumerator.Objects.Part:
                                tsPORTable = "PART_MASTER";
                                break;
                            default:
                                tsPORTable = "ORDER_MASTER";
                                break;
                        }
                        loDataSet = new DataSet();
                        CSQLManager.MakeParm(ref loDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, lnTargetKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // If the target key appears in the object's own table, the target is an
                        // object record and not a folder. Nothing can be placed under it, and the
                        // message names the target by its LEVEL_CODE.
                        if (loDBManager.GetRowCount(tsPORTable, "GENO_KEY", loDataSet) > 0)
                        {
                            lsParms = new List<string>();
                            lsParms.Add(tsTargetLevelCode);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_NotValidFolder, lsParms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;   // save this information for long enough to get all possible errors.
                        }
                    }
                }


                // For each node the user wants to copy, do all the validation.
                for (int inc = 0; inc < oGenealogyCopy.GENO_KEYS.Count; inc++)
                {
                    lsParms2 = new List<string>();
                    lsParms2.Add(oGenealogyCopy.GENO_KEYS[inc].ToString());
                    loDataSetCheck = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GenealogyData, (int)CEnumerator.GenealogySQLs.Genealogy_Nodes_For_PreValid, lsParms2), false);
                    // A query with no tables or no rows ends validation, because every later step reads
                    // Tables[0].Rows[0] for this node.
                    if (loDataSetCheck == null || loDataSetCheck.Tables.Count == 0 || loDataSetCheck.Tables[0].Rows.Count == 0)   // no genealogy history
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_GenoKeyInvalid, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        return CEnumerator.ReturnCode.Failed;
                    }
                    //We have one or lower nodes above this one, so all future checks would generate exceptions.
                    if (Convert.ToInt32(loDataSetCheck.Tables[0].Rows[0]["MIN_LEVEL_NUMBER"]) < 0)
                    {
                        if (oGenealogyCopy.DELETE_SOURCE != null && oGenealogyCopy.DELETE_SOURCE == 1)
                        {
                            // since loosing this node would kill the genealogy, just stop right here.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_DeletedRootNodeNotAllowed, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;
                            return CEnumerator.ReturnCode.Failed;
                        }
                    }

                    //Step 5: ensure we're not exceeding depth
                    if (lnTargetKey > 0)  // only do this for move or copy.
                    {
                        // A target level below zero counts as level 1; otherwise the copied nodes
                        // start one level under the target. ADD_LEVEL_NUMBER is then added to that
                        // start. Example: target level 2 gives a start of 3; adding 4 gives 7,
                        // which passes; adding 5 gives 8, which fails.
                        if (((lnTargetLevelNumber < 0 ? 1 : lnTargetLevelNumber + 1) + Convert.ToInt32(loDataSetCheck.Tables[0].Rows[0]["ADD_LEVEL_NUMBER"])) > 7)   // seven levels deep is the max.
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_LevelExceed, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;   // save this information for long enough to get all possible errors.
                        }
                    }

                    //Step 6: ensure all nodes are from the same parent.
                    if (lnOriginPORKey != Convert.ToInt32(loDataSetCheck.Tables[0].Rows[0]["PARENT_GENO_KEY"].ToString()))
                    {
                        if (lnOriginPORKey != -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_MultipleOriginError, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;   // save this information for long enough to get all possible errors.
                        }
                        else
                            lnOriginPORKey = Convert.ToInt32(loDataSetCheck.Tables[0].Rows[0]["PARENT_GENO_KEY"].ToString());  // all nodes must come from the same node.
                    }

                    //Step 7: ensure that this entire list of parents is of the same type as the origin (no mixing).
                    if (lnParentPORKey != -1 && lnParentPORKey != Convert.ToInt32(loDataSetCheck.Tables[0].Rows[0]["OBJECT"].ToString()))
                    {
                        if (oGenealogyCopy.DELETE_SOURCE != null && oGenealogyCopy.DELETE_SOURCE == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_DelTypeMixed, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;   // save this information for long enough to get all possible errors.
                        }
                    }

                    //Step 8: ensure that the destination folder does not already exist in the parent.
                    loDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loDataSet, "LEVEL_CODE", CEnumerator.DBManager.DataTypes.NVarChar, loDataSetCheck.Tables[0].Rows[0]["LEVEL_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loDataSet, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, lnTargetKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (loDBManager.GetRowCount("GENEALOGY", "GENO_KEY", loDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_FolderAlreadyExists, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        validation = false;   // save this information for long enough to get all possible errors.
                    }
                }

                //Last Step Only: See if we have genealogy errors prior to executing a move, because no partial executions are allowed on a move.
                if (oGenealogyCopy.DELETE_SOURCE != null && oGenealogyCopy.DELETE_SOURCE == 1)    // do a genealogy prevalidation for genealogy move, it's expensive to do more complex.
                {
                    if (oGenealogyCopy.GENO_KEYS == null || oGenealogyCopy.GENO_KEYS.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_GenoKeyInvalid, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                        return CEnumerator.ReturnCode.Failed;
                    }

                    for (int inc = 0; inc < oGenealogyCopy.GENO_KEYS.Count; inc++)
                    {
                        lsParms2 = new List<string>();
                        lsParms2.Add(oGenealogyCopy.GENO_KEYS[inc].ToString());
                        loDataSetCheck = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GenealogyData, (int)CEnumerator.GenealogySQLs.Genealogy_Count_Of_GenoKeys_On_Move, lsParms2), false);
                        if (loDataSetCheck == null || loDataSetCheck.Tables.Count == 0)   // no genealogy history
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_GenoKeyInvalid, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            return CEnumerator.ReturnCode.Failed;
                        }

                        // A node cannot be moved under itself. This check ends validation at once
                        // instead of collecting more errors.
                        if (oGenealogyCopy.GENO_KEYS[inc] == lnTargetKey)   // cannot generate a folder under itself on a move.  That is (NG="/a/b/c/d" and SOURCE="/a/b/c" AND TARGET="/a/b/c") Error!
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_CannotSelfCopy, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            return CEnumerator.ReturnCode.Failed;
                        }

                        // Any row returned for this node means the target lies inside the moved
                        // subtree. A move would then create a loop, so it is reported.
                        if (loDataSetCheck.Tables[0].Rows.Count > 0)   // this means there's a root node in the destination that would result in a circular reference.
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Genealogy_DeleteSelfCopy, null, 1), "PreValid", 10, oGenealogyCopy.GENO_KEYS[inc], "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                            validation = false;
                        }
                    }
                }

                // Set final status
                if (validation)
                    retVal = CEnumerator.ReturnCode.Successful;

                // retVal only becomes Successful when no check cleared the validation flag.
                return retVal;
            }
            catch (Exception ex)
            {
                // Any exception is turned into an Unhandled message carrying its text. The method
                // then returns Failed, because retVal is still at its initial value.
                lsParms = new List<string>();
                lsParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GenealogyData, (int)CEnumerator.WrenchMessageCodes.Unhandled, lsParms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                return retVal;
            }
            finally
            {
                // The closing diagnosis call runs on every exit path, including the early returns.
                loEnviron.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassEnding);
                loTools = null;
                lsParms = null;
                loEnviron = null;
                loDBManager = null;
                loDataSet = null;
                loSecurity = null;
            }
        }
        #endregion
    }

}
