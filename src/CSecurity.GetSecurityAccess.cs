/*
 * Decides whether a login may perform one kind of action on one kind of object at a given security
 * level, and returns Allow, Deny or None. The generic method first expands ALL_OPERATIONS into
 * four recursive checks, maps the project risk level to Org, and asks GetSecurityAccessFields for
 * the result column. It then reads the user's project security flag and builds two lists of stored
 * queries, called "has" and "with". These lists are chosen by level and by the object kind taken
 * from the enum's declaring type, and include an order-based resource filter where an order can be
 * found. Last, it runs the "has" list and, if that decides nothing, the "with" list, reading the
 * named column of the first returned table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract.Utilities;

using Wrench_Utilities;


namespace PelvaNix
{
    ///<summary>
    ///	Purpose: Checks security access rights for users.
    ///</summary>

    public partial class CSecurity
    {
        #region Security Access Functions

        ///<summary>
        ///	Purpose: Determines if user has access at the security level and security type requested
        ///	Arguments:  - (CEnumerator.SecurityAccess)eSecurityLevel: Security level need to check the user's access to.
        ///                 (T)tSecurityType: Security type need to check the user's access	to.
        ///                 (String)sLoginName: Login Name of User
        ///	Return:     - A Security Access to determine user has access
        ///     A privilege has to be applied individually on each child page to restrict access.
        ///       Sending iObjectId from the pages to consider resource specific security, if resource share feature is enabled.
        ///</summary>
        private CEnumerator.SecurityAccess GetSecurityAccess<T>(CEnumerator.SecurityLevel eSecurityLevel, T tSecurityType, string sLoginName, ref string sMessage, int iLevelRelatedId, int iObjectId = 0)
        {	
            // oDGN and, later, oDB are both built on moBaton, the shared context of this class.
            // Diagnostics and database work done here therefore report into the same baton whose
            // Messages list the validation code elsewhere in this class fills for callers.
            CDiagnostics oDGN								= new CDiagnostics(ref moBaton);
            CDBManager oDB                                  = null;
            // eHasUserAccess starts as None, and None is what a path returns unless a query result
            // or the ALL_OPERATIONS loop sets it. Deny comes only from returned rows or, for
            // LibDocs and Order at Folder level, from a "has" query that gives nothing usable.
            CEnumerator.SecurityAccess eHasUserAccess       = CEnumerator.SecurityAccess.None;
            // eObject stays None until the declaring type's name is parsed. Its numeric value, not
            // its name, is what later goes into the parameter lists of the privilege queries.
            CEnumerator.Objects eObject                     = CEnumerator.Objects.None;
            DataSet oData                                   = null;
            DataSet oDsOut                                  = null;
            // The "has" list is run first and can decide the result on its own. The "with" list is
            // run only when the "has" step leaves the answer open. Every path below adds at most
            // one query to each list.
            List<SQL> oSQLHasPrivilege                      = null;
            List<SQL> oSQLWithPrivilege                     = null;
            // sParam gets a fresh list for each query instead of being cleared, because the SQL
            // objects built below keep a reference to the list they were given. Clearing it would
            // empty the parameters of a query that was already queued.
            List<string> sParam                             = null;
            // sHasPrivilege is both the column read from every privilege result and the column
            // named in the DataTable.Select filters. It must therefore be a column name that a
            // Select expression accepts without brackets.
            string sHasPrivilege                            = string.Empty;	
            // iHasPrivilege is the out argument of each int.TryParse. After a failed parse it
            // holds 0, not the -1 it starts with, but a failed parse always sends control down the
            // path that ignores it.
            int iHasPrivilege								= -1;
            int iWFTeamID                                   = -1;
            // iOrderID starting at -1 matters to every object case that looks for an order. Those
            // cases test iOrderID > 0, so both -1, when no object id was given, and 0, when the
            // order lookup failed or came back empty, take the query with an empty resource
            // filter.
            int iOrderID                                    = -1;
            // iOrgID receives the ORDER_VIEW_ALL_RESOURCES value read for an order. Zero, or a
            // failed read, means the per-user list in ORDER_VIEW_RESOURCES must be checked before
            // deciding whether a resource filter is needed.
            int iOrgID                                      = -1;
            // iUserEnableResSrc receives the user's ENABLE_PROJ_SECURITY value. It starts at -1,
            // which would leave project security off even if the assignment after a failed read
            // were removed.
            int iUserEnableResSrc                           = -1;
            // sResSecurity stays empty unless a resource filter is generated. Replace is called on
            // it when it is passed on, so it has to stay a string and never become null.
            string sResSecurity                             = string.Empty;
            bool bProjSecurityEnabled                       = false;
            // bResSecurity becomes true when the user is exempt from the resource filter, either
            // because the order is open to all resources or because the user is listed for it. It
            // is never reset, since each call runs at most one object case and one order block.
            bool bResSecurity                               = false;
            // oSQLObj is used only by the task case, to look up a task's order before the
            // privilege lists are run.
            List<SQL> oSQLObj                               = null;

            try
            {
                // Entering is logged before any argument check, so even a request rejected for a
                // bad related id leaves a diagnostic entry.
                oDGN.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                // Every level except Org needs a positive related id, meaning a folder, related
                // record or workflow run. Zero or negative ids are rejected before any database
                // access.
                if (eSecurityLevel != CEnumerator.SecurityLevel.Org && iLevelRelatedId < 1)
                {
                    // There is no catch in this method, so the NucleusException reaches the caller
                    // in place of a None or Deny result. Example: a Folder level check with
                    // iLevelRelatedId 0 throws, while an Org level check with 0 goes on, because
                    // the Org queries never use the related id.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBankTable.MsgError, null, 1));
                }

                // ALL_OPERATIONS (a numbering template's create) maps to no one field: it is every right of the type, Create, Edit,
                // View and Delete, each read as its own action; the first that is not allowed answers for all.
                Type oRightType = tSecurityType.GetType();
                // All three parts must hold: tSecurityType must be an enum, its type must declare
                // a member named exactly ALL_OPERATIONS, and the value passed must be that member.
                // A type without the member skips this block, and so does any other member of a
                // type that has it. If tSecurityType is null, GetType throws before this test.
                if (oRightType.IsEnum && Enum.IsDefined(oRightType, "ALL_OPERATIONS") && Enum.Parse(oRightType, "ALL_OPERATIONS").Equals(tSecurityType))
                {
                    // The four names are parsed case-insensitively in the call below, so members
                    // spelled Create or Edit also match. A type missing any of them makes
                    // Enum.Parse throw once the loop reaches that name.
                    foreach (string sRight in new[] { "CREATE", "EDIT", "VIEW", "DELETE" })
                    {
                        // Each recursive call repeats the full check for one right, including the
                        // related-id test, the level mapping and a new database manager. Example:
                        // Create gives Allow and Edit gives None, so the loop stops at Edit and
                        // returns None without checking View or Delete. Only four Allow results in
                        // a row return Allow.
                        eHasUserAccess = GetSecurityAccess(eSecurityLevel, (T)Enum.Parse(oRightType, sRight, true), sLoginName, ref sMessage, iLevelRelatedId, iObjectId);
                        if (eHasUserAccess != CEnumerator.SecurityAccess.Allow)
                        {
                            break;
                        }
                    }
                    // No query of this call's own is built on this path, so its Entering and
                    // Exiting diagnostics simply enclose those of the inner calls.
                    return eHasUserAccess;
                }

                // An empty or null field name means no rule is configured for this level and type.
                // The method then returns None without opening a database connection. When a name
                // is returned, it is also the result column read from every privilege query below.
                // The SD level role security of a project risk (CSecurity.CheckNonConformanceQualityObjectSecurity) keeps no rights of its own: it is the role's
                // rights on the risk object type, per action, as the Org level reads them (Modify is Edit, READ is View).
                if (eSecurityLevel == CEnumerator.SecurityLevel.SD_PROJECTRISK)
                {
                    // The remap happens after the related-id test, so an SD_PROJECTRISK request
                    // still needs a positive iLevelRelatedId even though the Org path never uses
                    // it. Everything from here on, including the field lookup, the Org branch and
                    // the final decision, sees Org.
                    eSecurityLevel = CEnumerator.SecurityLevel.Org;
                }
                // sMessage, iLevelRelatedId and iObjectId are passed straight through. sMessage is
                // never assigned in this method, so any text the caller gets back comes from
                // GetSecurityAccessFields or from the recursive calls.
                sHasPrivilege = GetSecurityAccessFields(eSecurityLevel, tSecurityType, ref sMessage, iLevelRelatedId, iObjectId);

                if (sHasPrivilege == null || sHasPrivilege.Length == 0)
                {
                    // eHasUserAccess is still None here, and the finally block still runs and logs
                    // Exiting.
                    return eHasUserAccess;
                }

                // Both lists start empty for every request. The case chosen below may fill either,
                // both or neither, and finding both empty after the switch is what triggers the
                // level-wide fallback.
                oSQLHasPrivilege = new List<SQL>();
                oSQLWithPrivilege = new List<SQL>();

                // oDB serves every read below: the user flag, the order, run, document, task,
                // issue and BOM lookups, and both privilege lists.
                oDB = new CDBManager(ref moBaton);

                // The object kind is taken from the name of the type that declares the enum of
                // tSecurityType, so tSecurityType must be a member of an enum nested inside a type
                // whose name matches a CEnumerator.Objects member. Any other argument throws here,
                // before any privilege query is built.
                if (!Enum.TryParse(tSecurityType.GetType().DeclaringType.Name, out eObject))
                {
                    // Enum.TryParse here is case-sensitive, so the declaring type's name must
                    // match an Objects member exactly. Example: a value of an enum nested in a
                    // type named Order gives Objects.Order. For an enum declared directly in a
                    // namespace, DeclaringType is null and reading its Name throws a
                    // NullReferenceException before this test is made.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBankTable.MsgError, null, 1));
                }

                // Each lookup starts from a new DataSet, so the parameters built for an earlier
                // lookup are not passed along with the next one.
                oData = new DataSet();

                // The login is passed as a string parameter with an equality operator, so the
                // USER_MSTR read below targets the row whose LOGIN_NAME equals sLoginName.
                CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);

                // If the user's flag cannot be read, for example because the login is unknown,
                // project security is treated as off. That means no resource filter is added
                // later.
                if (oDB.GetFieldValue<int>("USER_MSTR", "ENABLE_PROJ_SECURITY", ref iUserEnableResSrc, oData) != CEnumerator.ReturnCode.Success)
                {
                    iUserEnableResSrc = 0;
                }

                // Only the exact value 1 turns project security on. Any other stored number leaves
                // it off.
                if (iUserEnableResSrc == 1)
                {
                    // bProjSecurityEnabled is the only value taken from the user record. It
                    // matters only in the object cases that find an order, because Org, Setup,
                    // Order and the folder-only cases never build a resource filter.
                    bProjSecurityEnabled = true;
                }

                // At Org level the switch below is skipped. Both queries take the same login and
                // object parameters, and no record or order lookup happens.
                if (eSecurityLevel == CEnumerator.SecurityLevel.Org)
                {
                    // Org level uses two parameters, login and then object number, and no related
                    // id. This is why the related-id test at the top lets Org through with any
                    // value.
                    sParam = new List<string>();
                    sParam.Add(sLoginName);
                    // The object is passed as its numeric enum value. Reordering
                    // CEnumerator.Objects would therefore change which stored rules match.
                    sParam.Add(Convert.ToString((int)eObject));

                    // At Org level the result depends only on the login and the object kind.
                    // Orders, project security and resource exemptions play no part, even when an
                    // object id is given.
                    oSQLHasPrivilege.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasOrgPrivilege),
                        Parameter = sParam
                    });
                    oSQLWithPrivilege.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithOrgPrivilege),
                        Parameter = sParam
                    });
                }
                else
                {
                    // The switch runs only for levels other than Org, and each case reacts only to
                    // the levels it supports. An unsupported pairing leaves both lists as they
                    // were, which sends the request to the level fallback after the switch.
                    switch (eObject)
                    {
                        // Documents are handled at Folder, Related and WorkflowTeam level. At
                        // Folder and Related level, the document's order can add a resource filter
                        // to the "with" query.
                        case CEnumerator.Objects.DocControl:
                            {
                                // A document id is resolved to its order so that order-level
                                // resource restrictions can apply. If the lookup fails, or no id
                                // is given, the order id stays at 0 or -1, and both of those take
                                // the no-order path below.
                                if (iObjectId > 0)
                                {
                                    oData = new DataSet();
                                    // IDOC_ID is passed as a number. The read takes ORDER_ID from
                                    // the DOC_INFO row of that document, and it runs before the
                                    // level is checked, so it happens at every level this case
                                    // handles.
                                    CSQLManager.MakeParm(ref oData, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumDB, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    if (oDB.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iOrderID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        iOrderID = 0;
                                    }
                                }
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    // The "has" query gets its values as a separate Parameter
                                    // list. The "with" query below instead has its values written
                                    // into its text by GetSQL and carries no Parameter list, which
                                    // is how the generated filter text can be placed inside it.
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(Convert.ToString((int)eObject));
                                    // At Folder level the parameter order is login, object, folder
                                    // id. At Related level it is login, related id, object. Each
                                    // order must match the placeholders of its own stored query.
                                    sParam.Add(iLevelRelatedId.ToString());

                                    // HasFolderPrivilege takes login, object number and folder id,
                                    // the same three values that begin the "with" query's list
                                    // further down.
                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderPrivilege),
                                        Parameter = sParam
                                    });
                                    // Example: document 12 has ORDER_ID 57, so iOrderID is 57 and
                                    // this branch runs. A document with no readable order gives 0,
                                    // and the else branch below runs with an empty filter.
                                    if (iOrderID > 0)
                                    {
                                        oData = new DataSet();
                                        // Each order lookup builds its own parameter set: first
                                        // ORDER_ID alone for ORDER_MASTER, then LOGIN_NAME and
                                        // ORDER_ID together for ORDER_VIEW_RESOURCES.
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        // A non-zero ORDER_VIEW_ALL_RESOURCES means every resource
                                        // may see the order, so no per-user check is needed. If
                                        // the read fails, it counts as 0 and the per-user list is
                                        // consulted instead.
                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            // Both parameters go into one set, so the count is for
                                            // rows matching this login and this order together. A
                                            // row for the same login on another order does not
                                            // exempt the user.
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            // The user is exempt from the resource filter when at
                                            // least one ORDER_VIEW_RESOURCES row links this login
                                            // to the order.
                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            // An order open to all resources exempts every user,
                                            // so bResSecurity is set directly and
                                            // ORDER_VIEW_RESOURCES is not read.
                                            bResSecurity = true;
                                        }
                                        // The resource filter is built only when the user has
                                        // project security turned on and neither exemption
                                        // applied. Otherwise sResSecurity stays empty and the
                                        // outer query gets an empty fourth parameter.
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            // Example: order 57, login USER1, project security on,
                                            // ORDER_VIEW_ALL_RESOURCES 0 and no
                                            // ORDER_VIEW_RESOURCES row. bResSecurity stays false,
                                            // so the filter is built from "57" and "USER1". With a
                                            // matching row, the user is exempt and the filter
                                            // stays empty.
                                            sParam.Add(iOrderID.ToString());
                                            sParam.Add(sLoginName);
                                            // The filter text is produced with its parameters
                                            // already substituted: the order id first, then the
                                            // login. It is not run here, only inserted into the
                                            // "with" query.
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }

                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(iLevelRelatedId.ToString());
                                        // The generated filter is embedded as text inside another
                                        // query, so its single quotes are swapped for a marker
                                        // first. Without this, the quotes would end the outer
                                        // string literal early.
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        // This SQL object sets only Query, because all four values
                                        // were already substituted by GetSQL. The resulting text
                                        // holds the login, object number, folder id and the
                                        // escaped filter, and oDB runs it with no separate
                                        // parameters.
                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithObjPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        // CHECK IF THERE IS ACCESS WITHOUT ORDERID
                                        sParam = new List<string>();
                                        // With no order, the same WithObjPrivilege text is used,
                                        // and its fourth value is empty. The document's folder
                                        // rules therefore still apply, but no resource restriction
                                        // is added, whatever the user's project security flag.
                                        sParam.Add(sLoginName);
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithObjPrivilege, sParam)
                                        });
                                    }
                                }
                                else if (eSecurityLevel == CEnumerator.SecurityLevel.Related)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(Convert.ToString((int)eObject));

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasRelatedPrivilege),
                                        Parameter = sParam
                                    });
                                    // The same exemption steps as at Folder level run here. Only
                                    // the query they feed and its parameter order differ.
                                    if (iOrderID > 0)
                                    {
                                        oData = new DataSet();
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            bResSecurity = true;
                                        }
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            sParam.Add(iOrderID.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }

                                        // The order here is login, related id, object number,
                                        // filter. Swapping the middle two, as the Folder branch
                                        // orders them, would put the values into the wrong places
                                        // of WithRelPrivilege.
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                }
                                // This is a separate if rather than an else-if. For the
                                // WorkflowTeam level, iLevelRelatedId is a workflow run id, and
                                // only the "with" list is filled, so the "has" step is skipped.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.WorkflowTeam)
                                {
                                    // RUN_ID is taken from iLevelRelatedId. The WF_RUN read gives
                                    // the team the run belongs to, and that team is the only other
                                    // input to the query.
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "RUN_ID", CEnumerator.DBManager.DataTypes.NumDB, iLevelRelatedId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // A run without a readable team id cannot be checked against
                                    // any team. It raises an error rather than returning None.
                                    if (oDB.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iWFTeamID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        // This error uses the MsgBank module and MsgModuleError,
                                        // so its message differs from the BizLogic MsgError raised
                                        // for a bad related id or an unknown object kind.
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CEnumerator.MessageBankTable.MsgModuleError, null, 1));
                                    }
                                    sParam = new List<string>();
                                    // Parameters are run id, then team id. The login is not
                                    // passed, so the stored query has to decide from the run and
                                    // team alone.
                                    sParam.Add(iLevelRelatedId.ToString());
                                    // Example: run 88 belonging to team 5 gives the parameters
                                    // "88" and "5". The login is not among them.
                                    sParam.Add(iWFTeamID.ToString());

                                    // With the "has" list empty at this level, only this "with"
                                    // query decides the result, and it does so through the Allow
                                    // and Deny row scan below.
                                    oSQLWithPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithWFTeamPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.LibDocs:
                            {
                                // At Folder level LibDocs adds only a "has" query, with login and
                                // folder id and no object number. In the LibDocs and Order
                                // decision below, a missing row therefore denies. A value other
                                // than 0 or 1 falls through to an empty "with" list, and the
                                // request ends as None.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasLibFolderPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                // Folder and Related cannot both hold, so at most one of these
                                // blocks runs. At WorkflowTeam or any other level, LibDocs adds
                                // nothing and reaches the level fallback.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Related)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(Convert.ToString((int)eObject));

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasRelatedPrivilege),
                                        Parameter = sParam
                                    });
                                    // In this branch the object id serves as the order id, both
                                    // for the lookups and in the resource filter.
                                    if (iObjectId > 0)
                                    {
                                        // From here on the object id is the order id. Example:
                                        // iObjectId 57 makes every ORDER_MASTER and
                                        // ORDER_VIEW_RESOURCES read below use order 57, with no
                                        // lookup through another table.
                                        iOrderID = iObjectId;
                                        oData = new DataSet();
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            bResSecurity = true;
                                        }
                                        // When the user is not exempted, the filter is keyed by
                                        // the object id too.
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            sParam.Add(iObjectId.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }
                                        else if (tSecurityType.ToString() == CEnumerator.Project.Security.View.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Create.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.State.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.MLP.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.ApplicationPage.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Related.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Results.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Delete.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Budget.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.SummaryReport.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Setting.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.CASRN.ToString()
                                          || tSecurityType.ToString() == CEnumerator.Project.Security.Edit.ToString())
                                        {
                                            // This branch runs when the first test fails, which
                                            // means project security is off for the user or the
                                            // user is exempt. The listed types still get a filter
                                            // keyed by the object id. The test compares member
                                            // names, so it matches any member of the enum passed
                                            // as tSecurityType whose name is one of these.
                                            // Example: a View check on object 57 with project
                                            // security off still builds a filter from 57 and the
                                            // login.
                                            sParam = new List<string>();
                                            sParam.Add(iObjectId.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }
                                        // For other types whose first test failed, sResSecurity is
                                        // still empty here, and the query is built without a
                                        // resource restriction.
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                }
                                break;
                            }
                        case CEnumerator.Objects.Order:
                            {
                                // Order is handled only at Folder level, and only through the
                                // "has" list. Both of its queries take login and folder id. At
                                // other levels Order reaches the level fallback.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    // Security types are matched by their member name. Renaming
                                    // the enum member "Approve" would silently send approvals to
                                    // the status-based query.
                                    if (tSecurityType.ToString() == "Approve")
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());

                                        oSQLHasPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasOrgWithAppPrivilege),
                                            Parameter = sParam
                                        });
                                    }
                                    else
                                    {
                                        // Every Order security type other than Approve uses
                                        // HasOrgByStatus with the same two parameters, so the type
                                        // itself is not passed to the database here.
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());

                                        oSQLHasPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasOrgByStatus),
                                            Parameter = sParam
                                        });
                                    }
                                }
                                break;
                            }
                        case CEnumerator.Objects.Tasks:
                            {
                                // The task's order id comes from the task query, reduced to the
                                // ORDER_ID column. An empty value or no row gives 0. A value that
                                // does not parse also leaves 0, because int.TryParse writes 0 on
                                // failure.
                                if (iObjectId > 0)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(iObjectId.ToString());

                                    // oSQLObj is a separate list, so the task lookup runs at once
                                    // and never mixes with the privilege lists, which run only
                                    // after the switch.
                                    oSQLObj = new List<SQL>();
                                    oDsOut = new DataSet();
                                    oSQLObj.Add(new SQL()
                                    {
                                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Incategory, (int)CEnumerator.IncategoryBank.IncategoryTaskObj), "ORDER_ID"),
                                        Parameter = sParam
                                    });

                                    // Here GetData takes a list of SQL objects with separate
                                    // parameters. The issue branch below passes a query that
                                    // already has its values filled in.
                                    oDsOut = oDB.GetData(oSQLObj);

                                    if (oDsOut != null && oDsOut.Tables.Count > 0 &&
                                        oDsOut.Tables[0].Rows.Count > 0 && oDsOut.Tables[0].Rows[0]["ORDER_ID"].ToString().Length > 0)
                                    {
                                        // Example: a task row whose ORDER_ID is "57" sets iOrderID
                                        // to 57. That value then drives the Related level order
                                        // branch exactly as a document's order does.
                                        int.TryParse(oDsOut.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                                    }
                                    else
                                    {
                                        iOrderID = 0;
                                    }
                                }
                                // Tasks are handled at Related and WorkflowTeam level. At Folder
                                // or any other level, both lists stay empty and the level fallback
                                // applies.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Related)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(Convert.ToString((int)eObject));

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasRelatedPrivilege),
                                        Parameter = sParam
                                    });
                                    // From here the steps match those for documents at Related
                                    // level. They cover the exemption checks, the filter built
                                    // from order id and login, and the escaped fourth value.
                                    if (iOrderID > 0)
                                    {
                                        oData = new DataSet();
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            bResSecurity = true;
                                        }
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            sParam.Add(iOrderID.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                }
                                // WorkflowTeam handling is the same as for documents. The run's
                                // team is read, a run with no readable team throws, and only the
                                // "with" list is filled.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.WorkflowTeam)
                                {
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "RUN_ID", CEnumerator.DBManager.DataTypes.NumDB, iLevelRelatedId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (oDB.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iWFTeamID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CEnumerator.MessageBankTable.MsgModuleError, null, 1));
                                    }
                                    sParam = new List<string>();
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(iWFTeamID.ToString());

                                    oSQLWithPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithWFTeamPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Issue:
                            {
                                // This works the same way as for tasks. The issue's order id
                                // decides whether the resource-restricted query or the plain one
                                // is used.
                                if (iObjectId > 0)
                                {
                                    // The issue id is the only value substituted into the IssueObj
                                    // text, and ORDER_ID is the only column read from its result.
                                    sParam = new List<string>();
                                    sParam.Add(iObjectId.ToString());

                                    oDsOut = new DataSet();
                                    // The parameters are substituted into the text before
                                    // filtering, so the query runs with no parameter list.
                                    oDsOut = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Issue, (int)CEnumerator.IssueBank.IssueObj, sParam), "ORDER_ID"), false);

                                    // A result, a table, a row and a non-empty ORDER_ID are all
                                    // required. If any is missing, order 0 is used, and the
                                    // Related branch then takes the unfiltered query.
                                    if (oDsOut != null && oDsOut.Tables.Count > 0 &&
                                        oDsOut.Tables[0].Rows.Count > 0 && oDsOut.Tables[0].Rows[0]["ORDER_ID"].ToString().Length > 0)
                                    {
                                        int.TryParse(oDsOut.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                                    }
                                    else
                                    {
                                        iOrderID = 0;
                                    }
                                }
                                // Issues are handled at Related and WorkflowTeam level, in the
                                // same way as tasks. Other levels reach the level fallback.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Related)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(Convert.ToString((int)eObject));

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasRelatedPrivilege),
                                        Parameter = sParam
                                    });
                                    if (iOrderID > 0)
                                    {
                                        oData = new DataSet();
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            bResSecurity = true;
                                        }
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            sParam.Add(iOrderID.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                }
                                if (eSecurityLevel == CEnumerator.SecurityLevel.WorkflowTeam)
                                {
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "RUN_ID", CEnumerator.DBManager.DataTypes.NumDB, iLevelRelatedId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (oDB.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iWFTeamID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CEnumerator.MessageBankTable.MsgModuleError, null, 1));
                                    }
                                    sParam = new List<string>();
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(iWFTeamID.ToString());

                                    oSQLWithPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithWFTeamPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.BOMInstance:
                            {
                                // A BOM header's order id is read the same way as a document's,
                                // and a failed read counts as no order.
                                if (iObjectId > 0)
                                {
                                    // BOM_ID is passed as a number, and ORDER_ID is read from the
                                    // BOM_HDR row for that id. A failed read and no object id both
                                    // leave the order id out of the Related level branch.
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "BOM_ID", CEnumerator.DBManager.DataTypes.NumDB, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                    if (oDB.GetFieldValue<int>("BOM_HDR", "ORDER_ID", ref iOrderID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        iOrderID = 0;
                                    }
                                }
                                // At Related level, a BOM header follows the same order and
                                // resource steps as a document.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Related)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(Convert.ToString((int)eObject));

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasRelatedPrivilege),
                                        Parameter = sParam
                                    });
                                    // Example: BOM 31 with ORDER_ID 57 leads to the ORDER_MASTER
                                    // read for order 57. A BOM whose read failed gives 0 and takes
                                    // the else branch with an empty filter.
                                    if (iOrderID > 0)
                                    {
                                        oData = new DataSet();
                                        CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                        if (oDB.GetFieldValue<int>("ORDER_MASTER", "ORDER_VIEW_ALL_RESOURCES", ref iOrgID, oData) != CEnumerator.ReturnCode.Success)
                                        {
                                            iOrgID = 0;
                                        }
                                        if (iOrgID == 0)
                                        {
                                            oData = new DataSet();
                                            CSQLManager.MakeParm(ref oData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StrDB, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                            CSQLManager.MakeParm(ref oData, "ORDER_ID", CEnumerator.DBManager.DataTypes.NumDB, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                            if (oDB.GetRowCount("ORDER_VIEW_RESOURCES", "LOGIN_NAME", oData) > 0)
                                            {
                                                bResSecurity = true;
                                            }
                                        }
                                        else
                                        {
                                            bResSecurity = true;
                                        }
                                        if (bProjSecurityEnabled == true && bResSecurity == false)
                                        {
                                            sParam = new List<string>();
                                            sParam.Add(iOrderID.ToString());
                                            sParam.Add(sLoginName);
                                            sResSecurity = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasAccessByResource, sParam);
                                        }
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(sResSecurity.Replace("'", "*_NCS_SINGLE_QUOTES_*"));

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                    else // If there is no Order Id
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());
                                        sParam.Add(Convert.ToString((int)eObject));
                                        sParam.Add(string.Empty);

                                        oSQLWithPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithRelPrivilege, sParam)
                                        });
                                    }
                                }
                                // The WorkflowTeam step here repeats the document case unchanged,
                                // from the RUN_ID read to the team-based "with" query.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.WorkflowTeam)
                                {
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "RUN_ID", CEnumerator.DBManager.DataTypes.NumDB, iLevelRelatedId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (oDB.GetFieldValue<int>("WF_RUN", "WF_TEAM_ID", ref iWFTeamID, oData) != CEnumerator.ReturnCode.Success)
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MsgBank, (int)CEnumerator.MessageBankTable.MsgModuleError, null, 1));
                                    }
                                    sParam = new List<string>();
                                    sParam.Add(iLevelRelatedId.ToString());
                                    sParam.Add(iWFTeamID.ToString());

                                    oSQLWithPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithWFTeamPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        // Setup ignores the level, so any non-Org level gets the same pair of
                        // queries. Both share one parameter list: login, then related id.
                        case CEnumerator.Objects.Setup:
                            {
                                sParam = new List<string>();
                                sParam.Add(sLoginName);
                                sParam.Add(iLevelRelatedId.ToString());

                                // Setup involves no order and no resource filter, so the user's
                                // project security flag has no effect on it.
                                oSQLHasPrivilege.Add(new SQL()
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasSetupPrivilege),
                                    Parameter = sParam
                                });
                                oSQLWithPrivilege.Add(new SQL()
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithSetupPrivilege),
                                    Parameter = sParam
                                });
                                break;
                            }
                        // Only the named budget types add a query. Any other type at Folder level,
                        // or any type at another level, leaves both lists empty and returns None.
                        case CEnumerator.Objects.CWBD:
                            {
                                // Budget types are handled only at Folder level. Each branch adds
                                // a "has" query built from login and folder id.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    // These tests compare member names. One name can match only
                                    // one test, so at most one "has" query is added for any CWBD
                                    // type.
                                    if (tSecurityType.ToString() == "EditBudget")
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());

                                        oSQLHasPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderEditBudgetPrivilege),
                                            Parameter = sParam
                                        });
                                    }
                                    if (tSecurityType.ToString() == "EditCommitment")
                                    {
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());

                                        oSQLHasPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderEditCommitmentPrivilege),
                                            Parameter = sParam
                                        });
                                    }
                                    // All of these types share a single folder rule. That means
                                    // they cannot be granted separately through this check.
                                    if (tSecurityType.ToString() == "CreateBudget" || tSecurityType.ToString() == "CreateCommitment" || tSecurityType.ToString() == "CreateChangeOrder"
                                      || tSecurityType.ToString() == "CreateChangeRequest" || tSecurityType.ToString() == "EditChangeOrder" || tSecurityType.ToString() == "EditChangeRequest"
                                      || tSecurityType.ToString() == "ApproveRejectChangeOrder" || tSecurityType.ToString() == "ViewCost")
                                    {
                                        // Example: CreateChangeOrder and ViewCost on folder 9 both
                                        // run HasFolderOtherPrivilege with the same login and "9",
                                        // so both get the same answer.
                                        sParam = new List<string>();
                                        sParam.Add(sLoginName);
                                        sParam.Add(iLevelRelatedId.ToString());

                                        oSQLHasPrivilege.Add(new SQL()
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                            Parameter = sParam
                                        });
                                    }
                                }
                                break;
                            }
                        case CEnumerator.Objects.InCategory:
                            {
                                // InCategory, Portfolio, Program, Initiative and Proposal all use
                                // the same generic folder query. Clinical and Compliance each use
                                // their own.
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    // The object kind is not passed to HasFolderOtherPrivilege, so
                                    // the same folder rule answers for every object that uses it,
                                    // including the shared CWBD types.
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Portfolio:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Program:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Initiative:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Proposal:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderOtherPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                        case CEnumerator.Objects.Clinical:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    // Clinical uses HasFolderSCOOutcomesPrivilege, with login and
                                    // folder id, and only at Folder level.
                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderSCOOutcomesPrivilege),
                                        Parameter = sParam
                                    });
                                }
                                // After the switch, objects with no matching case add no queries
                                // and end as None.
                                break;
                            }
                        case CEnumerator.Objects.Compliance:
                            {
                                if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    sParam = new List<string>();
                                    sParam.Add(sLoginName);
                                    sParam.Add(iLevelRelatedId.ToString());

                                    // Compliance uses HasFolderCompliancePrivilege only at Folder
                                    // level. Other levels reach the level fallback.
                                    oSQLHasPrivilege.Add(new SQL()
                                    {
                                        Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasFolderCompliancePrivilege),
                                        Parameter = sParam
                                    });
                                }
                                break;
                            }
                    }

                    // An object with no query of its own at this level reads the rights the level keeps for the
                    // related record (a module's, a master item's, a genealogy node's, a workflow's), given to the
                    // login or to the groups it is in.
                    if (oSQLHasPrivilege.Count == 0 && oSQLWithPrivilege.Count == 0)
                    {
                        // This also covers cases that add nothing for the given level or type,
                        // such as Order outside Folder level, LibDocs at WorkflowTeam level, or a
                        // CWBD type matching none of the listed names. Those requests reach
                        // HasLevelPrivilege and WithLevelPrivilege rather than ending as None at
                        // once.
                        sParam = new List<string>();
                        sParam.Add(sLoginName);
                        sParam.Add(Convert.ToString((int)eObject));
                        sParam.Add(iLevelRelatedId.ToString());
                        // The level is passed as its number, so the stored queries can tell
                        // Folder, Related, WorkflowTeam and other levels apart. Example: login
                        // USER1, object number, related id 9 and the level number make up the four
                        // values.
                        sParam.Add(Convert.ToString((int)eSecurityLevel));

                        // Both fallback queries share one parameter list, and both are given it as
                        // a separate Parameter list, not substituted text.
                        oSQLHasPrivilege.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.HasLevelPrivilege),
                            Parameter = sParam
                        });
                        oSQLWithPrivilege.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicBank.WithLevelPrivilege),
                            Parameter = sParam
                        });
                    }
                }

                // LibDocs and Order are decided differently from every other object. A "has" value
                // of 1 allows and 0 denies, and any other parsed value falls through to the "with"
                // queries. At Folder level, a missing row or an unparseable value denies outright
                // instead of falling through.
                if (eObject == CEnumerator.Objects.LibDocs || eObject == CEnumerator.Objects.Order)
                {
                    // For LibDocs and Order, every path above leaves one "has" query, whether from
                    // the Org branch, their own cases or the level fallback. This step therefore
                    // always runs for them.
                    if (oSQLHasPrivilege != null && oSQLHasPrivilege.Count > 0)
                    {
                        // Only Tables[0].Rows[0] of the "has" result is read, and only its
                        // sHasPrivilege column.
                        oDsOut = oDB.GetData(oSQLHasPrivilege);

                        // The result column named by sHasPrivilege must be present in the returned
                        // table. An unparseable value is treated like a missing row.
                        if ((oDsOut != null && oDsOut.Tables.Count > 0) && (oDsOut.Tables[0].Rows.Count > 0) && (int.TryParse(oDsOut.Tables[0].Rows[0][sHasPrivilege].ToString(), out iHasPrivilege)))
                        {
                            if (iHasPrivilege == 1)
                            {
                                // All three branches below allow, so a "has" value of 1 always
                                // allows for LibDocs and Order at every level. The separate
                                // branches only spell out the level and object combinations.
                                if (eSecurityLevel != CEnumerator.SecurityLevel.Folder)
                                {
                                    eHasUserAccess = CEnumerator.SecurityAccess.Allow;
                                    return eHasUserAccess;
                                }
                                else if (eObject == CEnumerator.Objects.Order && eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    eHasUserAccess = CEnumerator.SecurityAccess.Allow;
                                    return eHasUserAccess;
                                }
                                else if (eObject == CEnumerator.Objects.LibDocs && eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                                {
                                    eHasUserAccess = CEnumerator.SecurityAccess.Allow;
                                    return eHasUserAccess;
                                }
                            }
                            else if (iHasPrivilege == 0)
                            {
                                // A 0 denies at once, without running the "with" queries. An
                                // explicit 0 in the "has" result therefore outranks any Allow row
                                // a "with" query might have returned.
                                eHasUserAccess = CEnumerator.SecurityAccess.Deny;
                                return eHasUserAccess;
                            }
                        }
                        else if (eSecurityLevel == CEnumerator.SecurityLevel.Folder)
                        {
                            eHasUserAccess = CEnumerator.SecurityAccess.Deny;
                            return eHasUserAccess;
                        }
                    }
                    // This is reached when the "has" value parsed to something other than 0 or 1,
                    // or, at levels other than Folder, when no usable row came back. Example:
                    // Order at Related level with an empty "has" result goes on to
                    // WithLevelPrivilege.
                    if (oSQLWithPrivilege != null && oSQLWithPrivilege.Count > 0)
                    {
                        // Every path above adds at most one "with" query, so Tables[0] holds that
                        // query's result.
                        oDsOut = oDB.GetData(oSQLWithPrivilege);

                        if ((oDsOut != null && oDsOut.Tables.Count > 0) && (oDsOut.Tables[0].Rows.Count > 0) && (int.TryParse(oDsOut.Tables[0].Rows[0][sHasPrivilege].ToString(), out iHasPrivilege)))
                        {
                            // DataTable.Select scans every returned row, not only the first, and
                            // sHasPrivilege is used as the column name in the filter expression.
                            // If any row is Allow, the result is Allow even when other rows are
                            // Deny, so Allow takes precedence over Deny. The first row must still
                            // parse as an int for this test to run at all.
                            if (oDsOut.Tables[0].Select(string.Concat(sHasPrivilege, " = ", Convert.ToInt32(CEnumerator.SecurityAccess.Allow).ToString())).Length > 0)
                            {
                                eHasUserAccess = CEnumerator.SecurityAccess.Allow;
                                return eHasUserAccess;
                            }
                            else if (oDsOut.Tables[0].Select(string.Concat(sHasPrivilege, " = ", Convert.ToInt32(CEnumerator.SecurityAccess.Deny).ToString())).Length > 0)
                            {
                                eHasUserAccess = CEnumerator.SecurityAccess.Deny;
                                return eHasUserAccess;
                            }
                            else
                            {
                                // Rows that parse but hold neither the Allow nor the Deny number,
                                // such as the None number, give None.
                                eHasUserAccess = CEnumerator.SecurityAccess.None;
                                return eHasUserAccess;
                            }
                        }
                        else
                        {
                            // The "with" query returned nothing usable, so no rule applies. This
                            // gives None, not Deny.
                            eHasUserAccess = CEnumerator.SecurityAccess.None;
                            return eHasUserAccess;
                        }
                    }
                }
                else
                {
                    // For other objects the "has" list can be empty, for instance at WorkflowTeam
                    // level, and then this step is skipped and the "with" list alone decides.
                    if (oSQLHasPrivilege != null && oSQLHasPrivilege.Count > 0)
                    {
                        // As in the branch above, only the first row's sHasPrivilege value of the
                        // first table is read.
                        oDsOut = oDB.GetData(oSQLHasPrivilege);

                        // For these objects the "has" value is cast straight to SecurityAccess and
                        // returned, so the stored number must equal an enum value. A value equal
                        // to None does not decide anything and lets the "with" queries run.
                        if ((oDsOut != null && oDsOut.Tables.Count > 0) && (oDsOut.Tables[0].Rows.Count > 0) && (int.TryParse(oDsOut.Tables[0].Rows[0][sHasPrivilege].ToString(), out iHasPrivilege)) && iHasPrivilege != (int)CEnumerator.SecurityAccess.None)
                        {
                            // Example: a "has" row holding the Deny number returns Deny without
                            // running any "with" query. No row, a non-numeric value or the None
                            // number leaves the decision to the "with" step.
                            eHasUserAccess = (CEnumerator.SecurityAccess)(iHasPrivilege);
                            // The numeric value is returned as is. A stored value that is not a
                            // declared SecurityAccess member would still be returned.
                            return eHasUserAccess;
                        }
                    }
                    // This is reached when the "has" list was empty or its result was missing,
                    // unparseable or None.
                    if (oSQLWithPrivilege != null && oSQLWithPrivilege.Count > 0)
                    {
                        // The "with" rows are scanned in the same way as in the LibDocs and Order
                        // branch. The only difference between the two branches is how the "has"
                        // value is read.
                        oDsOut = oDB.GetData(oSQLWithPrivilege);

                        // Only the first row is parsed. If it holds a non-numeric value, the
                        // result is None even when a later row would match Allow or Deny.
                        if ((oDsOut != null && oDsOut.Tables.Count > 0) && (oDsOut.Tables[0].Rows.Count > 0) && (int.TryParse(oDsOut.Tables[0].Rows[0][sHasPrivilege].ToString(), out iHasPrivilege)))
                        {
                            // Allow is checked before Deny, just as in the branch above, so an
                            // Allow row anywhere wins.
                            if (oDsOut.Tables[0].Select(string.Concat(sHasPrivilege, " = ", Convert.ToInt32(CEnumerator.SecurityAccess.Allow).ToString())).Length > 0)
                            {
                                eHasUserAccess = CEnumerator.SecurityAccess.Allow;
                                return eHasUserAccess;
                            }
                            else if (oDsOut.Tables[0].Select(string.Concat(sHasPrivilege, " = ", Convert.ToInt32(CEnumerator.SecurityAccess.Deny).ToString())).Length > 0)
                            {
                                eHasUserAccess = CEnumerator.SecurityAccess.Deny;
                                return eHasUserAccess;
                            }
                            else
                            {
                                // Parsed rows with neither the Allow nor the Deny number end as
                                // None, so such rows never grant or refuse anything.
                                eHasUserAccess = CEnumerator.SecurityAccess.None;
                                return eHasUserAccess;
                            }
                        }
                        else
                        {
                            // A missing table, no rows or a non-numeric first row ends as None
                            // here as well.
                            eHasUserAccess = CEnumerator.SecurityAccess.None;
                            return eHasUserAccess;
                        }
                    }
                }
            }
            finally
            {
                // This runs on every exit, including the early returns and exceptions, so the
                // Entering and Exiting diagnostics always come in pairs.
                oDGN.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                // These assignments only drop references. The value to return is fixed by the
                // return statement before this block runs, and eHasUserAccess is not touched here.
                oData = null;
                oDsOut = null;
                oSQLObj = null;
                oSQLWithPrivilege = null;
                oDGN = null;
                oDB = null;
                oSQLHasPrivilege = null;
                sParam = null;
                oDsOut = null;
            }

            // This is reached when neither list held a query, or when the "has" step decided
            // nothing and no "with" query exists. eHasUserAccess is still None then, so such a
            // request returns "no rule" rather than Deny.
            return eHasUserAccess;
        }

        #endregion

    }
}
