/*
 * Turns rows of in-memory preference DataTables into lists of strings for the CProjects partial
 * class. Each FromPrefsMemory method narrows its table with a DataTable.Select filter, converts
 * each matching row into one string, collects the strings in order and logs each through
 * stackSandbox.AddToSandbox at level 1. The paired FromExternalStorage methods return null, except
 * the product-line one, which returns an empty list. GetProductLineFromPrefsMemory also passes its
 * selected IDs to SQLBank_WF.GetProductLineScope for modes 1 and 8 and appends the
 * ORD_LINE_ITEM_ID values that come back.
 */
using PelvaNix;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Security.AccessControl;

using System.Web;

namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Returns null rather than an empty list, so a caller that iterates the result without a
        /// null check throws a NullReferenceException.
        /// </summary>
        public List<string> GetLeadDisciplineCodeListFromExternalStorage()
        {
            return null;
        }
        public List<string> GetLeadDisciplineCodeListFromPrefsMemory(DataTable DT_ASSIGNED_LEAD_PREFS)
        {
            List<string> leadptIDs = new List<string>();
            // The filter uses "or", so a row with only one of the two columns set still yields a
            // fragment. Field<string> gives null for DBNull, and string concatenation turns that
            // null into empty text between the markers.
            var UF_RAD_ASSIGNED_LEAD_PREFS = DT_ASSIGNED_LEAD_PREFS.Select("LOGIN_NAME is not null or DISCIPLINE_CODE  is not null");
            string strLEADptIDs;
            stackSandbox.AddToSandbox("Formation of Lead string to be added to existing list", 1);
            foreach (DataRow group in UF_RAD_ASSIGNED_LEAD_PREFS)
            {
                // Each row becomes one parenthesised fragment holding the login name and
                // discipline code, each wrapped in the marker text. For example, "abc" and "D1"
                // put abc and D1 inside their markers. The list keeps the order of the rows that
                // Select returns.
                strLEADptIDs = "(LOGIN_NAME=" + "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<string>(group, "LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + "AND DISCIPLINE_CODE=" + "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<string>(group, "DISCIPLINE_CODE") + "*_NCS_SINGLE_QUOTES_*" + ")";
                leadptIDs.Add(strLEADptIDs);
                stackSandbox.AddToSandbox("pt_wf_py_added_leads:: " + strLEADptIDs, 1);
            }
            return leadptIDs;
        }


        public List<string> GetLeadTaskIDsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetLeadTaskIDsFromPrefsMemory(DataTable DT_ASSIGNED_LEAD_PREFS)
        {
            List<string> leadptIDs = new List<string>();
            // Field<int> throws if OBJECT_ID is DBNull, so every row that matches this filter
            // needs an integer OBJECT_ID.
            var UF_RAD_ASSIGNED_LEAD_PREFS = DT_ASSIGNED_LEAD_PREFS.Select("OBJECT_TYPE = 2");
            string strLEADptIDs;
            stackSandbox.AddToSandbox("Formation of Lead string to be added to existing list", 1);
            foreach (DataRow group in UF_RAD_ASSIGNED_LEAD_PREFS)
            {
                // The rows here already match the Select filter, so this string comparison ("2"
                // against "2") passes for every row.
                if (Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_TYPE")).Equals(Convert.ToString(2)) == true)
                {
                    // The ID is added as a plain decimal string with no markers, for example 105
                    // becomes "105".
                    strLEADptIDs = Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_ID"));
                    leadptIDs.Add(strLEADptIDs);
                    stackSandbox.AddToSandbox("pt_wf_py_added_leads_task_id:: " + strLEADptIDs, 1);
                }
            }

            return leadptIDs;
        }

        public List<string> GetGeoLeadsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetGeoLeadsFromPrefsMemory(DataTable DT_ASSIGNED_GEOS_PREFS)
        {
            List<string> PT_WF_PY_GEO_LEAD_IDs = new List<string>();
            // Uses the same pattern as the task IDs but with OBJECT_TYPE 8. The inner test again
            // passes for every selected row.
            var UF_RAD_ASSIGNED_GEOS_PREFS = DT_ASSIGNED_GEOS_PREFS.Select("OBJECT_TYPE = 8");
            string strGEOptIDs;
            stackSandbox.AddToSandbox("Formation of GEO string to be added to existing geo results", 1);
            foreach (DataRow group in UF_RAD_ASSIGNED_GEOS_PREFS)
            {
                if (Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_TYPE")).Equals(Convert.ToString(8)) == true)
                {
                    strGEOptIDs = Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_ID"));
                    PT_WF_PY_GEO_LEAD_IDs.Add(strGEOptIDs);
                    stackSandbox.AddToSandbox("pt_wf_py_added_leads_task_id:: " + strGEOptIDs, 1);
                }
            }
            return PT_WF_PY_GEO_LEAD_IDs;
        }


        public List<string> GetCompletedByBIEsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetCompletedByBIEsFromPrefsMemory(DataTable DT_ASSIGNED_COMPLETED_BY_PREFS)
        {
            List<string> PT_WF_PY_COMPLETED_BY_BIEs = new List<string>();
            // Selects the same rows as GetCompletedByBIEsIDsFromPrefsMemory but returns the values
            // wrapped in markers instead of raw.
            var UF_RAD_COMPLETED_BY_PREFS = DT_ASSIGNED_COMPLETED_BY_PREFS.Select("OBJECT_TYPE = 9");
            string strCOMPLETEDBYptIDs;
            stackSandbox.AddToSandbox("Formation of COMPLETED BY string to be added to existing results", 1);
            foreach (DataRow group in UF_RAD_COMPLETED_BY_PREFS)
            {
                if (Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_TYPE")).Equals(Convert.ToString(9)) == true)
                {
                    // A null COMPLETED_BY produces the two markers with nothing between them, not
                    // a null entry.
                    strCOMPLETEDBYptIDs = "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<string>(group, "COMPLETED_BY") + "*_NCS_SINGLE_QUOTES_*";
                    PT_WF_PY_COMPLETED_BY_BIEs.Add(strCOMPLETEDBYptIDs);
                    stackSandbox.AddToSandbox("PT_WF_PY_COMPLETED_BY_BIEs:: " + strCOMPLETEDBYptIDs, 1);
                }
            }
            return PT_WF_PY_COMPLETED_BY_BIEs;
        }



        public List<string> GetCompletedByBIEsIDsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetCompletedByBIEsIDsFromPrefsMemory(DataTable DT_ASSIGNED_COMPLETED_BY_PREFS)
        {
            List<string> CompletedByBIEsIDs = new List<string>();
            // Uses the same OBJECT_TYPE 9 selection as the wrapped variant above, so both lists
            // line up row for row.
            var UF_RAD_COMPLETED_BY_PREFS = DT_ASSIGNED_COMPLETED_BY_PREFS.Select("OBJECT_TYPE = 9");
            string strBIEptIDs;
            stackSandbox.AddToSandbox("Formation of COMPLETED BY string to be added to existing results", 1);
            foreach (DataRow group in UF_RAD_COMPLETED_BY_PREFS)
            {
                if (Convert.ToString(DataRowExtensions.Field<int>(group, "OBJECT_TYPE")).Equals(Convert.ToString(9)) == true)
                {
                    // The value is added as it is, so a DBNull COMPLETED_BY adds a null element to
                    // the list.
                    strBIEptIDs = DataRowExtensions.Field<string>(group, "COMPLETED_BY");
                    CompletedByBIEsIDs.Add(strBIEptIDs);
                    stackSandbox.AddToSandbox("CompletedByBIEsIDs(Datarow values):: " + strBIEptIDs, 1);
                }
            }
            return CompletedByBIEsIDs;
        }


        public List<string> GetProductLineFromExternalStorage()
        {
            // Unlike the other external-storage methods, this one returns an empty list, so
            // callers can iterate it directly.
            return new List<string>();
        }


        public List<string> GetProductLineFromPrefsMemory(DataTable DT_ASSIGNED_PRODUCT_LINE_PREFS)
        {
            List<string> PT_WF_GVN_PL_SCOPE = new List<string>();
            // Only rows with mode 1 are read here. Mode 8 rows are handled by
            // GetProductLineIDsFromPrefsMemory.
            var UF_RAD_ASSIGNED_PRODUCT_LINE_PREFS = DT_ASSIGNED_PRODUCT_LINE_PREFS.Select("OBJECT_TYPE = 3 and MODE_CODE = 1 ");


            string strPLptIDs;

            SQLBank_WF SBWF_ = new SQLBank_WF();
            List<string> idLists = new List<string>();

            foreach (DataRow prefs in UF_RAD_ASSIGNED_PRODUCT_LINE_PREFS)
            {
                // Each selected OBJECT_ID goes into the result first, wrapped in markers, ahead of
                // any scope rows fetched later.
                strPLptIDs = "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<int>(prefs, "OBJECT_ID") + "*_NCS_SINGLE_QUOTES_*";
                PT_WF_GVN_PL_SCOPE.Add(strPLptIDs);
                stackSandbox.AddToSandbox("PRODUCT LINE from PREFS MEMORY(OBJECT_ID):: " + strPLptIDs, 1);

                // Every selected row has OBJECT_TYPE 3, so this test always passes and idLists
                // receives each selected OBJECT_ID.
                if (Convert.ToString(DataRowExtensions.Field<int>(prefs, "OBJECT_TYPE")).Equals(Convert.ToString(3)) == true)
                {
                    idLists.Add(DataRowExtensions.Field<int>(prefs, "OBJECT_ID").ToString());
                    // The whole idLists is logged again after each addition, so n rows produce
                    // n(n+1)/2 log entries. For example, 3 rows produce 1+2+3 = 6 entries.
                    foreach (string item in idLists)
                    {
                        stackSandbox.AddToSandbox($"idLists:: " + item, 1);
                    }
                }
            }

            // Both tables start empty, so the Rows.Count checks below see zero and add nothing
            // when idLists is empty and no query runs.
            DataTable dtMode1 = new DataTable();
            DataTable dtMode8 = new DataTable();


            if (idLists.Count > 0)
            {
                // The same ID list is queried with mode 1 here and with mode 8 below. The results
                // of both queries are appended to the same list.
                dtMode1 = SBWF_.GetProductLineScope(idLists, 1);
            }
            if (dtMode1.Rows.Count > 0)
            {
                foreach (DataRow prefs in dtMode1.Rows)
                {
                    // ORD_LINE_ITEM_ID is read as an int, so a DBNull value in the returned table
                    // throws.
                    strPLptIDs = "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<int>(prefs, "ORD_LINE_ITEM_ID") + "*_NCS_SINGLE_QUOTES_*";
                    PT_WF_GVN_PL_SCOPE.Add(strPLptIDs);
                    stackSandbox.AddToSandbox("PRODUCT LINE from PREFS MEMORY(dtMode1):: " + strPLptIDs, 1);
                }
            }


            if (idLists.Count > 0)
            {
                // Mode 8 results are appended after the mode 1 results. Duplicates across the two
                // queries, or duplicates with the OBJECT_IDs, are not removed.
                dtMode8 = SBWF_.GetProductLineScope(idLists, 8);
            }

            if (dtMode8.Rows.Count > 0)
            {
                foreach (DataRow prefs in dtMode8.Rows)
                {
                    strPLptIDs = "N*_NCS_SINGLE_QUOTES_*" + DataRowExtensions.Field<int>(prefs, "ORD_LINE_ITEM_ID") + "*_NCS_SINGLE_QUOTES_*";
                    PT_WF_GVN_PL_SCOPE.Add(strPLptIDs);
                    stackSandbox.AddToSandbox("PRODUCT LINE from PREFS MEMORY(dtMode8):: " + strPLptIDs, 1);
                }
            }


            // The returned list holds, in order, the wrapped OBJECT_IDs, then the mode 1 line item
            // IDs, then the mode 8 line item IDs.
            return PT_WF_GVN_PL_SCOPE;
        }



        public List<string> GetProductLineIDsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetProductLineIDsFromPrefsMemory(DataTable DT_ASSIGNED_PRODUCT_LINE_PREFS)
        {
            List<string> ProductLineIDs = new List<string>();
            // Selects mode 8 rather than mode 1 and returns plain ID strings without markers. It
            // makes no database call.
            var UF_RAD_ASSIGNED_PRODUCT_LINE_PREFS_IDOC = DT_ASSIGNED_PRODUCT_LINE_PREFS.Select("OBJECT_TYPE = 3 and MODE_CODE = 8");

            string strPLptIDs;
            foreach (DataRow prefs in UF_RAD_ASSIGNED_PRODUCT_LINE_PREFS_IDOC)
            {
                strPLptIDs = Convert.ToString(DataRowExtensions.Field<int>(prefs, "OBJECT_ID"));
                ProductLineIDs.Add(strPLptIDs);
                stackSandbox.AddToSandbox("IDOC PRODUCT LINE ID from PREFS MEMORY :: " + strPLptIDs, 1);
            }
            return ProductLineIDs;
        }

        /// <summary>
        /// Like the other external-storage methods except GetProductLineFromExternalStorage, this
        /// one returns null, and so do the two below.
        /// </summary>
        public List<string> GetPropLCSIDsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetPropObjIDsFromExternalStorage()
        {
            return null;
        }


        public List<string> GetProjTaskIDsFromExternalStorage()
        {
            return null;
        }
    }
}
