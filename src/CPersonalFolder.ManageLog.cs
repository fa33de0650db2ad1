/*
 * Builds a readable audit sentence for one personal-folder operation and writes it into the
 * caller's ref string, usually appending to any text already there. ManageLog switches on the
 * operation. Most branches add an action phrase, then the folder name, the current user from
 * moBaton and a formatted date. The name is taken from the incoming header when it is non-empty,
 * otherwise it is read from PERSONAL_FOLDER by FOLDER_ID. Create and Modify also record rule type,
 * rule text and display-count settings. Publish and Unpublish turn user, group and project IDs
 * into names with one query per kind, and the custom-attribute cases look up list-of-values text.
 * A diagnosis Start is paired with an End in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPersonalFolder
        {
        /// <summary>
        /// Returns Failed only when oManagePersonalFolder is null, after adding a message to
        /// moBaton.Messages. Any branch of the switch, including the default, returns Successfull.
        /// Exceptions from the database helpers propagate to the caller. Example: sLogDescrition is
        /// empty and the operation is Remove for header FOLDER_NAME "Q1". The result is "Folder
        /// Removed. [NAME] 'Q1', [By] " followed by moBaton.sUserName, then ", [On] " and the date
        /// text from CTools.GetDate.
        /// </summary>
        public CEnumerator.ReturnCode ManageLog(PersonalFolder oManagePersonalFolder, CEnumerator.PersonalFolder.Operations eOperation, ref string sLogDescrition)
        {
            // Starts as Failed so the early return for a null folder object reports failure. It
            // becomes Successfull only after the switch finishes without an exception.
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.Failed;
            List<string> lstParms = null;
            DataSet oDataSet = null;
            // These helpers share the moBaton context, which supplies the user name and the
            // message list. oTools produces the date text, and oDiagnostics brackets the method
            // with Start and End calls.
            var oTools = new CTools(ref moBaton);
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;

            try
            {
                var oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                // Paired with the End call in the finally block. Because the null-input return at
                // 38 is inside the try, it still passes through finally, so each Start here gets a
                // matching End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);

                oTools = new CTools(ref moBaton);
                // Guard for the whole switch. Without it, the Link_Object and Unlink_Object
                // branches would dereference a null object, because they do not repeat the null
                // check.
                if (oManagePersonalFolder == null)
                {
                    // The message goes into the shared baton list instead of an exception, so the
                    // caller must inspect moBaton.Messages when it gets Failed back.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (int)CEnumerator.PersonalFolder.PersonalFolderMessages.NoValidObject));
                    return eRet;
                }
                switch (eOperation)
                {
                    case CEnumerator.PersonalFolder.Operations.Create:
                        {
                            if(oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                // Chaining rule used by most branches: existing text is kept and
                                // the new phrase follows a comma with no space. For example,
                                // "Renamed" becomes "Renamed,Folder Created.". Empty or null text
                                // is replaced by the phrase alone.
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Folder Created." : sLogDescrition + "," + "Folder Created.";
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    // Create never queries the database for the name, because the
                                    // folder may not exist yet. If FOLDER_NAME is empty, the
                                    // [NAME] segment is left out entirely, unlike the other
                                    // branches, which always write it.
                                    sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + oManagePersonalFolder.personalFolderHeader.FOLDER_NAME + "'";
                                }
                                if (oManagePersonalFolder.personalFolderHeader.OBJECT_TYPE != null)
                                {
                                    // The nullable OBJECT_TYPE value is cast to
                                    // CEnumerator.Objects, and ToString writes the enum member
                                    // name. A number with no matching member prints as the number
                                    // itself.
                                    sLogDescrition = sLogDescrition + ", " + "[FOLDER TYPE] " + ((CEnumerator.Objects)oManagePersonalFolder.personalFolderHeader.OBJECT_TYPE).ToString();
                                }
                                // Each segment after the action phrase starts with ", ", whereas
                                // the [NAME] segment starts with a single space. The result reads
                                // "Folder Created. [NAME] 'X', [By] ...".
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                // The same GetDate call with the same arguments is used by every
                                // branch that records a date, so all of these log lines share one
                                // date layout.
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                                // int.MinValue is treated like null, meaning no system criterion.
                                // A system criterion takes precedence: "System" is written even
                                // when manual rules are also present. If there is no criterion and
                                // no rules, no [RULE TYPE] segment appears.
                                if (oManagePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null && oManagePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != int.MinValue)
                                {
                                    sLogDescrition = sLogDescrition + ", " + "[RULE TYPE] " + "System";
                                }
                                else
                                {
                                    if (oManagePersonalFolder.personalFolderRules != null && oManagePersonalFolder.personalFolderRules.Count > 0)
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[RULE TYPE] " + "Manual";
                                    }
                                }
                                // The rule text is logged only when the rules list has entries. A
                                // RULE_EXTERNAL string with no rules is ignored. TrimStart drops
                                // leading whitespace before the text is written.
                                if (oManagePersonalFolder.personalFolderRules != null && oManagePersonalFolder.personalFolderRules.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.RULE_EXTERNAL))
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[RULE] " + oManagePersonalFolder.personalFolderHeader.RULE_EXTERNAL.TrimStart();
                                    }
                                }
                                // Only the value 1 prints "Yes". Any other number, for example 0
                                // or 2, prints "No". For Create, a null value also prints "No", so
                                // this segment is always present in a creation log.
                                if (oManagePersonalFolder.personalFolderHeader.COUNT_REQURIED != null)
                                {
                                    sLogDescrition = sLogDescrition + ", " + "[DISPLAY COUNT] " + ((oManagePersonalFolder.personalFolderHeader.COUNT_REQURIED == 1) ? "Yes": "No");
                                }
                                else
                                {
                                    sLogDescrition = sLogDescrition + ", " + "[DISPLAY COUNT] " + "No";
                                }
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Modify:
                        {
                            if(oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Folder Modified." : sLogDescrition + "," + "Folder Modified.";
                                // Starts empty so that when the lookup finds nothing and the
                                // header has no name, the log shows [NAME] ''.
                                string sFolderName = string.Empty;
                                // A fresh DataSet holds one filter condition, FOLDER_ID equal to
                                // the header ID. The ID is passed as a Varchar string, and
                                // GetFieldValue uses it as the WHERE criterion.
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // Fills sFolderName through the ref parameter with the stored
                                // FOLDER_NAME. A non-empty name in the request then overrides it,
                                // so a rename is logged under the new name.
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);

                                // Same System/Manual precedence as in Create. A system criterion
                                // wins, and with no criterion and no rules the rule type is left
                                // out.
                                if (oManagePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null && oManagePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != int.MinValue)
                                {
                                    sLogDescrition = sLogDescrition + ", " + "[RULE TYPE] " + "System";
                                }
                                else
                                {
                                    if (oManagePersonalFolder.personalFolderRules != null && oManagePersonalFolder.personalFolderRules.Count > 0)
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[RULE TYPE] " + "Manual";
                                    }
                                }
                                if (oManagePersonalFolder.personalFolderRules != null && oManagePersonalFolder.personalFolderRules.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.RULE_EXTERNAL))
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[RULE] " + oManagePersonalFolder.personalFolderHeader.RULE_EXTERNAL.TrimStart();
                                    }
                                }
                                // Unlike Create, a null COUNT_REQURIED adds nothing here, so a
                                // modification log mentions display count only when the request
                                // carries a value.
                                if (oManagePersonalFolder.personalFolderHeader.COUNT_REQURIED != null)
                                {
                                    sLogDescrition = sLogDescrition + ", " + "[DISPLAY COUNT] " + ((oManagePersonalFolder.personalFolderHeader.COUNT_REQURIED == 1) ? "Yes" : "No");
                                }
                                // Exists returns true as soon as one rule has EXTENT_REQUIED set
                                // to true. When no rule has it, nothing is written; there is no
                                // "No" counterpart.
                                if (oManagePersonalFolder.personalFolderRules != null && oManagePersonalFolder.personalFolderRules.Count > 0)
                                {
                                    if (oManagePersonalFolder.personalFolderRules.Exists(x => x.EXTENT_REQUIED == true))
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[EXTEND TO CHILD FOLDERS] " + "Yes";
                                    }
                                }
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Remove:
                        {
                            if(oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                // Remove reads the name only from the request header, with no
                                // database lookup. An empty FOLDER_NAME therefore produces [NAME]
                                // ''.
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Folder Removed." : sLogDescrition + "," + "Folder Removed.";
                                string sFolderName = string.Empty;
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Publish:
                        {
                            if (oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Folder Published." : sLogDescrition + "," + "Folder Published.";
                                string sFolderName = string.Empty;
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                                // Publish targets are split by OBJECT_TYPE into users, groups and
                                // projects. Each kind is resolved with its own query, and entries
                                // of any other type are not logged.
                                if (oManagePersonalFolder.personalFolderPublish != null && oManagePersonalFolder.personalFolderPublish.Count > 0)
                                {
                                    List<string> lstsRecordSummary = new List<string>();
                                    // Where and Select followed by ToList return an empty list,
                                    // not null, when nothing matches. The Count test is what skips
                                    // the query.
                                    List<int> lstUserObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.User).Select(x => x.OBJECT_ID).ToList();
                                    List<int> lstGroupObjectIDs;
                                    List<int> lstProjectObjectIDs;

                                    if (lstUserObjectIDs != null && lstUserObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetUsers = new DataSet();
                                        lstParms = new List<string>();
                                        // All IDs go in as one comma-joined parameter for the SQL
                                        // template. For example, user IDs 4 and 9 become the
                                        // single string "4,9".
                                        lstParms.Add(string.Join(",", lstUserObjectIDs));
                                        dsGetUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.User, (int)CEnumerator.User.UserSQL.GetUserFromUserID, lstParms));
                                        if (dsGetUsers != null && dsGetUsers.Tables.Count > 0 && dsGetUsers.Tables[0].Rows.Count > 0)
                                        {
                                            // User names are added as-is, and Distinct removes
                                            // repeated names returned by the query.
                                            lstsRecordSummary.AddRange(dsGetUsers.Tables[0].AsEnumerable().Select(row => row.Field<string>("USER_NAME")).Distinct().ToList());
                                        }
                                    }

                                    lstGroupObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.Group).Select(x => x.OBJECT_ID).ToList();
                                    if (lstGroupObjectIDs != null && lstGroupObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetGroups = new DataSet();
                                        lstParms = new List<string>();
                                        lstParms.Add(string.Join(",", lstGroupObjectIDs));
                                        dsGetGroups = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Group, (int)CEnumerator.Group.GroupSQL.GetGroupFromGroupID, lstParms));
                                        if (dsGetGroups != null && dsGetGroups.Tables.Count > 0 && dsGetGroups.Tables[0].Rows.Count > 0)
                                        {
                                            // Group names get a "+" prefix so they can be told
                                            // apart from user names in the joined list.
                                            lstsRecordSummary.AddRange(dsGetGroups.Tables[0].AsEnumerable().Select(row => "+" + row.Field<string>("GROUP_NAME")).Distinct().ToList());
                                        }
                                    }

                                    lstProjectObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.Project).Select(x => x.OBJECT_ID).ToList();
                                    if (lstProjectObjectIDs != null && lstProjectObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetProjects = new DataSet();
                                        lstParms = new List<string>();
                                        lstParms.Add(string.Join(",", lstProjectObjectIDs));
                                        dsGetProjects = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.ProjectSQL.GetProjectFromProjectID, lstParms));
                                        if (dsGetProjects != null && dsGetProjects.Tables.Count > 0 && dsGetProjects.Tables[0].Rows.Count > 0)
                                        {
                                            // Projects are shown by ORDER_DESCRIPTION with a "PJT:
                                            // " prefix. The list order is users, then groups, then
                                            // projects, for example "alice,+Sales,PJT: Build".
                                            lstsRecordSummary.AddRange(dsGetProjects.Tables[0].AsEnumerable().Select(row => "PJT: " + row.Field<string>("ORDER_DESCRIPTION")).Distinct().ToList());
                                        }
                                    }
                                    // If every query returns no rows, the [PUBLISHED TO] segment
                                    // is left out and the log ends after the date.
                                    if (lstsRecordSummary != null && lstsRecordSummary.Count > 0)
                                    {
                                        sLogDescrition = sLogDescrition + ", " + "[PUBLISHED TO] " + String.Join(",", lstsRecordSummary);
                                    }
                                }
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Unpublish:
                        {
                            if (oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                // Mirrors the Publish branch step for step. Only the action phrase
                                // and the final segment label differ, which reads [UNPUBLISHED
                                // FROM] here.
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Folder Unpublished." : sLogDescrition + "," + "Folder Unpublished.";
                                string sFolderName = string.Empty;
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                                if (oManagePersonalFolder.personalFolderPublish != null && oManagePersonalFolder.personalFolderPublish.Count > 0)
                                {
                                    List<string> lstsRecordSummary = new List<string>();
                                    // Same split as Publish: each target type is queried once with
                                    // its IDs joined by commas.
                                    List<int> lstUserObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.User).Select(x => x.OBJECT_ID).ToList();
                                    List<int> lstGroupObjectIDs;
                                    List<int> lstProjectObjectIDs;

                                    if (lstUserObjectIDs != null && lstUserObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetUsers = new DataSet();
                                        lstParms = new List<string>();
                                        lstParms.Add(string.Join(",", lstUserObjectIDs));
                                        dsGetUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.User, (int)CEnumerator.User.UserSQL.GetUserFromUserID, lstParms));
                                        if (dsGetUsers != null && dsGetUsers.Tables.Count > 0 && dsGetUsers.Tables[0].Rows.Count > 0)
                                        {
                                            lstsRecordSummary.AddRange(dsGetUsers.Tables[0].AsEnumerable().Select(row => row.Field<string>("USER_NAME")).Distinct().ToList());
                                        }
                                    }

                                    lstGroupObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.Group).Select(x => x.OBJECT_ID).ToList();
                                    if (lstGroupObjectIDs != null && lstGroupObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetGroups = new DataSet();
                                        lstParms = new List<string>();
                                        lstParms.Add(string.Join(",", lstGroupObjectIDs));
                                        dsGetGroups = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Group, (int)CEnumerator.Group.GroupSQL.GetGroupFromGroupID, lstParms));
                                        if (dsGetGroups != null && dsGetGroups.Tables.Count > 0 && dsGetGroups.Tables[0].Rows.Count > 0)
                                        {
                                            lstsRecordSummary.AddRange(dsGetGroups.Tables[0].AsEnumerable().Select(row => "+" + row.Field<string>("GROUP_NAME")).Distinct().ToList());
                                        }
                                    }

                                    lstProjectObjectIDs = oManagePersonalFolder.personalFolderPublish.Where(x => x.OBJECT_TYPE == (int)CEnumerator.Objects.Project).Select(x => x.OBJECT_ID).ToList();
                                    if (lstProjectObjectIDs != null && lstProjectObjectIDs.Count > 0)
                                    {
                                        DataSet dsGetProjects = new DataSet();
                                        lstParms = new List<string>();
                                        lstParms.Add(string.Join(",", lstProjectObjectIDs));
                                        dsGetProjects = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.ProjectSQL.GetProjectFromProjectID, lstParms));
                                        if (dsGetProjects != null && dsGetProjects.Tables.Count > 0 && dsGetProjects.Tables[0].Rows.Count > 0)
                                        {
                                            lstsRecordSummary.AddRange(dsGetProjects.Tables[0].AsEnumerable().Select(row => "PJT: " + row.Field<string>("ORDER_DESCRIPTION")).Distinct().ToList());
                                        }
                                    }
                                    if (lstsRecordSummary != null && lstsRecordSummary.Count > 0)
                                    {
                                        // Names keep the same prefixes as in Publish: plain for
                                        // users, "+" for groups and "PJT: " for projects.
                                        sLogDescrition = sLogDescrition + ", " + "[UNPUBLISHED FROM] " + String.Join(",", lstsRecordSummary);
                                    }
                                }
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Add_Custom_Attribute:
                    // Adding and removing custom attributes share one branch and produce the same
                    // phrase, so the log does not say which of the two happened.
                    case CEnumerator.PersonalFolder.Operations.Remove_Custom_Attribute:
                        {
                            if (oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Custom property values available to the folder is modified." : sLogDescrition + "," + "Custom property values available to the folder is modified.";
                                string sFolderName = string.Empty;
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                                sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                                sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                                if (oManagePersonalFolder.personalFolderCustomCharacteristics != null && oManagePersonalFolder.personalFolderCustomCharacteristics.Count > 0)
                                {
                                    // LOV_ID values are de-duplicated before being joined. For
                                    // example, IDs 3, 3 and 7 become "3,7" and are passed as one
                                    // parameter.
                                    string sLOVIDs = String.Join(",", oManagePersonalFolder.personalFolderCustomCharacteristics.Select(x => x.LOV_ID).Distinct().ToArray());
                                    DataSet dsGetPFCusValues = new DataSet();
                                    lstParms = new List<string>();
                                    lstParms.Add(sLOVIDs);
                                    dsGetPFCusValues = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Catalog, (int)CEnumerator.Catalog.CatalogSQL.GetLOVValuesfromIds, lstParms));
                                    if (dsGetPFCusValues != null && dsGetPFCusValues.Tables.Count > 0 && dsGetPFCusValues.Tables[0].Rows.Count > 0)
                                    {
                                        // Only the CUSTOM_VALUES column of the first returned row
                                        // is written. String.Join over a one-element array returns
                                        // that value unchanged.
                                        sLogDescrition = sLogDescrition + ", " + "[CUSTOM PROPERTY] " + String.Join(",", new string[] { dsGetPFCusValues.Tables[0].Rows[0]["CUSTOM_VALUES"].ToString() });
                                    }
                                }
                            }
                            break;
                        }
                    // Hide and Unhide replace the whole description instead of appending to it.
                    // Earlier text is discarded, and no date segment is written.
                    case CEnumerator.PersonalFolder.Operations.Hide:
                        {
                            if (oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                string sFolderName = string.Empty;
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                // For example, a folder named "Q1" hidden by user "bob" gives
                                // "Folder Hidden 'Q1' from the user 'bob'.".
                                sLogDescrition = "Folder Hidden '" + sFolderName + "' from the user '" + moBaton.sUserName + "'.";
                            }
                            break;
                        }
                    case CEnumerator.PersonalFolder.Operations.Unhide:
                        {
                            if (oManagePersonalFolder != null && oManagePersonalFolder.personalFolderHeader != null)
                            {
                                string sFolderName = string.Empty;
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                                if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                                {
                                    sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                                }
                                // Same shape as Hide, worded as unhidden "for the user".
                                sLogDescrition = "Folder unhidden '" + sFolderName + "' for the user '" + moBaton.sUserName + "'.";
                            }
                            break;
                        }
                    // This branch has no header check, so the caller must supply
                    // personalFolderHeader, because FOLDER_ID is read directly from it.
                    case CEnumerator.PersonalFolder.Operations.Link_Object:
                        {
                            // The log records only the folder, user and date. The linked objects
                            // themselves are not listed.
                            sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Objects linked to Folder." : sLogDescrition + "," + "Objects linked to Folder.";
                            string sFolderName = string.Empty;
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                            if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                            {
                                sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                            }
                            sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                            sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                            sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                            break;
                        }
                    // Same preconditions and format as Link_Object: a header is required, and only
                    // the folder, user and date are recorded.
                    case CEnumerator.PersonalFolder.Operations.Unlink_Object:
                        {
                            sLogDescrition = string.IsNullOrEmpty(sLogDescrition) ? "Objects unlinked from folder." : sLogDescrition + "," + "Objects unlinked from folder.";
                            string sFolderName = string.Empty;
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Varchar, oManagePersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            oDBManager.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFolderName, oDataSet);
                            if (!string.IsNullOrEmpty(oManagePersonalFolder.personalFolderHeader.FOLDER_NAME))
                            {
                                sFolderName = oManagePersonalFolder.personalFolderHeader.FOLDER_NAME;
                            }
                            sLogDescrition = sLogDescrition + " " + "[NAME] " + "'" + sFolderName + "'";
                            sLogDescrition = sLogDescrition + ", " + "[By] " + moBaton.sUserName;
                            sLogDescrition = sLogDescrition + ", " + "[On] " + oTools.GetDate(CEnumerator.TimeAccuracy.FullDatePlusTime, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY);
                            break;
                        }

                    // Operations with no branch leave sLogDescrition unchanged but still reach the
                    // Successfull assignment below.
                    default:
                        break;
                }
                // Reached after any branch, including ones that wrote nothing because the header
                // was null.
                eRet = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups or queries leaves this method here. The finally
                // block still runs first.
                throw ex;
            }
            finally
            {
                // Runs on the normal path, on the null-input return and on exceptions, closing the
                // diagnosis opened at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
            }
            return eRet;
        }
    }
}
