/*
 * Validates a request to link a UI to objects and prepares the links to insert, returning
 * GeneralSuccess or Failure and posting error messages to moBaton.Messages. The first entry of
 * ouiS.uiObjectLinks sets the object type, either a hierarchy node or a personal folder. When
 * inherit from parent is on and no UI_ID is given, the default UI of the parent object is looked
 * up. The selection can be widened to nodes with the same level code or to child objects, and the
 * widened list goes back through the ref parameter. For a UI whose UI_TYPE is 1 and whose items
 * carry custom properties, any requested or widened link that the UIObjLinksForwoPrperty query
 * already finds makes the request fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.UICustomization;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Environment = System.Environment;
using Exception = System.Exception;

namespace PelvaNix
{
    public partial class CUICustomization
    {
        /// <summary>
        /// oUIObjectLinks is replaced only when the same-code or child queries return rows;
        /// otherwise the caller's list is left as passed and is still walked by the second check
        /// loop below.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageUIObjectLInks(UIs ouiS, ref List<UIObjectLinks> oUIObjectLinks)
        {
            // Starting at Failure lets every early return report failure without setting the value
            // again.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.Failure;
            // The helpers are all built on moBaton, the same object whose Messages list receives
            // the errors added in this method.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CUtility loUtil = new CUtility(ref moBaton);
            CDBManager loDBMgr = new CDBManager(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            DataSet loDs = null, loDSUIParent = null, loDSParent = null;
            DataSet loDSUIObj = null;
            List<string> lasParams = null;
            List<string> asParams = null;
            // lnUIID is -1 when ouiS or its UI_ID is null, and the parent lookup below may
            // overwrite it; lnParentGenoKey holds the parent key for both hierarchy nodes and
            // personal folders.
            int lnUIID = ouiS?.UI_ID ?? -1, lnUIID1 = -1, lnParentGenoKey = -1;
            // lsWinType receives the LEVEL_CODE read from GENEALOGY, and lnStatus receives the
            // UI_TYPE of the resolved UI.
            int lnStatus = -1; string lsWinType = string.Empty;
            bool blnLinkBaseUIOverChild = true;

            try
            {
                // The matching MethodEnd call sits in the finally block, so it runs on early
                // returns and after exceptions as well.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A null request is rejected here, before ValidateInputData or any property
                // access.
                if (ouiS == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error);
                    return lnRetVal;
                }

                // This path returns Failure without adding a message of its own in this method.
                if (loUtil.ValidateInputData<UIs>(ouiS) !=
                    CEnumerator.ReturnCode.DataValidationSucceeded)
                {
                    return lnRetVal;
                }

                //Check the parent of UI link and inherit from parent click is checked
                if ((ouiS.INHERIT_FROM_PARENT.HasValue && ouiS.INHERIT_FROM_PARENT.Value == 1))
                {
                    // Only the first link is inspected, so its OBJECT_TYPE decides the branch for
                    // the whole request; the enum's GetHashCode gives its integer value for the
                    // comparison.
                    if ((ouiS.uiObjectLinks != null) && ouiS.uiObjectLinks.Count > 0 &&
                        ((ouiS.uiObjectLinks[0].OBJECT_TYPE.HasValue
                          && ouiS.uiObjectLinks[0].OBJECT_TYPE == CEnumerator.OBJECTTYPES.HIERARCHY_NODE.GetHashCode()))
                    ) //If hierarchy
                    {
                        //Get genealogy parent key
                        loDSParent = new DataSet();
                        // OBJECT_ID.Value throws when the id is null, and that exception ends in
                        // the catch block.
                        CSQLManager.MakeParm(ref loDSParent, "GENO_KEY", CEnumerator.DBManager.DataTypes.Num,
                            ouiS.uiObjectLinks[0].OBJECT_ID.Value.ToString());
                        // Reads PARENT_GENO_KEY from the GENEALOGY row whose GENO_KEY is the
                        // selected node; any result other than GeneralSuccess fails validation.
                        if (loDBMgr.GetFieldValue("GENEALOGY", "PARENT_GENO_KEY", ref lnParentGenoKey,
                                loDSParent) != CEnumerator.ReturnCode.GeneralSuccess)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "",
                                1, null, CEnumerator.MessageType.Error);
                            return lnRetVal;
                        }
                    } //If personal folder
                    else if ((ouiS.uiObjectLinks != null) && (ouiS.uiObjectLinks.Count > 0) && ouiS.uiObjectLinks[0].OBJECT_TYPE.HasValue &&
                             ouiS.uiObjectLinks[0].OBJECT_TYPE == CEnumerator.OBJECTTYPES.PERSONAL_FOLDER.GetHashCode())
                    {
                        //Get personal parent folder key
                        loDSParent = new DataSet();
                        CSQLManager.MakeParm(ref loDSParent, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Num,
                            ouiS.uiObjectLinks[0].OBJECT_ID.Value.ToString());
                        // Same lookup for personal folders, reading PARENT_FOLDER_ID into the same
                        // lnParentGenoKey variable.
                        if (loDBMgr.GetFieldValue("PERSONAL_FOLDER", "PARENT_FOLDER_ID", ref lnParentGenoKey,
                                loDSParent) != CEnumerator.ReturnCode.GeneralSuccess)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "",
                                1, null, CEnumerator.MessageType.Error);
                            return lnRetVal;
                        }
                    }
                    //Check the UI link for parent exist or not
                    if (ouiS.UI_ID == null)
                    {
                        loDSUIParent = new DataSet();
                        CSQLManager.MakeParm(ref loDSUIParent, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Num,
                            lnParentGenoKey.ToString());
                        CSQLManager.MakeParm(ref loDSUIParent, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Num,
                            ouiS.uiObjectLinks[0].OBJECT_TYPE.ToString());
                        // IS_DEFAULT = 1 restricts the match to the parent's default link, whose
                        // UI_ID then becomes lnUIID.
                        CSQLManager.MakeParm(ref loDSUIParent, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Num, "1");
                        if (loDBMgr.GetFieldValue("UI_OBJECT_LINKS", "UI_ID", ref lnUIID,
                                loDSUIParent) != CEnumerator.ReturnCode.GeneralSuccess)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "",
                                1, null, CEnumerator.MessageType.Error);
                            return lnRetVal;
                        }
                    }
                }

                //Check Extend to child or apply to same code is checked or not
                if ((
                        (ouiS.EXTEND_TO_CHILD.HasValue &&
                         ouiS.EXTEND_TO_CHILD.Value == CEnumerator.ExtendtoChild.ExtendChild.GetHashCode())
                        ||
                        (ouiS.APPLY_TO_SAME_CODE.HasValue &&
                         ouiS.APPLY_TO_SAME_CODE.Value == CEnumerator.ApplySameCode.ApplySame.GetHashCode())
                    )
                    && (ouiS.uiObjectLinks[0].OBJECT_TYPE.HasValue &&
                        ouiS.uiObjectLinks[0].OBJECT_TYPE == CEnumerator.OBJECTTYPES.HIERARCHY_NODE.GetHashCode())
                   ) //If hierarchy
                {
                    //If apply to same code is checked then get the level code of the node user has selected
                    if (ouiS.APPLY_TO_SAME_CODE.HasValue &&
                        ouiS.APPLY_TO_SAME_CODE.Value == CEnumerator.ApplySameCode.ApplySame.GetHashCode())
                    {
                        // Example: for a selected node with GENO_KEY 42, its LEVEL_CODE is read
                        // first and then used to find the other nodes that share it.
                        loDSUIObj = new DataSet();
                        CSQLManager.MakeParm(ref loDSUIObj, "GENO_KEY", CEnumerator.DBManager.DataTypes.Num,
                            ouiS.uiObjectLinks[0].OBJECT_ID.Value.ToString());
                        if (loDBMgr.GetFieldValue("GENEALOGY", "LEVEL_CODE", ref lsWinType,
                                loDSUIObj) != CEnumerator.ReturnCode.GeneralSuccess)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "",
                                1, null, CEnumerator.MessageType.Error);
                            return lnRetVal;
                        }
                        // The values are positional: object type, level code, then object id, in
                        // the order the GetGenoKeyFroMLevelCode query receives them.
                        asParams = new List<string>();
                        asParams.Add(ouiS.uiObjectLinks[0].OBJECT_TYPE.ToString());
                        asParams.Add(lsWinType);
                        asParams.Add(ouiS.uiObjectLinks[0].OBJECT_ID.ToString());
                        loDs = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                            ((int)CSQLQueryIndex.GetGenoKeyFroMLevelCode), asParams));

                        if (loDs != null && loDs.Tables.Count > 0 &&
                            loDs.Tables[0].Rows.Count > 0) // If data exist as with this level code
                        {
                            oUIObjectLinks = new List<UIObjectLinks>();
                            // Each row becomes an INSERT link, with ID read as a nullable int; if
                            // rows 43 and 44 come back for node 42, the list holds two links with
                            // PARENT_OBJECT_ID 42 and the first link's type and IS_DEFAULT.
                            oUIObjectLinks.AddRange(loDs.Tables[0].AsEnumerable().Select(x => new UIObjectLinks
                            {
                                OPERATION_ID = (int)CEnumerator.OPERATION.INSERT,
                                OBJECT_TYPE = ouiS.uiObjectLinks[0].OBJECT_TYPE,
                                OBJECT_ID = x.Field<int?>("ID"),
                                IS_DEFAULT = ouiS.uiObjectLinks[0].IS_DEFAULT,
                                PARENT_OBJECT_ID = ouiS.uiObjectLinks[0].OBJECT_ID,
                                PARENT_OBJECT_TYPE = ouiS.uiObjectLinks[0].OBJECT_TYPE
                            }));
                        }
                    }

                    // Only the query runs here; the links are built from loDs in the shared block
                    // below, so this call overwrites any same-code result held in loDs.
                    if (ouiS.EXTEND_TO_CHILD.HasValue &&
                        ouiS.EXTEND_TO_CHILD.Value == CEnumerator.ExtendtoChild.ExtendChild.GetHashCode())
                    {
                        //Extend to child
                        asParams = new List<string>();
                        asParams.Add(ouiS.uiObjectLinks[0].OBJECT_ID.ToString());
                        loDs = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                            (int)CSQLQueryIndex.ExtendtoChildHierarchy, asParams));
                    }
                }
                else if (ouiS.uiObjectLinks[0].OBJECT_TYPE.HasValue &&
                         ouiS.uiObjectLinks[0].OBJECT_TYPE == CEnumerator.OBJECTTYPES.PERSONAL_FOLDER.GetHashCode()
                        ) // if personal folder
                {
                    // For personal folders only extend to child has an effect; apply to same code
                    // is not checked in this branch.
                    if (ouiS.EXTEND_TO_CHILD.HasValue &&
                        ouiS.EXTEND_TO_CHILD.Value == CEnumerator.ExtendtoChild.ExtendChild.GetHashCode())
                    {
                        asParams = new List<string>();
                        asParams.Add(ouiS.uiObjectLinks[0].OBJECT_ID.ToString());
                        // The child query for folders comes from Search_Query_Index rather than
                        // CSQLQueryIndex.
                        loDs = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                            (int)CEnumerator.Search_Query_Index.QRY_SEARCH_PRSNL_CHILD, asParams));
                    }
                }

                // This block runs after the same-code block and only when extend to child ran, so
                // loDs holds the child query result and oUIObjectLinks is replaced, dropping the
                // same-code links built above. With apply to same code alone, loDs holds the
                // same-code rows, which are already in oUIObjectLinks.
                if (ouiS.EXTEND_TO_CHILD.HasValue &&
                    ouiS.EXTEND_TO_CHILD.Value == CEnumerator.ExtendtoChild.ExtendChild.GetHashCode() &&
                    loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                {
                    // OBJECT_ID is read as a non-nullable int here, so a DBNull value throws
                    // InvalidCastException and ends in the catch block.
                    oUIObjectLinks = new List<UIObjectLinks>();
                    oUIObjectLinks.AddRange(loDs.Tables[0].AsEnumerable().Select(x => new UIObjectLinks
                    {
                        OPERATION_ID = (int)CEnumerator.OPERATION.INSERT,
                        OBJECT_TYPE = ouiS.uiObjectLinks[0].OBJECT_TYPE,
                        OBJECT_ID = x.Field<int>("OBJECT_ID"),
                        IS_DEFAULT = ouiS.uiObjectLinks[0].IS_DEFAULT,
                        PARENT_OBJECT_ID = ouiS.uiObjectLinks[0].OBJECT_ID,
                        PARENT_OBJECT_TYPE = ouiS.uiObjectLinks[0].OBJECT_TYPE
                    }));
                }

                // asParams is rebuilt because the expansion queries above may have filled it.
                asParams = new List<string>();
                // lnUIID is the UI_ID given, or when inherit from parent is on and UI_ID is null, the
                // UI of the parent object; a UI that is not found fails validation.
                asParams.Add(lnUIID.ToString());
                //Get the info for the UI if it is maintaining or how to add the UI link if it default force hirarchy
                loDSUIObj = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                    (int)CSQLQueryIndex.GetUIObjLinksInfo, asParams));

                // A UI that the GetUIObjLinksInfo query does not find ends validation with message
                // 2.
                if (loDSUIObj != null && loDSUIObj.Tables.Count > 0 &&
                    loDSUIObj.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's UI_TYPE is used; it goes through a string, so an empty
                    // value throws FormatException and ends in the catch block.
                    lnStatus = Convert.ToInt32(loDSUIObj.Tables[0].Rows[0]["UI_TYPE"].ToString());
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1, -1, "",
                        1, null, CEnumerator.MessageType.Error);
                    return lnRetVal;
                }

                // if default force
                if (lnStatus == 1)
                {
                    // Filters UI_CUSTOMIZED_ITEMS to this UI and to rows whose CUSTOM_PROPERTY_ID,
                    // with null treated as -1, is not -1.
                    loDSUIParent = new DataSet();
                    CSQLManager.MakeParm(ref loDSUIParent, "UI_ID", CEnumerator.DBManager.DataTypes.Num,
                        lnUIID.ToString());
                    // The column expression itself is passed as the parameter name, with
                    // NotEqualTo as the operator.
                    CSQLManager.MakeParm(ref loDSUIParent, "ISNULL(CUSTOM_PROPERTY_ID,-1)",
                        CEnumerator.DBManager.DataTypes.Num, "-1", CEnumerator.DBManager.DBOperators.NotEqualTo);
                    //Check link has any custom property
                    if (loDBMgr.GetRowCount("UI_CUSTOMIZED_ITEMS", "CUSTOM_PROPERTY_ID", loDSUIParent) > 0)
                    {
                        //Check the linking available if exist then block the update on UI link
                        for (int lnIndex = 0; lnIndex < ouiS.uiObjectLinks.Count; lnIndex++)
                        {
                            // Links without an id or with an id of 0 or less are not checked.
                            if (ouiS.uiObjectLinks[lnIndex].OBJECT_ID != null &&
                                ouiS.uiObjectLinks[lnIndex].OBJECT_ID.Value > 0)
                            {
                                asParams = new List<string>();
                                asParams.Add(ouiS.uiObjectLinks[lnIndex].OBJECT_ID.ToString());
                                asParams.Add(ouiS.uiObjectLinks[lnIndex].OBJECT_TYPE.ToString());
                                asParams.Add(lnUIID.ToString());
                                // Any row for this object id, object type and UI counts as an
                                // existing link, and the first one found stops the loop with
                                // Failure.
                                loDSUIParent = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                                    (int)CSQLQueryIndex.UIObjLinksForwoPrperty, asParams));
                                if (loDSUIParent != null && loDSUIParent.Tables.Count > 0 &&
                                    loDSUIParent.Tables[0].Rows.Count >
                                    0) // If data exist mean it is already avaliable
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1,
                                        -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return lnRetVal;
                                }
                            }
                        }

                        // The same check runs over the widened links, so links added for same-code
                        // nodes or children are subject to the same rejection; a null list here
                        // throws and ends in the catch block.
                        for (int lnIndex = 0; lnIndex < oUIObjectLinks.Count; lnIndex++)
                        {
                            if (oUIObjectLinks[lnIndex].OBJECT_ID != null && oUIObjectLinks[lnIndex].OBJECT_ID.Value > 0)
                            {
                                asParams = new List<string>();
                                asParams.Add(oUIObjectLinks[lnIndex].OBJECT_ID.ToString());
                                asParams.Add(oUIObjectLinks[lnIndex].OBJECT_TYPE.ToString());
                                asParams.Add(lnUIID.ToString());
                                loDSUIParent = loDBMgr.GetData(CSQLManager.GetSQL((int)CEnumerator.Modules.CUST,
                                    (int)CSQLQueryIndex.UIObjLinksForwoPrperty, asParams));
                                if (loDSUIParent != null && loDSUIParent.Tables.Count > 0 &&
                                    loDSUIParent.Tables[0].Rows.Count >
                                    0) // If data exist mean it is already avaliable
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 2), "", -1,
                                        -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return lnRetVal;
                                }
                            }
                        }
                    }
                }

                // The flag is set to true where it is declared and is not changed in this method,
                // so reaching this point sets success.
                if (blnLinkBaseUIOverChild)
                {
                    lnRetVal = CEnumerator.ReturnCode.GeneralSuccess;
                }

                return lnRetVal;
            }
            catch (Exception ex)
            {
                // The exception text is passed into message 1, while the other failure paths here
                // use message 2 with no parameters.
                lasParams = new List<string>();
                lasParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.CUST, 1, lasParams), "", -1, -1, "",
                    1, null, CEnumerator.MessageType.Error);
                return lnRetVal;
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                loDiag = null;
                loDBMgr = null;
                loUtil = null;
                lasParams = null;
            }
        }
    }
}
