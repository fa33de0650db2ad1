/*
 * Saves one UI screen's object links: it validates the request, appends any default links that
 * validation returns, then walks every link in order. For each link it resolves the parent link id
 * and turns the link's operation into a queued SQL statement (create, position change or update)
 * plus an audit entry. The parent identity and parent link id are cached across iterations, so the
 * order of links matters. Nothing is written until the loop ends, when all queued statements go to
 * ExecuteSQL in one call. A failed validation, lookup or execution returns GENERAL_FAILURE, and an
 * exception becomes a message on moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Utilities;

using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.UICustomization;

using Wrench_FileManager;

using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_Shared;
namespace PelvaNix
{
    public partial class CUICustomization
    {
        /// <summary>
        /// Returns OPERATION_SUCCESSFUL only when validation passes, every parent lookup succeeds
        /// and the queued statements execute. If no statement was queued, it still returns
        /// OPERATION_SUCCESSFUL.
        /// </summary>
        public CEnumerator.ReturnCode ManageUIObjectLInks(UIs ouis)
        {
            // Starts as failure and every early return hands it back unchanged. It becomes success
            // only after the batch has run.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GENERAL_FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);        
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);            
            DataSet oParms, oAudit;
            List<string> oError = null;
            // Collects one SQL string per affected link across the whole loop, so a failure part
            // way through the loop leaves the database untouched.
            List<string> oUpdates = new List<string>();
            List<string> oAudParms = null;
            // Passed to every AuditChange call so audit entries for all links gather in one list.
            List<LogDetails> oLogValues = new List<LogDetails>();

            #region Declare variables
            List<UIObjectLinks> oUIObjectLinks = null;
            List<UIObjectLinks> oDefaultUIObjectLinks = null;

            // All ids start at -1, meaning none. The later checks use > 0, so a 0 id is treated
            // the same as none.
            int iUIId = -1;
            int iObjectId = -1;
            int iObjectType = -1;
            int iUIObjLinkId = -1;
            int iParentUIObjectLinkId = -1;
            int iInheritedFrom = -1;
            int iPriority = -1;

            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS_START);
                oDBManager = new CDBManager(ref moBaton);

                // Validation also fills oDefaultUIObjectLinks through the ref argument. Any result
                // other than success stops here, before any database work.
                if (ValidateManageUIObjectLInks(ouis, ref oDefaultUIObjectLinks) != CEnumerator.ReturnCode.OPERATION_SUCCESSFUL)
                    return eReturnCode;

                // .Value throws InvalidOperationException when UI_ID is null. The catch below
                // would then report it as a message.
                iUIId = ouis.UI_ID.Value;
                // This assigns the caller's own list, not a copy. The AddRange below and the
                // OPERATION_ID rewrites later in the loop therefore change ouis.uiObjectLinks
                // itself.
                oUIObjectLinks = ouis.uiObjectLinks;

                // Default links are appended after the caller's links, so they are processed last.
                // They start with whatever parent cache the last caller link left.
                if (oDefaultUIObjectLinks != null && oDefaultUIObjectLinks.Count > 0)
                    oUIObjectLinks.AddRange(oDefaultUIObjectLinks.ToArray<UIObjectLinks>());

                if (oUIObjectLinks != null && oUIObjectLinks.Count > 0)
                {
                    // Each pass queues at most one statement for link i, chosen by its
                    // OPERATION_ID.
                    for (int i = 0; i < oUIObjectLinks.Count; i++)
                    {
                        // Lookup for the parent UIObjectLinkId
                        if (oUIObjectLinks[i].PARENT_OBJECT_ID != null)
                        {
                            // The parent link id is cached from the previous lookup. A new query
                            // runs when either the parent object id or the parent type differs
                            // from the cached ones. Otherwise the earlier iParentUIObjectLinkId is
                            // reused. A link with no parent clears the cached value.
                            if (iObjectId != oUIObjectLinks[i].PARENT_OBJECT_ID.Value
                                || iObjectType != oUIObjectLinks[i].PARENT_OBJECT_TYPE.Value)
                            {
                                // The cache is updated before the query runs. For example, three
                                // consecutive links whose parent is object 10 of type 2 trigger
                                // only one lookup.
                                iObjectId = oUIObjectLinks[i].PARENT_OBJECT_ID.Value;
                                iObjectType = oUIObjectLinks[i].PARENT_OBJECT_TYPE.Value;
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "UI_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    iUIId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    iObjectType.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                // The query filters on the parent's UI_ID, OBJECT_ID and
                                // OBJECT_TYPE. Its UI_OBJECT_LINK_ID value becomes
                                // iParentUIObjectLinkId for this and later links. A failed lookup
                                // aborts the whole batch.
                                if (oDBManager.GetFieldValue<int>("UI_OBJECT_LINKS", "UI_OBJECT_LINK_ID", ref iParentUIObjectLinkId, oParms) != CEnumerator.ReturnCode.OPERATION_SUCCESSFUL)
                                    return eReturnCode;
                            }
                        }
                        else
                        {
                            // Clearing the cache means the next link that has a parent always runs
                            // a fresh lookup, and parentless links queue -1 as the parent link id.
                            iObjectId = -1;
                            iObjectType = -1;
                            iParentUIObjectLinkId = -1;
                        }

                        // Reset per link, so a parent id used as INHERITED_FROM never carries over
                        // to the next link.
                        iInheritedFrom = -1;
                        oAudit = new DataSet();

                        // Check if insert or update
                        if (oUIObjectLinks[i].OPERATION_ID == (int)(CEnumerator.UICustomization.ActionTypes.INSERT))
                        {
                            // The existence check matches on UI, object id and object type only,
                            // not on the parent.
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "UI_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                iUIId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                oUIObjectLinks[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, 
                                oUIObjectLinks[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // An INSERT never stays an INSERT. If a matching row exists it becomes
                            // UPDATE and falls into the UPDATE branch below; otherwise it becomes
                            // CREATE.
                            if (oDBManager.GetRowCount("UI_OBJECT_LINKS", "UI_OBJECT_LINK_ID", oParms) > 0)
                                oUIObjectLinks[i].OPERATION_ID = (int)(CEnumerator.UICustomization.ActionTypes.UPDATE);
                            else
                                oUIObjectLinks[i].OPERATION_ID = (int)(CEnumerator.UICustomization.ActionTypes.CREATE);

                            // iInheritedFrom is set here and reset for each link, so only the
                            // CREATE that comes from this INSERT carries the value.
                            iInheritedFrom = iParentUIObjectLinkId;
                        }

                        // Reached both by links sent as CREATE and by INSERTs converted above.
                        if (oUIObjectLinks[i].OPERATION_ID == (int)(CEnumerator.UICustomization.ActionTypes.CREATE))
                        {
                            // Get UIObjectLinkId
                            iUIObjLinkId = GetNextId(CEnumerator.UICustomization.Identifiers.UI_OBJECT_LINKS, 1);

                            // Get priority
                            if (oUIObjectLinks[i].OBJECT_ID == null)
                                iPriority = (int)CEnumerator.UICustomization.Priority.UI;
                            else if (oUIObjectLinks[i].OBJECT_TYPE == (int)CEnumerator.UICustomization.ObjectTypes.COMBO ||
                                oUIObjectLinks[i].OBJECT_TYPE == (int)CEnumerator.UICustomization.ObjectTypes.MENU ||
                                oUIObjectLinks[i].OBJECT_TYPE == (int)CEnumerator.UICustomization.ObjectTypes.EDIT)
                            {
                                iPriority = (int)CEnumerator.UICustomization.Priority.COMBO;
                            }
                            else if (oUIObjectLinks[i].OBJECT_TYPE == (int)(CEnumerator.UICustomization.ObjectTypes.GENERIC_ELEMENT))
                                iPriority = (int)(CEnumerator.UICustomization.Priority.GENERIC_ELEMENT);
                            else if (oUIObjectLinks[i].OBJECT_TYPE == (int)(CEnumerator.UICustomization.ObjectTypes.COLUMN))
                                iPriority = (int)(CEnumerator.UICustomization.Priority.COLUMN);
                            else
                                iPriority = (int)(CEnumerator.UICustomization.Priority.DEFAULT);

                            // Starts the column set for the new row.
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "UI_OBJECT_LINK_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                iUIObjLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oParms, "UI_ID", CEnumerator.DBManager.DataTypes.NUMBER, iUIId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // Only one of the two columns is set. An INSERT whose parent link is
                            // 57 writes INHERITED_FROM = 57 and no parent column, while a plain
                            // CREATE with the same parent writes PARENT_UI_OBJECT_LINK_ID = 57. A
                            // parentless link gets neither.
                            if (iInheritedFrom > 0)
                                CSQLManager.MakeParm(ref oParms, "INHERITED_FROM", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    iInheritedFrom.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            else if (iParentUIObjectLinkId > 0)
                                CSQLManager.MakeParm(ref oParms, "PARENT_UI_OBJECT_LINK_ID", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    iParentUIObjectLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            CSQLManager.MakeParm(ref oParms, "OBJECT_ID", 
                                CEnumerator.DBManager.DataTypes.NUMBER, oUIObjectLinks[i].OBJECT_ID.ToString(), 
                                CEnumerator.DBManager.DBOperators.EQUAL);

                            CSQLManager.MakeParm(ref oParms, "OBJECT_TYPE", 
                                CEnumerator.DBManager.DataTypes.NUMBER, oUIObjectLinks[i].OBJECT_TYPE.ToString(), 
                                CEnumerator.DBManager.DBOperators.EQUAL);

                            CSQLManager.MakeParm(ref oParms, "PRIORITY", CEnumerator.DBManager.DataTypes.NUMBER, 
                                iPriority.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            CSQLManager.MakeParm(ref oParms, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, 
                                oUIObjectLinks[i].IS_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // When the caller gives no status, the new row is stored as ACTIVE.
                            if (oUIObjectLinks[i].STATUS != null)
                            {
                                CSQLManager.MakeParm(ref oParms, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, 
                                    oUIObjectLinks[i].STATUS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oParms, "STATUS", 
                                    CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.UICustomization.UIStatus.ACTIVE).ToString(), 
                                    CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            // The statement is built from the table name and the column set, then
                            // queued to run after the loop.
                            oUpdates.Add(CSQLManager.GetSQL("UI_OBJECT_LINKS", oParms));

                            // Logged as a CREATE against the UI screen, with the column set as the
                            // audited values.
                            oTools.AuditChange(oLogValues, CEnumerator.Objects.UI_SCREENS, iUIId, -1, (int)(CEnumerator.UICustomization.ActionTypes.CREATE),
                                CEnumerator.Objects.UI_SCREENS, -1, (int)(CEnumerator.UICustomization.ActionTypes.CREATE), "UI_OBJECT_LINKS",
                                "UI_ID", "", oParms, "", false);
                        }
                        else if (oUIObjectLinks[i].OPERATION_ID == (int)(CEnumerator.UICustomization.ActionTypes.CHANGE_POSITION))
                        {
                            // These positional values fill stored statement 2008 and must stay in
                            // this order: UI id, parent link id, object id, object type. The
                            // parent link id is -1 when the link has no parent.
                            oAudParms = new List<string>();
                            oAudParms.Add(iUIId.ToString());
                            oAudParms.Add(iParentUIObjectLinkId.ToString());
                            oAudParms.Add(oUIObjectLinks[i].OBJECT_ID.ToString());
                            oAudParms.Add(oUIObjectLinks[i].OBJECT_TYPE.ToString());

                            // Statement 2008 is taken from the CUSTOMIZATION module and queued; no
                            // column values are sent with it.
                            oUpdates.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMIZATION, 2008, oAudParms));

                            // The audit names the link by a text filter on object type, object id
                            // and UI id, since no new link id exists here.
                            oTools.AuditChange(oLogValues, CEnumerator.Objects.UI_SCREENS, iUIId, -1, (int)(CEnumerator.UICustomization.ActionTypes.UPDATE),
                                (CEnumerator.Objects)oUIObjectLinks[i].OBJECT_TYPE.Value, oUIObjectLinks[i].OBJECT_ID.Value,
                                (int)(CEnumerator.UICustomization.ActionTypes.CHANGE_POSITION), "UI_OBJECT_LINKS",
                                "", "OBJECT_TYPE = " + oUIObjectLinks[i].OBJECT_TYPE.ToString() + " AND OBJECT_ID = " + oUIObjectLinks[i].OBJECT_ID.ToString()
                                + " AND UI_ID = " + iUIId.ToString(), null, "", false);
                        }
                        else if (oUIObjectLinks[i].OPERATION_ID == (int)(CEnumerator.UICustomization.ActionTypes.UPDATE))
                        {
                            // Only the fields the caller supplied are included, so a null
                            // IS_DEFAULT or STATUS leaves that column untouched.
                            oParms = new DataSet();

                            if (oUIObjectLinks[i].IS_DEFAULT != null)
                            {
                                CSQLManager.MakeParm(ref oParms, "IS_DEFAULT", 
                                    CEnumerator.DBManager.DataTypes.NUMBER, 
                                    oUIObjectLinks[i].IS_DEFAULT.ToString(), 
                                    CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            if (oUIObjectLinks[i].STATUS != null)
                            {
                                CSQLManager.MakeParm(ref oParms, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oUIObjectLinks[i].STATUS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            // If neither field was supplied, no parameter was added, and the link
                            // produces no statement and no audit entry.
                            if (oParms != null && oParms.Tables.Count > 0 && oParms.Tables[0].Rows.Count > 0)
                            {
                                oAudParms = new List<string>();
                                // The first positional value is the SET clause built from the
                                // supplied fields using the client time zone. The rest are the
                                // same key values that statement 2008 uses.
                                oAudParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                                oAudParms.Add(iUIId.ToString());
                                oAudParms.Add(iParentUIObjectLinkId.ToString());
                                oAudParms.Add(oUIObjectLinks[i].OBJECT_ID.ToString());
                                oAudParms.Add(oUIObjectLinks[i].OBJECT_TYPE.ToString());

                                // Stored statement 1004 applies that SET clause to the row matched
                                // by the following values.
                                oUpdates.Add(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOMIZATION, 1004, oAudParms));

                                // The audited values are the same parameter set that built the SET
                                // clause.
                                oTools.AuditChange(oLogValues, CEnumerator.Objects.UI_SCREENS, iUIId, -1,
                                    (int)(CEnumerator.UICustomization.ActionTypes.UPDATE), (CEnumerator.Objects)oUIObjectLinks[i].OBJECT_TYPE.Value,
                                    oUIObjectLinks[i].OBJECT_ID.Value, 
                                    (int)(CEnumerator.UICustomization.ActionTypes.UPDATE), "UI_OBJECT_LINKS", 
                                    "", "OBJECT_TYPE = " + oUIObjectLinks[i].OBJECT_TYPE.ToString() + " AND OBJECT_ID = " + oUIObjectLinks[i].OBJECT_ID.ToString()
                                    + " AND UI_ID = " + iUIId.ToString(), oParms, "", false);
                            }
                        }
                    }
                }

                // All queued statements go to ExecuteSQL in a single call. If it does not succeed,
                // the method returns failure.
                if (oUpdates.Count > 0 && oDBManager.ExecuteSQL(oUpdates) != CEnumerator.ReturnCode.OPERATION_SUCCESSFUL)
                    return eReturnCode;

                eReturnCode = CEnumerator.ReturnCode.OPERATION_SUCCESSFUL;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of CUSTOMIZATION message 1, and
                // eReturnCode stays at failure.
                oError = new List<string>();
                oError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMIZATION, 1, oError, 1));
            }
            finally
            {
                // Runs on every exit, including early returns, so it always pairs with the
                // PROCESS_START call at the top.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCESS_END);
                oDiagnostics = null;

                oDBManager = null;
                oTools = null;
                oError = null;
            }

            return eReturnCode;
        }
    }
}
