/*
 * Decides whether a login may perform a given security action on a project or on a part, and
 * returns a SecurityAccess value of Allowed, Denied or Discrepant. The project check runs in
 * stages chosen by the requested security type: a literal ADMIN login short-circuits the
 * admin-style checks; patron-group, project-manager and ORDER_RESOURCES row counts then gate
 * access; finally GetSecurityAccess is asked at HERITAGE level using the project's genealogy key.
 * The part check first tries object-level access through a linked workflow, then heritage access,
 * and for some part actions falls back to a matching workflow security type through CheckSecurity.
 * Both methods share moBaton for database, diagnostics and message reporting, and add refusal
 * messages to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Project Security Functions
        /// <summary>
        /// Checks if  a given user has a project security
        /// </summary>
        /// <param name="iObjectId">The id of the project hosting the object whose security is to be checked</param>
        /// <param name="eSecurityType">The integer of your project security value</param>
        /// <param name="sLoginName">The login name of th euser whose security is to be checked</param>
        /// <returns>The security access the user has on the project</returns>
        public SecurityAccess CheckProjectObjectSecurity(int iObjectId, Project.Security eSecurityType, string sLoginName)
        {

            // Local vars
            CDiagnostics oGrail = new CDiagnostics(ref moBaton);
            // Discrepant stands for "not yet decided". Several branches test for this value to
            // choose between returning and falling through to the next stage.
            SecurityAccess eReturn = SecurityAccess.Discrepant;
            DataSet oDataSet;
            List<string> sBanter;
            int iGenoKey = -1;
            string sRole = string.Empty;
            string sGenealogy = string.Empty;
            try
            {

                // Capture Start Stats
                oGrail.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Validate input
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    // A zero or negative id, or a blank login, is rejected with an exception
                    // before any database work is done. A null login would fail on Trim.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NOT_SET, 2));
                }
                // check for administrator only security
                if (eSecurityType == Project.Security.ADMIN_ONLY)
                {
                    // The ToUpper comparison makes the match case-insensitive, so "admin" or
                    // "Admin" is granted without any lookup.
                    if (sLoginName.ToUpper() == "ADMIN")
                    {
                        eReturn = SecurityAccess.Allowed;
                        return eReturn;
                    }
                    
                    // This is a project-level lookup keyed by the project id. sRole is filled by
                    // reference so the denial message can name the role. A Discrepant result skips
                    // the later type-specific blocks and goes on to the heritage stage.
                    eReturn = GetSecurityAccess(SecurityLevel.PROJECT, eSecurityType, sLoginName, ref sRole, iObjectId, 0);
                    if (eReturn == SecurityAccess.Allowed)
                    {
                        return eReturn;
                    }
                    if (eReturn == SecurityAccess.Denied)
                    {
                        sBanter = new List<string>();
                        sBanter.Add(sRole);
                        new CTools(ref moBaton);
                        // Message 61 is formatted with the role as its only argument.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 61, sBanter, 1));
                        return eReturn;
                    }
                }

                // check for project manager and patron access
                if (eSecurityType == Project.Security.PROJECT_MANAGER_AND_ADMIN)
                {
                    // Check if admin
                    if (sLoginName.ToUpper() == "ADMIN")
                    {
                        eReturn = SecurityAccess.Allowed;
                        return eReturn;
                    }
                    // Check if admin user
                    if (new CTools(ref moBaton).IsAdminUser(sLoginName.ToUpper()))
                    {
                        // Check if user is part of project patron group
                        oDataSet = new DataSet();

                        // Make the parm
                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.INT, iObjectId.ToString());
                        // The group id is fixed at 1. Together with the order id and login, it
                        // must match a row in ORDER_RES_GROUP for this admin user to be granted
                        // access.
                        CSQLManager.MakeParm(ref oDataSet, "USER_GROUP_ID", DBManager.DataTypes.INT, "1");
                        CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, sLoginName);

                        // Any matching row grants access. With no match, the project-manager check
                        // below still runs.
                        if (new CDBManager(ref moBaton).GetRowCount("ORDER_RES_GROUP", "LOGIN_NAME", oDataSet) > 0)
                        {
                            eReturn = SecurityAccess.Allowed;
                            return eReturn;
                        }
                    }
                    // Check if project manager
                    oDataSet = new DataSet();
                    // Make the parm
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.INT, iObjectId.ToString());
                    CSQLManager.MakeParm(ref oDataSet, "PROJECT_MANAGER", DBManager.DataTypes.VARCHAR, sLoginName);
                    // A login stored as PROJECT_MANAGER on the ORDER_MASTER row for this order is
                    // allowed, whether or not it is an admin user.
                    if (new CDBManager(ref moBaton).GetRowCount("ORDER_MASTER", "PROJECT_MANAGER", oDataSet) > 0)
                    {
                        // Return success
                        eReturn = SecurityAccess.Allowed;
                        return eReturn;
                    }
                    eReturn = GetSecurityAccess(SecurityLevel.PROJECT, eSecurityType, sLoginName, ref sRole, iObjectId, 0);
                    if (eReturn == SecurityAccess.Allowed)
                    {
                        return eReturn;
                    }
                    // Unlike the ADMIN_ONLY branch, Discrepant is treated as a refusal here. This
                    // stops such a result from going on to the heritage stage, and message 61
                    // names the role.
                    if (eReturn == SecurityAccess.Denied || eReturn == SecurityAccess.Discrepant)
                    {
                        sBanter = new List<string>();
                        sBanter.Add(sRole);
                        new CTools(ref moBaton);
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 61, sBanter, 1));
                        return eReturn;
                    }
                }
                
                // Check if KanbanMaster edit 
                if (eSecurityType == Project.Security.KANBAN_MASTER_EDIT)
                {
                    // Check if user set in order resources section
                        oDataSet = new DataSet();
                    // Make the parm
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.INT, iObjectId.ToString());
                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, sLoginName);
                    // If the login has no ORDER_RESOURCES row for this order, message 44 is added
                    // and eReturn is returned as it stands, which is still Discrepant at this
                    // point. A listed login continues to the heritage stage.
                    if (new CDBManager(ref moBaton).GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 44, null, 1));
                        return eReturn;
                    }
                }

                // Check for project person relation level security
                if (eSecurityType == Project.Security.EDIT ||
                    eSecurityType == Project.Security.JOB_EDIT ||
                    eSecurityType == Project.Security.PART_EDIT ||
                    eSecurityType == Project.Security.PART_STATION_EDIT ||
                    eSecurityType == Project.Security.WORKFLOW_EDIT ||
                    eSecurityType == Project.Security.WORKFLOW_STATION_EDIT ||
                    eSecurityType == Project.Security.PART_STATION_RESOURCE_ADD ||
                    eSecurityType == Project.Security.KANBAN_MASTER_ADD ||
                    eSecurityType == Project.Security.KANBAN_LIST_DELETE ||
                    eSecurityType == Project.Security.KANBAN_LIST_EDIT ||
                    eSecurityType == Project.Security.KANBAN_LIST_STATION_ADD || 
                    eSecurityType == Project.Security.KANBAN_LIST_STATION_NEXT_MODIFY ||
                    eSecurityType == Project.Security.KANBAN_LIST_STATION_DELETE
                )
                {
                    // Check if user set in order resources section
                    CDBManager oDB = new CDBManager(ref moBaton);
                    oDataSet = new DataSet();
                    // Make the parm
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.INT, iObjectId.ToString());
                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.VARCHAR, sLoginName);
                    // For the listed edit, add and delete actions, having an ORDER_RESOURCES row
                    // is a precondition. With no row the result is Denied with message 44. Having
                    // a row only allows the check to continue to the heritage lookup.
                    if (oDB.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 44, null, 1));
                        eReturn = SecurityAccess.Denied;
                        return eReturn;
                    }
                }
                
                // get objects genokey
                CGenealogy oAncestors = new CGenealogy(ref moBaton);
                // The project's genealogy key is the id that the HERITAGE lookup and the GENEALOGY
                // table query below are keyed on.
                iGenoKey = oAncestors.GetObjectGenokey(Objects.PROJECT, iObjectId);

                // Validate 
                if (iGenoKey < 1)
                {
                    // A key below 1 means no genealogy record was resolved. This is reported with
                    // NOT_FOUND message 60 and returns Denied.
                    eReturn = SecurityAccess.Denied;
                    // Report and return
                    new CTools(ref moBaton);
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_FOUND, 60,null , 1));
                    return eReturn;
                }
                // Check people/user security on this resource
                eReturn = GetSecurityAccess(SecurityLevel.HERITAGE, eSecurityType, sLoginName, ref sRole, iGenoKey, iObjectId);

                // Denied and Discrepant both become Denied. The genealogy string for the key is
                // then read so message 12 can name both the role and that string.
                if (eReturn == SecurityAccess.Denied || eReturn == SecurityAccess.Discrepant)
                {
                    // error
                    eReturn = SecurityAccess.Denied;
                    // get genealogy string - for error
                    oDataSet = new DataSet();
                    // Make the  parm 
                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", DBManager.DataTypes.INT, iGenoKey.ToString());
                    if (new CDBManager(ref moBaton).GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sGenealogy, oDataSet) != ReturnCode.Success)
                    {
                        // If the genealogy string cannot be read, the method throws instead of
                        // returning Denied.
                        throw new NucleusException(CMsgManager.GetMessage(Modules.NOT_FOUND, 3));
                    }
                    sBanter = new List<string>();
                    sBanter.Add(sRole);
                    sBanter.Add(sGenealogy);
                    // return 
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 12, sBanter, 1));
                    return eReturn;
                }

            }
            finally
            {
                // This runs on every exit, including early returns and exceptions, so each Enter
                // diagnostic has a matching Exit.
                oGrail.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oGrail = null;
                oDataSet = null;
                sBanter = null;
            }
            // Reached only when the heritage lookup gave something other than Denied or
            // Discrepant, such as Allowed, which is returned unchanged.
            return eReturn;
        }
        #endregion
        #region Part Object Security Functions
        /// <summary>
        /// Checks if  a given user has a project object security
        /// </summary>
        /// <param name="iObjectId">The id of the wf hosting the object whose security is to be checked</param>
        /// <param name="eSecurityType">The integer of your wf security value</param>
        /// <param name="sLoginName">The login name of th euser whose security is to be checked</param>
        /// <returns>The security access the user has on the part</returns>
        private SecurityAccess CheckPartObjectSecurity(int iObjectId, Part.Security eSecurityType, string sLoginName)
        {

            // Local vars
            CDiagnostics oGrail = new CDiagnostics(ref moBaton);
            // Discrepant means undecided. The later stages test for it to decide whether to run
            // the heritage lookup and the workflow fallback.
            SecurityAccess eReturn = SecurityAccess.Discrepant;
            DataSet oDataSet;
            List<string> sBanter;
            int iGenoKey = -1;
            // Filled by reference by GetObjectLinkedWF. The blueprint parent id, not the part id,
            // is the object id used for the OBJECT-level lookup.
            int iBlueprintParentId =-1;
            int iGlobalBluePrintId = -1;
            string sRole = string.Empty;
            string sGenealogy = string.Empty;
            try
            {

                // Capture Start Stats
                oGrail.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Validate input
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NOT_SET, 2));
                }

                if (eSecurityType == Part.Security.BASIC_ALLOWED)
                {
                    // Only BASIC_ALLOWED tries the linked-workflow route, and only when
                    // GetObjectLinkedWF returns a positive value.
                    if (new CWorkflow(ref moBaton).GetObjectLinkedWF(Objects.PART, iObjectId, ref iBlueprintParentId, ref iGlobalBluePrintId) > 0)
                    {

                            // get objects genokey
                            // If this part is a blueprint converted then it's genokey will not exist

                            eReturn = GetSecurityAccess(SecurityLevel.OBJECT, eSecurityType, sLoginName, ref sRole, iBlueprintParentId,0);

                            // A denial at object level is final and adds message 13 with the role.
                            // An Allowed result skips the heritage stage, while Discrepant
                            // continues to it.
                            if (eReturn == SecurityAccess.Denied)
                            {

                                // error
                                sBanter = new List<string>();
                                sBanter.Add(sRole);
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 13, sBanter, 1));
                                return eReturn;
                            }
                      }
                }

                // Runs for every other security type, and for BASIC_ALLOWED whenever the
                // object-level step did not grant access.
                if (eReturn != SecurityAccess.Allowed)
                {
                    CGenealogy oAncestors = new CGenealogy(ref moBaton);
                    // The heritage lookup is keyed by the part's own genealogy key and also
                    // receives the part id, unlike the OBJECT lookup, which uses the blueprint
                    // parent id.
                    iGenoKey = oAncestors.GetObjectGenokey(Objects.PART, iObjectId);

                    // Validate 
                    if (iGenoKey < 1)
                    {
                        eReturn = SecurityAccess.Denied;
                        // Report and return
                        new CTools(ref moBaton);
                        // Uses NOT_FOUND message 61 and returns Denied when no genealogy key is
                        // resolved for the part.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_FOUND, 61, null, 1));
                        return eReturn;
                    }

                    // Check people/user security on this resource
                    eReturn = GetSecurityAccess(SecurityLevel.HERITAGE, eSecurityType, sLoginName, ref sRole, iGenoKey, iObjectId);

                }

                // For re-usable wfs - if we reach this point it's also over to the joining wf object check

                if (eReturn == SecurityAccess.Discrepant)
                {
                    // 1. LOGIN IMPORT
                    if (eSecurityType == Part.Security.LOGIN_IMPORT)
                    {
                        // While access is still undecided, these six part actions are mapped to a
                        // workflow security type and passed to CheckSecurity with object id -1.
                        // Its result is returned as is, and no message is added here. For example,
                        // PART_DETAILS_ADD is checked as Workflow.Security.PART_DETAIL_ADD, and
                        // TIMER_EDIT is checked as PART_TIMER_ADD.
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.LOGIN_IMPORT, sLoginName, false);
                        // return result
                        return eReturn;
                    }
                    // 2. ROUTE
                    if (eSecurityType == Part.Security.ROUTE)
                    {
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.ROUTE, sLoginName, false);
                        // return result
                        return eReturn;
                    }
                    // 3. PART DETAIL IMPORT
                    if (eSecurityType == Part.Security.PART_DETAILS_ADD)
                    {
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.PART_DETAIL_ADD, sLoginName, false);
                        // return result
                        return eReturn;
                    }

                    // 4. PART DETAIL EDIT
                    if (eSecurityType == Part.Security.PART_DETAILS_EDIT)
                    {
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.PART_DETAIL_EDIT, sLoginName, false);
                        // return result
                        return eReturn;
                    }
                    // 5. TIMER EDIT
                    if (eSecurityType == Part.Security.TIMER_EDIT)
                    {
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.PART_TIMER_ADD, sLoginName, false);
                        // return result
                        return eReturn;
                    }
                    // 6. TIMER DELETE
                    if (eSecurityType == Part.Security.TIMER_DELETE)
                    {
                        eReturn = this.CheckSecurity<Workflow.Security>(Objects.WORKFLOW, -1, Workflow.Security.PART_TIMER_DELETE, sLoginName, false);
                        // return result
                        return eReturn;
                    }
                }

                // A Denied heritage result, or a Discrepant one for a part action with no workflow
                // mapping, ends here as Denied. The message uses the genealogy string of iGenoKey,
                // which is always resolved by this point because the heritage block ran.
                if (eReturn == SecurityAccess.Denied || eReturn == SecurityAccess.Discrepant)
                {
                    // error
                    eReturn = SecurityAccess.Denied;
                    // get genealogy string - for error
                    oDataSet = new DataSet();
                    // Make the parm
                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", DBManager.DataTypes.INT, iGenoKey.ToString());
                    // As in the project check, failing to read the genealogy string throws rather
                    // than returning a result.
                    if (new CDBManager(ref moBaton).GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sGenealogy, oDataSet) != ReturnCode.Success)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.NOT_FOUND, 3));
                    }
                    sBanter = new List<string>();
                    sBanter.Add(sRole);
                    sBanter.Add(sGenealogy);
                    // Message 12 takes two arguments in order: the role first, then the genealogy
                    // string.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NOT_SET, 12, sBanter, 1));
                    return eReturn;
                }

            }
            finally
            {
                // Logs the diagnostics exit on every path, including the early returns from the
                // workflow fallback.
                oGrail.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oGrail = null;
                oDataSet = null;
                sBanter = null;
            }
            // Reached with Allowed from the object or heritage lookup, or with any other result
            // that is not treated as a refusal above.
            return eReturn;
        }
        #endregion
    }
}
