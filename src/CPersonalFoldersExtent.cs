/*
 * Reads a folder's rule set, queries the database once, and returns one PersonalFolder per
 * FOLDER_ID found in the results, each holding copies of the input rules that matched it. It first
 * reads the folder's OBJECT_TYPE, which picks one of two query families. It then runs two or three
 * queries together into oDs2 and walks the extent-required rules in a sorted order, handling
 * OPERATION_ID 11, 8 and 9 separately. The operation-9 step clears fields in oDs2.Tables[0], and
 * later rules see those cleared values. The operation-8 step can rewrite CONDITION1 on the
 * caller's own rule objects. Any exception is posted to moBaton.Messages, and the list built so
 * far is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.PersonalFolder;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Takes a folder whose personalFolderHeader.FOLDER_ID and personalFolderRules are read,
        /// and returns a newly built list. The list is empty when there are no rules. On an
        /// exception it holds whatever was added before the throw. Only rules flagged
        /// EXTENT_REQUIED contribute entries. Each FOLDER_ID appears at most once in the result,
        /// because entries are only created after an Exists check. The caller's rule objects are
        /// changed in place: the operation-8 step can overwrite CONDITION1, and that value stays
        /// set after the method returns.
        /// </summary>
        public List<PersonalFolder> ExtentPersonalFolderRule(PersonalFolder oPersonalFolder)
        {
            // Holds the rows of oDs2.Tables[1] whose PF_CRITERIA_ID equals the current rule's
            // criterion. Only the first of these rows is ever read, so any further matching rows
            // have no effect.
            DataRow[] oDrSingle = null;
            // Created before the try block, so an exception thrown while constructing it is not
            // caught here, and the finally block does not run for it.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = null;
            // Used only in the catch block, where it carries the exception message as the argument
            // list for the error message.
            List<String> lstRetCols = null;
            List<String> lstSQLs = null;
            // Collects query parameters in order: first FOLDER_ID, then the joined operation-8
            // CONDITION1 values if there are any, then the operation-9 operators or "-1". Each
            // query built after a step receives every parameter added up to that point.
            List<String> lstWhereParam = null;
            // Distinct FOLDER_ID values from oDs2.Tables[0]. It is rebuilt for every operation-8
            // rule, so it reflects the table as it stands at that moment, including rows already
            // cleared by an earlier operation-9 rule.
            List<Int32> liFolderIds = null;

            String sCondition1 = String.Empty;
            DataSet oDs = null;
            List<PersonalFolder> lstPersonalFolder = null;
            DataRow[] oDr = null;
            // SL_NO given to the operation-8 rule copy attached to the current folder. It is reset
            // to 0 for each rule and recomputed for each folder inside the operation-8 loop.
            Int32 sqNo = 0;
            PersonalFolder oPersFldr = null;
            List<PersonalFolderRule> lstPersonalFolderRule = null;
            // Starts at -1 and is set inside the operation-8 loop to the row count of the last
            // table returned. A value of 0 triggers the CONDITION1 rewrite to "And" or "And Not".
            Int32 iRowCOuntKeyword = -1;
            // Number of oDs2.Tables[0] rows belonging to the folder currently being handled. SL_NO
            // is read as Int32?, so rows whose SL_NO has been cleared are still counted.
            Int32 irowCountOther = -1;
            // Holds the normalised PROPERTY_VALUE of the current criterion row, which is compared
            // inside the DataTable.Select filter. It is not reset between rules. When the row's
            // PROPERTY_VALUE is DBNull, the filter uses IS NULL and this value is not used.
            String sOperator = String.Empty;
            // Sentinel -1. It keeps that value unless GetFieldValue assigns it through the ref
            // parameter, and -1 selects the second query family and the else branch below.
            Int32 iObjectType = -1;
            // Filled per criterion row from OBJECT_PROPERTIES.DATA_TYPE. It is never reset to -1
            // between rules, so if GetFieldValue does not assign it, the previous rule's value is
            // used.
            Int32 iDataType = -1;
            DataSet oDsType = null;
            CTools oTools = null;
            DataRow[] oDrOther = null;
            // Copy of the current operation-8 rule's CONDITION1, taken before the folder loop. It
            // restores that value if a previous folder's pass set CONDITION1 to null.
            String sOperator1 = String.Empty;
            // Comma-joined distinct OPERATOR values of the operation-9 rules. These are passed to
            // query 117 as its last parameter.
            String sOperator2 = String.Empty;
            // Result set shared by every branch. Its table positions depend on how many queries
            // were added, and the operation-9 step edits Tables[0] in place.
            DataSet oDs2 = null;
            try
            {

                // The entry marker is paired with the exit marker in the finally block, so the two
                // are balanced on both the normal and the exception path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBMngr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);


                // The list is created before the input is dereferenced. A null oPersonalFolder
                // therefore throws at the next check, is caught, and still yields an empty list
                // instead of null.
                lstPersonalFolder = new List<PersonalFolder>();
                // With no rules at all, no query runs and the empty list is returned.
                if (oPersonalFolder.personalFolderRules != null && oPersonalFolder.personalFolderRules.Count > 0)
                {

                    /***select all  operation 8 is keyword search and operation is extent base ***/

                    sCondition1 = String.Join(",", oPersonalFolder.personalFolderRules.Where(o => o.OPERATION_ID == 8).Select(p => p.CONDITION1).Distinct().ToArray());
                    // Example: operation-9 rules with OPERATOR values 2, 5 and 2 give "2,5".
                    // Distinct runs before Join, so duplicates never reach the query parameter.
                    sOperator2 = String.Join(",", oPersonalFolder.personalFolderRules.Where(o => o.OPERATION_ID == 9).Select(p => p.OPERATOR).Distinct().ToArray());

                    lstRetCols = new List<String>();
                    lstWhereParam = new List<String>();
                    oDs = new DataSet();
                    // Builds a one-parameter DataSet holding FOLDER_ID as an integer.
                    // GetFieldValue uses it to locate the PERSONAL_FOLDER row.
                    CSQLManager.MakeParm(ref oDs, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());

                    // Reads OBJECT_TYPE for this folder into iObjectType. That value decides which
                    // numbered queries run and which branch processes the rules.
                    oDBMngr.GetFieldValue("PERSONAL_FOLDER", "OBJECT_TYPE", ref iObjectType, oDs);
                    lstSQLs = new List<String>();
                    // FOLDER_ID is the first parameter, and every query built below receives it at
                    // position zero.
                    lstWhereParam.Add(oPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());


                    // The -1 case uses queries 162 and 161; any other object type uses 32 and 31.
                    // Query 117 is shared by both cases.
                    if (iObjectType == -1)
                    {
                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MODBIZLOGIC, 162, lstWhereParam)); // SQL_162 = to get personal folder_rules.

                    }
                    else
                    {
                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MODBIZLOGIC, 32, lstWhereParam)); // SQL_32 = to get personal folder_rules.

                    }

                    // The keyword query is added only when at least one operation-8 rule has a
                    // CONDITION1. Without it, the 117 result moves from Tables[2] to Tables[1],
                    // and the later row-count check follows that shift.
                    if (sCondition1.Length > 0)
                    {
                        // Adding sCondition1 here means query 161 or 31 receives it as the second
                        // parameter. Query 117 also receives it, ahead of the operator list.
                        lstWhereParam.Add(sCondition1);
                        if (iObjectType == -1)
                        {
                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MODBIZLOGIC, 161, lstWhereParam)); // SQL_161 = to get keywordsearch
                        }
                        else
                        {
                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MODBIZLOGIC, 31, lstWhereParam)); // SQL_31 = to get keywordsearch
                        }
                    }
                    // When there are no operation-9 operators, "-1" is passed instead. Query 117
                    // always gets an operator-list parameter in the last position, so its
                    // parameter count only varies with sCondition1.
                    if (sOperator2.Length > 0)
                    {
                        lstWhereParam.Add(sOperator2);

                    }
                    else
                    {
                        lstWhereParam.Add("-1");
                    }
                    // Query 117 is built from every parameter gathered so far and then passed
                    // through FilterFields with the PF_CRITERIA_ID column name. It is always the
                    // last query in the list, so its table is the last table in oDs2.
                    lstSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MODBIZLOGIC, 117, lstWhereParam), "PF_CRITERIA_ID")); // SQL_117 = to get other rules other than Key word search

                    oDs2 = new DataSet();
                    // All queries run in a single GetData call. The code below reads the results
                    // by position: Tables[0] is the first query, Tables[1] the second, and
                    // Tables[2] exists only when the keyword query was added.
                    oDs2 = oDBMngr.GetData(lstSQLs, false);

                    // Placeholder only; each branch below replaces it with a sorted copy of the
                    // input rules.
                    lstPersonalFolderRule = new List<PersonalFolderRule>();
                    // The two branches follow the same steps but differ. This branch sorts
                    // operation-8 rules first, matches operation-11 rows on PROPERTY_ID, and reads
                    // SL_NO without skipping nulls. The else branch sorts operation-9 rules first,
                    // matches operation-11 rows on PRIMARY_PROPERTY_ID, and skips null SL_NO
                    // values.
                    if (iObjectType != -1)
                    {
                        // OrderByDescending on a bool puts true before false, and LINQ ordering is
                        // stable. Example: rules with operations 9, 8, 11, 8 become 8, 8, 9, 11.
                        // Because all operation-8 rules run before any operation-9 rule, SL_NO in
                        // Tables[0] is still uncleared when sequence numbers are computed.
                        lstPersonalFolderRule = oPersonalFolder.personalFolderRules.OrderByDescending(q => q.OPERATION_ID == 8).Select(e => e).ToList();

                        // iCount indexes the sorted list. It is also the source of PROCESS_ID for
                        // folders first created by this rule.
                        for (int iCount = 0; iCount < lstPersonalFolderRule.Count; iCount++)
                        {
                            // Each rule starts from 0, so a previous rule's sequence number is not
                            // carried into this rule's folders.
                            sqNo = 0;
                            // Rules without EXTENT_REQUIED are skipped entirely and add nothing to
                            // the result.
                            if (lstPersonalFolderRule[iCount].EXTENT_REQUIED)
                            {
                                // Operation 11 works like this. Find this rule's criterion row,
                                // normalise its value, find every Tables[0] row with the same
                                // property, operator, type and value, and attach an operation-11
                                // rule copy to each matching folder.
                                if (lstPersonalFolderRule[iCount].OPERATION_ID == 11)

                                {
                                    // The criterion row comes from Tables[1]. That table holds the
                                    // keyword query result when sCondition1 is non-empty, and the
                                    // query-117 result otherwise.
                                    oDrSingle = oDs2.Tables[1].Select("PF_CRITERIA_ID = " + lstPersonalFolderRule[iCount].PF_CRITERIA_ID); /**** select tables[1] tis will get all the data for keywrod search*/


                                    // If no criterion row has this PF_CRITERIA_ID, the rule adds
                                    // nothing.
                                    if (oDrSingle != null && oDrSingle.Length > 0)
                                    {

                                        oDsType = new DataSet();
                                        // Looks up DATA_TYPE for the row's PROPERTY_ID. The lookup
                                        // is repeated per rule, and the result decides whether the
                                        // value is reformatted.
                                        CSQLManager.MakeParm(ref oDsType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDrSingle[0]["PROPERTY_ID"].ToString());

                                        oDBMngr.GetFieldValue("OBJECT_PROPERTIES", "DATA_TYPE", ref iDataType, oDsType);

                                        // A DBNull value leaves sOperator as it was. The filter
                                        // below then tests PROPERTY_VALUE IS NULL and does not use
                                        // sOperator.
                                        if (oDrSingle[0]["PROPERTY_VALUE"] != DBNull.Value)
                                        {
                                            // Only DATA_TYPE 3 combined with PROPERTY_TYPE 1 goes
                                            // through Convert.ToDateTime. Every other combination
                                            // uses the stored text unchanged.
                                            if (iDataType == 3)
                                            {
                                                if (Convert.ToInt32(oDrSingle[0]["PROPERTY_TYPE"]) == 1)
                                                {
                                                    // Text containing the "<<Current Date>>" token is
                                                    // kept verbatim, because it would not parse as a
                                                    // date.
                                                    if (oDrSingle[0]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                                                    {
                                                        sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                    }
                                                    else
                                                    {
                                                        // Parses the stored value and rewrites it in the
                                                        // "yyyy/MM/dd" form. Matching rows in Tables[0] must
                                                        // hold exactly that text to be found. Unparseable
                                                        // text throws FormatException, which the outer catch
                                                        // turns into an error message and which ends the
                                                        // whole method.
                                                        sOperator = Convert.ToDateTime(oDrSingle[0]["PROPERTY_VALUE"]).ToString("yyyy/MM/dd");
                                                    }
                                                }
                                                else
                                                {
                                                    sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                }

                                            }
                                            else
                                            {
                                                sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                            }
                                        }

                                        // Builds a DataTable.Select expression. PROPERTY_ID,
                                        // OPERATOR and PROPERTY_TYPE are inserted unquoted, and
                                        // PROPERTY_VALUE is quoted after CompileSQL. Example:
                                        // PROPERTY_ID 12, OPERATOR 3, PROPERTY_TYPE 1 give
                                        // "PROPERTY_ID = 12 AND OPERATOR=3 AND PROPERTY_TYPE=1 AND
                                        // PROPERTY_VALUE " followed by either " IS NULL " or " =
                                        // '" plus the CompileSQL result plus "'".
                                        oDrOther = oDs2.Tables[0].Select("PROPERTY_ID = " + oDrSingle[0]["PROPERTY_ID"] + " AND OPERATOR=" + oDrSingle[0]["OPERATOR"] + " AND PROPERTY_TYPE=" + oDrSingle[0]["PROPERTY_TYPE"] + " AND PROPERTY_VALUE " + ((oDrSingle[0]["PROPERTY_VALUE"] == DBNull.Value) ? " IS NULL " : " = '" + oTools.CompileSQL(sOperator) + "'"));

                                        if (oDrOther != null && oDrOther.Length > 0)
                                        {
                                            // A folder can match several rows. Each matched row
                                            // appends another operation-11 copy carrying that
                                            // row's PF_CRITERIA_ID.
                                            for (int j = 0; j < oDrOther.Length; j++)
                                            {

                                                // Exists followed by SingleOrDefault relies on each
                                                // FOLDER_ID appearing at most once in
                                                // lstPersonalFolder. New entries are only added in
                                                // the else arm below, which keeps that true.
                                                if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])))
                                                {
                                                    oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])).SingleOrDefault();
                                                    if (oPersFldr != null)
                                                    {
                                                        // A folder that already has rules gets the copy
                                                        // appended. A null or empty rule list is replaced
                                                        // with a new single-item list.
                                                        if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // The copy takes PF_CRITERIA_ID from the matched
                                                            // Tables[0] row and everything else from the source
                                                            // rule. It sets no SL_NO or CONDITION fields.
                                                            oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }

                                                                    );
                                                        }
                                                        else
                                                        {
                                                            oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }
                                                          };
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // First match for this folder. PROCESS_ID records
                                                    // the 1-based position of the creating rule in the
                                                    // sorted list; for example, the third sorted rule
                                                    // gives 3. A later rule that matches the same folder
                                                    // does not change it.
                                                    lstPersonalFolder.Add(new PersonalFolder()
                                                    {
                                                        PROCESS_ID = iCount + 1,
                                                        personalFolderHeader = new PersonalFolderHeader()
                                                        {
                                                            FOLDER_ID = Convert.ToInt32(oDrOther[j]["FOLDER_ID"])
                                                        },
                                                        personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }


                                                        }
                                                    });
                                                }



                                            }
                                        }


                                    }


                                }
                                else if (lstPersonalFolderRule[iCount].OPERATION_ID == 8)

                                {

                                    // Operation 8 attaches a copy of the keyword rule to every
                                    // folder present in Tables[0], with a sequence number and
                                    // possibly a rewritten CONDITION1. The new List is immediately
                                    // replaced by the query result.
                                    liFolderIds = new List<Int32>();
                                    // Field<Int32> is read from FOLDER_ID. The operation-9 step
                                    // never clears that column, so cleared rows still contribute
                                    // their folder here.
                                    liFolderIds = oDs2.Tables[0].AsEnumerable().Select(p => Convert.ToInt32(p.Field<Int32>("FOLDER_ID"))).Distinct().ToList();

                                    // With no rows in Tables[0], the rule attaches nothing.
                                    if (liFolderIds != null && liFolderIds.Count > 0)
                                    {
                                        // Saved before the loop, because the normalisation below
                                        // can set the rule's CONDITION1 to null for one folder.
                                        sOperator1 = lstPersonalFolderRule[iCount].CONDITION1;
                                        PersonalFolder lstPerFldr = new PersonalFolder();
                                        for (int jCount = 0; jCount < liFolderIds.Count; jCount++)
                                        {
                                            // Restores the saved CONDITION1 when an earlier
                                            // folder's pass nulled it. Example: CONDITION1 "Or" is
                                            // nulled for the first folder. On the next folder it
                                            // becomes "Or" again before that folder is handled. A
                                            // value already rewritten to "And" is not null and is
                                            // kept.
                                            if (!String.IsNullOrEmpty(sOperator1))
                                            {
                                                if (lstPersonalFolderRule[iCount].CONDITION1 == null)
                                                {
                                                    lstPersonalFolderRule[iCount].CONDITION1 = sOperator1;
                                                }
                                            }

                                            // Null when this folder has not yet been added by an
                                            // earlier rule. That case takes the else arm further
                                            // down.
                                            lstPerFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]).SingleOrDefault();
                                            // The count of this folder's rows is used later: a
                                            // folder with rows, combined with an empty last table,
                                            // causes the rewrite to "And" or "And Not".
                                            irowCountOther = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount]).Select(p => p.Field<Int32?>("SL_NO")).Count();

                                            if (lstPerFldr != null)
                                            {
                                                // Always true whenever lstPerFldr was found, because
                                                // it came from this list.
                                                if (lstPersonalFolder != null && lstPersonalFolder.Count() > 0)
                                                {
                                                    // If the folder already carries an operation-8 copy
                                                    // from an earlier rule, numbering continues after it
                                                    // instead of starting from the table.
                                                    if (lstPerFldr.personalFolderRules.Exists(o => o.OPERATION_ID == 8))
                                                    {
                                                        if (lstPerFldr != null && lstPerFldr.personalFolderRules != null && lstPerFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // Example: existing operation-8 copies with SL_NO 1
                                                            // and 2 give sqNo 3. The Exists check guarantees Max
                                                            // has at least one value, so it does not throw on an
                                                            // empty sequence.
                                                            sqNo = lstPerFldr.personalFolderRules.Where(p => p.OPERATION_ID == 8).Select(p => Convert.ToInt32(p.SL_NO)).Max() + 1;
                                                        }
                                                    }
                                                    else
                                                    {


                                                        // Always true here, because liFolderIds was
                                                        // non-empty and came from these rows. The nested
                                                        // choice depends on whether the folder carries an
                                                        // operation-9 copy with a CONDITION1.
                                                        if (oDs2.Tables[0].Rows.Count > 0)
                                                        {
                                                            // Collects distinct CONDITION1 values of the
                                                            // folder's operation-9 copies. A non-empty result
                                                            // switches numbering from this folder's rows to all
                                                            // rows in the table.
                                                            String[] array = lstPerFldr.personalFolderRules.Where(p => p.OPERATION_ID == 9 && p.CONDITION1 != null).Select(o => o.CONDITION1).Distinct().ToArray();
                                                            if (array.Length > 0)

                                                            {
                                                                // Takes SL_NO from every row of Tables[0], across
                                                                // all folders. Field<Int32> throws on DBNull; in
                                                                // this branch no operation-9 rule has run yet, so
                                                                // SL_NO has not been cleared by that step.
                                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Select(o => o.Field<Int32>("SL_NO")).ToList();

                                                                if (lstInt != null && lstInt.Count > 0)
                                                                {
                                                                    // Example: table SL_NO values 1, 4 and 2 give sqNo
                                                                    // 5, whichever folder they belong to.
                                                                    sqNo = lstInt.Max() + 1;
                                                                }
                                                                else
                                                                {
                                                                    // Normalises CONDITION1 when there is no sequence
                                                                    // number to continue from. "And Not" becomes upper
                                                                    // case with spaces removed, "ANDNOT", and maps to
                                                                    // "Not", as do "or not" and "NOT". Anything else,
                                                                    // such as "And", becomes null. A null or empty value
                                                                    // is left alone.
                                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                                    {
                                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                                        }
                                                                    }

                                                                    // The first keyword rule for this folder gets
                                                                    // sequence number 1.
                                                                    sqNo = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Numbering is limited to this folder's rows.
                                                                // Example: the folder's rows have SL_NO 2 and 3, so
                                                                // sqNo is 4.
                                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount]).Select(o => o.Field<Int32>("SL_NO")).ToList();
                                                                if (lstInt != null && lstInt.Count > 0)
                                                                {
                                                                    sqNo = lstInt.Max() + 1;
                                                                }
                                                                else
                                                                {
                                                                    // Same mapping as the other CONDITION1
                                                                    // normalisation: any NOT form becomes "Not", any
                                                                    // other non-empty value becomes null, and the change
                                                                    // is made on the caller's rule object.
                                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                                    {
                                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                                        }
                                                                    }


                                                                    // No SL_NO rows for this folder, so numbering starts
                                                                    // at 1.
                                                                    sqNo = 1;
                                                                }

                                                            }

                                                        }

                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // Folder not yet in the result. Numbering follows
                                                // this folder's rows in Tables[0], read with
                                                // Field<Int32>, which throws if an SL_NO is DBNull.
                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount]).Select(o => o.Field<Int32>("SL_NO")).ToList();
                                                if (lstInt != null && lstInt.Count > 0)
                                                {
                                                    // Example: this folder's rows carry SL_NO 1 and 2,
                                                    // so the attached copy gets 3.
                                                    sqNo = lstInt.Max() + 1;
                                                }
                                                else
                                                {
                                                    // Same CONDITION1 mapping, applied only when the
                                                    // folder has no SL_NO rows.
                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                    {
                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                        }
                                                    }
                                                    // No numbered rows exist for this folder, so
                                                    // numbering starts at 1.
                                                    sqNo = 1;
                                                }


                                            }


                                            // With three queries the last table is Tables[2]; with
                                            // two it is Tables[1]. Either way the count taken is
                                            // the row count of the query-117 result.
                                            if (sCondition1.Length > 0)
                                            {
                                                iRowCOuntKeyword = oDs2.Tables[2].Rows.Count;
                                            }
                                            else
                                            {
                                                iRowCOuntKeyword = oDs2.Tables[1].Rows.Count;
                                            }
                                            // When the last table is empty but this folder has
                                            // rows, CONDITION1 is adjusted. "Not"
                                            // (space-insensitive) becomes "And Not", a null or
                                            // empty value becomes "And", and any other value is
                                            // kept. Example: "Not" set by the normalisation above
                                            // ends as "And Not".
                                            if (iRowCOuntKeyword == 0)
                                            {
                                                if (irowCountOther > 0)
                                                {

                                                    // The change is written to the caller's rule object,
                                                    // so it carries into the next folder's pass. Only a
                                                    // null value there is restored from sOperator1.
                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                    {
                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("NOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "And Not";
                                                        }
                                                    }


                                                    else
                                                    {
                                                        lstPersonalFolderRule[iCount].CONDITION1 = "And";
                                                    }

                                                }
                                            }




                                            // Attaches the operation-8 copy using the same
                                            // lookup-or-create pattern as operation 11, which
                                            // keeps FOLDER_ID unique in the list.
                                            if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]))
                                            {
                                                oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]).SingleOrDefault();
                                                if (oPersFldr != null)
                                                {
                                                    if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                    {
                                                        // The copy carries CONDITION1, CONDITION2 and
                                                        // CONDITION3 as they stand after the rewrites above,
                                                        // with SL_NO set to the computed sqNo.
                                                        // PF_CRITERIA_ID is not set.
                                                        oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE


                                                        });
                                                    }
                                                    else
                                                    {
                                                        // A folder whose rule list is null or empty gets a
                                                        // new list containing only this copy.
                                                        oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                    {
                                                        new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE
                                                        }
                                                    };
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // New folder entry, with PROCESS_ID taken from the
                                                // 1-based position of this rule and the computed
                                                // sequence number on its single rule copy.
                                                lstPersonalFolder.Add(new PersonalFolder()
                                                {
                                                    PROCESS_ID = iCount + 1,
                                                    personalFolderHeader = new PersonalFolderHeader()
                                                    {
                                                        FOLDER_ID = liFolderIds[jCount]
                                                    },
                                                    personalFolderRules = new List<PersonalFolderRule>()
                                                    {
                                                        new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE
                                                        }
                                                    }
                                                });
                                            }
                                        }

                                    }
                                }

                                else if (lstPersonalFolderRule[iCount].OPERATION_ID == 9)

                                {
                                    // Operation 9 works like this. Find the criterion row, match
                                    // Tables[0] rows on property, operator, type and value, attach
                                    // a bare operation-9 copy to each folder, and clear the
                                    // matched row's criterion fields.
                                    oDrSingle = oDs2.Tables[1].Select("PF_CRITERIA_ID = " + lstPersonalFolderRule[iCount].PF_CRITERIA_ID); /**** select tables[1] tis will get all the data for keywrod search*/


                                    // Without a criterion row for this PF_CRITERIA_ID, nothing is
                                    // attached and no Tables[0] row is cleared.
                                    if (oDrSingle != null && oDrSingle.Length > 0)
                                    {

                                        oDsType = new DataSet();
                                        CSQLManager.MakeParm(ref oDsType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDrSingle[0]["PROPERTY_ID"].ToString());

                                        // DATA_TYPE is fetched again for this property. The
                                        // value-normalisation steps are the same as for operation
                                        // 11.
                                        oDBMngr.GetFieldValue("OBJECT_PROPERTIES", "DATA_TYPE", ref iDataType, oDsType);

                                        // DBNull leaves sOperator unchanged, and the filter below
                                        // uses IS NULL for this row.
                                        if (oDrSingle[0]["PROPERTY_VALUE"] != DBNull.Value)
                                        {
                                            if (iDataType == 3)
                                            {
                                                if (Convert.ToInt32(oDrSingle[0]["PROPERTY_TYPE"]) == 1)
                                                {
                                                    if (oDrSingle[0]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                                                    {
                                                        sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                    }
                                                    else
                                                    {
                                                        // Same "yyyy/MM/dd" reformatting. A value that does
                                                        // not parse throws, which ends the loop through the
                                                        // outer catch.
                                                        sOperator = Convert.ToDateTime(oDrSingle[0]["PROPERTY_VALUE"]).ToString("yyyy/MM/dd");
                                                    }
                                                }
                                                else
                                                {
                                                    sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                }

                                            }
                                            else
                                            {
                                                sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                            }
                                        }

                                        // Rows already cleared by an earlier operation-9 rule have
                                        // a null PROPERTY_ID, so they fail the equality test and
                                        // are not matched again.
                                        oDrOther = oDs2.Tables[0].Select("PROPERTY_ID = " + oDrSingle[0]["PROPERTY_ID"] + " AND OPERATOR=" + oDrSingle[0]["OPERATOR"] + " AND PROPERTY_TYPE=" + oDrSingle[0]["PROPERTY_TYPE"] + " AND PROPERTY_VALUE " + ((oDrSingle[0]["PROPERTY_VALUE"] == DBNull.Value) ? " IS NULL " : " = '" + oTools.CompileSQL(sOperator) + "'"));

                                        if (oDrOther != null && oDrOther.Length > 0)
                                        {
                                            for (int j = 0; j < oDrOther.Length; j++)
                                            {

                                                // Same lookup-or-create pattern; each matched row
                                                // adds one copy to its folder.
                                                if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])))
                                                {
                                                    oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])).SingleOrDefault();
                                                    if (oPersFldr != null)
                                                    {
                                                        if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // Operation-9 copies carry only OPERATION_ID and
                                                            // PF_CRITERIA_ID. Property fields, conditions and
                                                            // SL_NO are left at their defaults.
                                                            oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),

                                                            }

                                                                    );
                                                        }
                                                        else
                                                        {
                                                            oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"])

                                                            }
                                                          };
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // New folder entry for a folder first matched by an
                                                    // operation-9 rule. PROCESS_ID is taken from the
                                                    // rule's position.
                                                    lstPersonalFolder.Add(new PersonalFolder()
                                                    {
                                                        PROCESS_ID = iCount + 1,
                                                        personalFolderHeader = new PersonalFolderHeader()
                                                        {
                                                            FOLDER_ID = Convert.ToInt32(oDrOther[j]["FOLDER_ID"])
                                                        },
                                                        personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"])


                                                            }


                                                        }
                                                    });
                                                }


                                                // Finds the matched row again by PF_CRITERIA_ID.
                                                // Only the first row with that criterion is cleared.
                                                oDr = oDs2.Tables[0].Select("PF_CRITERIA_ID = " + Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]));
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    // Clearing these columns stops the row from matching
                                                    // later property filters. It also removes its SL_NO
                                                    // from later numbering. In the else branch this is
                                                    // why SL_NO reads there skip nulls.
                                                    oDr[0]["OPERATOR"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_TYPE"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_VALUE"] = DBNull.Value;
                                                    oDr[0]["SL_NO"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_ID"] = DBNull.Value;
                                                    // Commits the edits, so the cleared values stay in
                                                    // oDs2 for every later rule in this call.
                                                    oDs2.AcceptChanges();
                                                }

                                            }
                                        }


                                    }
                                }

                            }

                        }

                    }
                    else
                    {

                        // Here operation-9 rules are sorted first, so their clearing of Tables[0]
                        // finishes before any operation-8 numbering. The SL_NO reads in this
                        // branch therefore filter out nulls.
                        lstPersonalFolderRule = oPersonalFolder.personalFolderRules.OrderByDescending(q => q.OPERATION_ID == 9).Select(e => e).ToList();

                        // Same per-rule loop as the other branch, over the rules in
                        // operation-9-first order.
                        for (int iCount = 0; iCount < lstPersonalFolderRule.Count; iCount++)
                        {
                            sqNo = 0;

                            // Rules without EXTENT_REQUIED add nothing in this branch either.
                            if (lstPersonalFolderRule[iCount].EXTENT_REQUIED)
                            {

                                if (lstPersonalFolderRule[iCount].OPERATION_ID == 11)

                                {
                                    // The criterion row again comes from Tables[1], whose meaning
                                    // depends on whether the keyword query was added.
                                    oDrSingle = oDs2.Tables[1].Select("PF_CRITERIA_ID = " + lstPersonalFolderRule[iCount].PF_CRITERIA_ID); /**** select tables[1] tis will get all the data for keywrod search*/


                                    if (oDrSingle != null && oDrSingle.Length > 0)
                                    {

                                        oDsType = new DataSet();
                                        CSQLManager.MakeParm(ref oDsType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDrSingle[0]["PROPERTY_ID"].ToString());

                                        // Per-rule DATA_TYPE lookup; this value and PROPERTY_TYPE
                                        // decide whether the value is reformatted as a date.
                                        oDBMngr.GetFieldValue("OBJECT_PROPERTIES", "DATA_TYPE", ref iDataType, oDsType);

                                        if (oDrSingle[0]["PROPERTY_VALUE"] != DBNull.Value)
                                        {
                                            if (iDataType == 3)
                                            {
                                                if (Convert.ToInt32(oDrSingle[0]["PROPERTY_TYPE"]) == 1)
                                                {
                                                    if (oDrSingle[0]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                                                    {
                                                        sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                    }
                                                    else
                                                    {
                                                        // Reformats the value to "yyyy/MM/dd" so that it is
                                                        // compared as that exact text. A parse failure ends
                                                        // processing through the catch.
                                                        sOperator = Convert.ToDateTime(oDrSingle[0]["PROPERTY_VALUE"]).ToString("yyyy/MM/dd");
                                                    }
                                                }

                                                else
                                                {
                                                    sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                }

                                            }
                                            else
                                            {
                                                sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                            }
                                        }

                                        // This branch matches PRIMARY_PROPERTY_ID against the
                                        // criterion's PROPERTY_ID, while operator, type and value
                                        // are compared as in the other branch. Rows cleared by
                                        // earlier operation-9 rules have null OPERATOR,
                                        // PROPERTY_TYPE and PROPERTY_VALUE, so their equality
                                        // tests fail.
                                        oDrOther = oDs2.Tables[0].Select("PRIMARY_PROPERTY_ID = " + oDrSingle[0]["PROPERTY_ID"] + " AND OPERATOR=" + oDrSingle[0]["OPERATOR"] + " AND PROPERTY_TYPE=" + oDrSingle[0]["PROPERTY_TYPE"] + " AND PROPERTY_VALUE " + ((oDrSingle[0]["PROPERTY_VALUE"] == DBNull.Value) ? " IS NULL " : " = '" + oTools.CompileSQL(sOperator) + "'"));

                                        if (oDrOther != null && oDrOther.Length > 0)
                                        {
                                            for (int j = 0; j < oDrOther.Length; j++)
                                            {

                                                if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])))
                                                {
                                                    oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])).SingleOrDefault();
                                                    if (oPersFldr != null)
                                                    {
                                                        if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // Unlike the other branch, PROPERTY_ID is copied
                                                            // from the matched row instead of from the source
                                                            // rule. Each copy therefore names the property that
                                                            // matched.
                                                            oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = Convert.ToInt32(oDrOther[j]["PROPERTY_ID"]),
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }

                                                                    );
                                                        }
                                                        else
                                                        {
                                                            // Replaces a null or empty rule list with a
                                                            // single-item list containing this copy.
                                                            oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = Convert.ToInt32(oDrOther[j]["PROPERTY_ID"]),
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }
                                                          };
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // First match for this folder. The entry takes its
                                                    // PROCESS_ID from this rule's position in the
                                                    // operation-9-first order.
                                                    lstPersonalFolder.Add(new PersonalFolder()
                                                    {
                                                        PROCESS_ID = iCount + 1,
                                                        personalFolderHeader = new PersonalFolderHeader()
                                                        {
                                                            FOLDER_ID = Convert.ToInt32(oDrOther[j]["FOLDER_ID"])
                                                        },
                                                        personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 11,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),
                                                                PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                                OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                                PROPERTY_ID = Convert.ToInt32(oDrOther[j]["PROPERTY_ID"]),
                                                                PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE,
                                                                PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE

                                                            }


                                                        }
                                                    });
                                                }



                                            }
                                        }


                                    }


                                }
                                else if (lstPersonalFolderRule[iCount].OPERATION_ID == 8)

                                {

                                    liFolderIds = new List<Int32>();
                                    // FOLDER_ID is never cleared, so folders whose rows were
                                    // cleared by operation 9 still appear here and receive an
                                    // operation-8 copy.
                                    liFolderIds = oDs2.Tables[0].AsEnumerable().Select(p => Convert.ToInt32(p.Field<Int32>("FOLDER_ID"))).Distinct().ToList();

                                    if (liFolderIds != null && liFolderIds.Count > 0)
                                    {
                                        // Saved so that a CONDITION1 nulled for one folder is
                                        // restored for the next.
                                        sOperator1 = lstPersonalFolderRule[iCount].CONDITION1;
                                        PersonalFolder lstPerFldr = new PersonalFolder();
                                        for (int jCount = 0; jCount < liFolderIds.Count; jCount++)
                                        {
                                            if (!String.IsNullOrEmpty(sOperator1))
                                            {
                                                if (lstPersonalFolderRule[iCount].CONDITION1 == null)
                                                {
                                                    lstPersonalFolderRule[iCount].CONDITION1 = sOperator1;
                                                }
                                            }

                                            lstPerFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]).SingleOrDefault();

                                            // Rows with a cleared SL_NO still count, because the
                                            // projection is to Int32?.
                                            irowCountOther = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount]).Select(p => p.Field<Int32?>("SL_NO")).Count();



                                            if (lstPerFldr != null)
                                            {
                                                if (lstPersonalFolder != null && lstPersonalFolder.Count() > 0)
                                                {
                                                    // An existing operation-8 copy on this folder means
                                                    // numbering continues from those copies.
                                                    if (lstPerFldr.personalFolderRules.Exists(o => o.OPERATION_ID == 8))
                                                    {
                                                        if (lstPerFldr != null && lstPerFldr.personalFolderRules != null && lstPerFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // The Exists check above ensures Max has at least
                                                            // one value. Example: copies numbered 1 and 3 give
                                                            // 4.
                                                            sqNo = lstPerFldr.personalFolderRules.Where(p => p.OPERATION_ID == 8).Select(p => Convert.ToInt32(p.SL_NO)).Max() + 1;
                                                        }
                                                    }
                                                    else
                                                    {

                                                        if (oDs2.Tables[0].Rows.Count > 0)
                                                        {


                                                            // In this branch the folder's copies are checked for
                                                            // OPERATION_ID 1 with a non-null CONDITION1. A
                                                            // non-empty result switches numbering to all rows of
                                                            // the table.
                                                            String[] array = lstPerFldr.personalFolderRules.Where(p => p.OPERATION_ID == 1 && p.CONDITION1 != null).Select(o => o.CONDITION1).Distinct().ToArray();
                                                            if (array.Length > 0)

                                                            {
                                                                // Skips null SL_NO values, which the operation-9
                                                                // step leaves on the rows it clears. Field<Int32>
                                                                // would throw on those. If every row was cleared the
                                                                // list is empty, and numbering restarts at 1.
                                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Where(row => !row.IsNull("SL_NO")).Select(o => o.Field<Int32>("SL_NO")).ToList();

                                                                if (lstInt != null && lstInt.Count > 0)
                                                                {
                                                                    sqNo = lstInt.Max() + 1;
                                                                }
                                                                else
                                                                {
                                                                    // Same CONDITION1 mapping: any NOT form becomes
                                                                    // "Not", any other non-empty value becomes null.
                                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                                    {
                                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                                        }
                                                                    }
                                                                    sqNo = 1;
                                                                }

                                                            }
                                                            else
                                                            {

                                                                // Same per-folder numbering, restricted to rows that
                                                                // still have an SL_NO. Example: the folder's rows
                                                                // have SL_NO 2, null and 5, so sqNo is 6.
                                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount] && !row.IsNull("SL_NO")).Select(o => o.Field<Int32>("SL_NO")).ToList();
                                                                if (lstInt != null && lstInt.Count > 0)
                                                                {
                                                                    sqNo = lstInt.Max() + 1;
                                                                }
                                                                else
                                                                {
                                                                    // Applied only when the folder has no numbered rows
                                                                    // left, for example when operation 9 cleared all of
                                                                    // them.
                                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                                    {
                                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                                        }
                                                                        else
                                                                        {
                                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                                        }
                                                                    }

                                                                    sqNo = 1;
                                                                }

                                                            }

                                                        }

                                                    }
                                                }
                                            }
                                            else
                                            {

                                                // Folder not yet in the result. Numbering uses its
                                                // rows that still have an SL_NO, and defaults to 1
                                                // when there are none.
                                                List<Int32> lstInt = oDs2.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("FOLDER_ID") == liFolderIds[jCount] && !row.IsNull("SL_NO")).Select(o => o.Field<Int32>("SL_NO")).ToList();
                                                if (lstInt != null && lstInt.Count > 0)
                                                {
                                                    sqNo = lstInt.Max() + 1;
                                                }
                                                else
                                                {
                                                    // Same CONDITION1 mapping as the other fallbacks,
                                                    // changed on the caller's rule object.
                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                    {
                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ANDNOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("ORNOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Equals("NOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "Not";
                                                        }
                                                        else
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = null;
                                                        }
                                                    }

                                                    sqNo = 1;
                                                }
                                            }
                                            // Chooses the last table in oDs2, whose row count
                                            // decides the "And"/"And Not" rewrite.
                                            if (sCondition1.Length > 0)
                                            {
                                                iRowCOuntKeyword = oDs2.Tables[2].Rows.Count;
                                            }
                                            else
                                            {
                                                iRowCOuntKeyword = oDs2.Tables[1].Rows.Count;
                                            }
                                            // An empty last table plus at least one row for this
                                            // folder turns "Not" into "And Not" and a missing
                                            // condition into "And".
                                            if (iRowCOuntKeyword == 0)
                                            {
                                                if (irowCountOther > 0)
                                                {

                                                    if (!String.IsNullOrEmpty(lstPersonalFolderRule[iCount].CONDITION1))
                                                    {
                                                        if (lstPersonalFolderRule[iCount].CONDITION1.ToUpper().Replace(" ", String.Empty).Equals("NOT"))
                                                        {
                                                            lstPersonalFolderRule[iCount].CONDITION1 = "And Not";
                                                        }
                                                    }


                                                    else
                                                    {
                                                        lstPersonalFolderRule[iCount].CONDITION1 = "And";
                                                    }

                                                }
                                            }




                                            // Attaches the operation-8 copy, appending to an
                                            // existing folder or creating a new one, so each
                                            // FOLDER_ID stays unique.
                                            if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]))
                                            {
                                                oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == liFolderIds[jCount]).SingleOrDefault();
                                                if (oPersFldr != null)
                                                {
                                                    if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                    {
                                                        // The copy takes the source rule's conditions after
                                                        // any rewrite, its property fields, and the computed
                                                        // SL_NO.
                                                        oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE


                                                        });
                                                    }
                                                    else
                                                    {
                                                        oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                    {
                                                        new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE
                                                        }
                                                    };
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // New folder entry with PROCESS_ID taken from this
                                                // rule's position and a single operation-8 copy.
                                                lstPersonalFolder.Add(new PersonalFolder()
                                                {
                                                    PROCESS_ID = iCount + 1,
                                                    personalFolderHeader = new PersonalFolderHeader()
                                                    {
                                                        FOLDER_ID = liFolderIds[jCount]
                                                    },
                                                    personalFolderRules = new List<PersonalFolderRule>()
                                                    {
                                                        new PersonalFolderRule()
                                                        {
                                                            OPERATION_ID = 8,
                                                            CONDITION1 = lstPersonalFolderRule[iCount].CONDITION1,
                                                            CONDITION2 = lstPersonalFolderRule[iCount].CONDITION2,
                                                            CONDITION3 = lstPersonalFolderRule[iCount].CONDITION3,
                                                            OPERATOR = lstPersonalFolderRule[iCount].OPERATOR,
                                                            PROPERTY_ID = lstPersonalFolderRule[iCount].PROPERTY_ID,
                                                            PROPERTY_TYPE = lstPersonalFolderRule[iCount].PROPERTY_TYPE,
                                                            PROPERTY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_VALUE,
                                                            SL_NO = sqNo,
                                                            PROPERTY_KEY_VALUE = lstPersonalFolderRule[iCount].PROPERTY_KEY_VALUE
                                                        }
                                                    }
                                                });
                                            }
                                        }

                                    }
                                }

                                else if (lstPersonalFolderRule[iCount].OPERATION_ID == 9)

                                {
                                    // This branch's operation-9 step reads its criterion row from
                                    // Tables[1] in the same way as the other branch.
                                    oDrSingle = oDs2.Tables[1].Select("PF_CRITERIA_ID = " + lstPersonalFolderRule[iCount].PF_CRITERIA_ID); /**** select tables[1] tis will get all the data for keywrod search*/


                                    if (oDrSingle != null && oDrSingle.Length > 0)
                                    {

                                        oDsType = new DataSet();
                                        CSQLManager.MakeParm(ref oDsType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDrSingle[0]["PROPERTY_ID"].ToString());

                                        // DATA_TYPE lookup for the criterion's property, which
                                        // controls date reformatting of the value.
                                        oDBMngr.GetFieldValue("OBJECT_PROPERTIES", "DATA_TYPE", ref iDataType, oDsType);

                                        if (oDrSingle[0]["PROPERTY_VALUE"] != DBNull.Value)
                                        {
                                            if (iDataType == 3)
                                            {
                                                if (Convert.ToInt32(oDrSingle[0]["PROPERTY_TYPE"]) == 1)
                                                {
                                                    if (oDrSingle[0]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                                                    {
                                                        sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                    }
                                                    else
                                                    {
                                                        sOperator = Convert.ToDateTime(oDrSingle[0]["PROPERTY_VALUE"]).ToString("yyyy/MM/dd");
                                                    }
                                                }
                                                else
                                                {
                                                    sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                                }

                                            }
                                            else
                                            {
                                                sOperator = oDrSingle[0]["PROPERTY_VALUE"].ToString();
                                            }
                                        }

                                        // Unlike this branch's operation-11 step, this filter
                                        // matches on PROPERTY_ID and not on PRIMARY_PROPERTY_ID.
                                        oDrOther = oDs2.Tables[0].Select("PROPERTY_ID = " + oDrSingle[0]["PROPERTY_ID"] + " AND OPERATOR=" + oDrSingle[0]["OPERATOR"] + " AND PROPERTY_TYPE=" + oDrSingle[0]["PROPERTY_TYPE"] + " AND PROPERTY_VALUE " + ((oDrSingle[0]["PROPERTY_VALUE"] == DBNull.Value) ? " IS NULL " : " = '" + oTools.CompileSQL(sOperator) + "'"));

                                        if (oDrOther != null && oDrOther.Length > 0)
                                        {
                                            for (int j = 0; j < oDrOther.Length; j++)
                                            {

                                                if (lstPersonalFolder.Exists(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])))
                                                {
                                                    oPersFldr = lstPersonalFolder.Where(o => o.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrOther[j]["FOLDER_ID"])).SingleOrDefault();
                                                    if (oPersFldr != null)
                                                    {
                                                        if (oPersFldr.personalFolderRules != null && oPersFldr.personalFolderRules.Count > 0)
                                                        {
                                                            // Bare copy with only OPERATION_ID and
                                                            // PF_CRITERIA_ID, the same as in the other branch.
                                                            oPersFldr.personalFolderRules.Add(new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]),

                                                            }

                                                                    );
                                                        }
                                                        else
                                                        {
                                                            oPersFldr.personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"])

                                                            }
                                                          };
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // New folder entry for a folder first matched here,
                                                    // holding one bare operation-9 copy.
                                                    lstPersonalFolder.Add(new PersonalFolder()
                                                    {
                                                        PROCESS_ID = iCount + 1,
                                                        personalFolderHeader = new PersonalFolderHeader()
                                                        {
                                                            FOLDER_ID = Convert.ToInt32(oDrOther[j]["FOLDER_ID"])
                                                        },
                                                        personalFolderRules = new List<PersonalFolderRule>()
                                                        {
                                                            new PersonalFolderRule()
                                                            {
                                                                OPERATION_ID = 9,
                                                                PF_CRITERIA_ID = Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"])


                                                            }


                                                        }
                                                    });
                                                }


                                                // Clears the first Tables[0] row with this
                                                // criterion. Because operation-9 rules run first in
                                                // this branch, every later operation-8 and
                                                // operation-11 rule sees these nulls.
                                                oDr = oDs2.Tables[0].Select("PF_CRITERIA_ID = " + Convert.ToInt32(oDrOther[j]["PF_CRITERIA_ID"]));
                                                if (oDr != null && oDr.Length > 0)
                                                {
                                                    oDr[0]["OPERATOR"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_TYPE"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_VALUE"] = DBNull.Value;
                                                    oDr[0]["SL_NO"] = DBNull.Value;
                                                    oDr[0]["PROPERTY_ID"] = DBNull.Value;
                                                    // Commits the cleared values, so later
                                                    // DataTable.Select calls and SL_NO reads in this
                                                    // call see them.
                                                    oDs2.AcceptChanges();
                                                }


                                            }
                                        }

                                    }
                                }
                            }

                        }


                    }

                }

            }

            catch (Exception oEx)
            {
                // Any failure, such as a date parse error or a DBNull read through Field<Int32>,
                // is reported as a message on moBaton with the exception text as its argument. The
                // method then returns normally.
                lstRetCols = new List<String>();
                lstRetCols.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MODBIZLOGIC,
                                                                    1,
                                                                    lstRetCols
                                                                    , CEnumerator.MessageType.Error
                                                                ));

            }
            finally
            {
                // Always records method exit, whether the try block finished or threw.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                oDBMngr = null;
                lstSQLs = null;
                lstRetCols = null;
                lstWhereParam = null;
                oDs2 = null;
            }
            // Returns the folders collected so far. This is an empty list when there were no rules
            // or the input was null, and a partial list when an exception stopped processing
            // midway.
            return lstPersonalFolder;
        }

    }

}
