/*
 * Links a document to a part by inserting a row into PART_DOCUMENTS, either for a given part id or
 * for the parent part of a BOM header. Each method builds its SQL as text and runs it through a
 * CDBManager created from the shared moBaton. Each returns a CEnumerator.ReturnCode and records
 * caught exception messages on that baton.
 */
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Data;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Shared context for both methods: each passes it by ref to a new CDBManager and appends
        /// caught exception messages to its Messages.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;
        /// <summary>
        /// Inserts one row with LINK_TYPE 1 and DOC_REVNO '0'; for example, iDocId 7 and iPartID 42
        /// give VALUES (42,7,1,'0').
        /// </summary>
        private CEnumerator.ReturnCode AddTemplateToPart(int iDocId, int iPartID)
        {
            CDBManager lodbmanager = null;
            string[] larr1 = null;
            string[] larr = null;
            string lstrSql = string.Empty;
            string PARENT_PART_ID = string.Empty;
            CEnumerator.ReturnCode lReturnStatus = CEnumerator.ReturnCode.Fail;
            try
            {

                lodbmanager = new CDBManager(ref moBaton);

                larr1 = new string[1];
                larr = new string[1];

                larr1[0] = " INSERT INTO PART_DOCUMENTS (PART_ID,IDOC_ID,LINK_TYPE,DOC_REVNO) VALUES ("
               + iPartID + "," + iDocId + "," + 1 + ",'" + "0" + "')";

                // A non-Success result from ExecuteSQL returns Fail without adding any message.
                if (lodbmanager.ExecuteSQL(larr1[0]) != CEnumerator.ReturnCode.Success)
                {
                    return lReturnStatus;
                }
               
                lReturnStatus = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller sees only the Fail status.
                moBaton.Messages.Add(ex.Message);
            }
            return lReturnStatus;
        }

        /// <summary>
        /// Resolves the BOM's parent part first, then links the document to that part instead of to
        /// the BOM itself.
        /// </summary>
        private CEnumerator.ReturnCode AddTemplateToBOM(int iDocId, int ibomID)
        {
            CDBManager lodbmanager = null;
            string[] larr1 = null;
            string[] larr = new string[1];
            string lstrSql = string.Empty;
            string PARENT_PART_ID = string.Empty;
            CEnumerator.ReturnCode lReturnStatus = CEnumerator.ReturnCode.Fail;
                DataSet ldstemp = null;
            try
            {
                lodbmanager = new CDBManager(ref moBaton);
                ldstemp = new DataSet();
                larr[0] = "SELECT PARENT_PART_ID FROM BOM_HDR where bom_id = " + ibomID+"";
                ldstemp = lodbmanager.GetData(larr[0], false);
                // If no BOM_HDR row matches, nothing is inserted, yet the method still returns
                // Success.
                if (ldstemp != null && ldstemp.Tables.Count > 0 && ldstemp.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row is used, and its value is placed in the SQL
                    // unquoted, as a number.
                    PARENT_PART_ID = Convert.ToString(ldstemp.Tables[0].Rows[0]["PARENT_PART_ID"]);

                    larr1 = new string[2];
                    larr = new string[2];

                    larr1[0] = " INSERT INTO PART_DOCUMENTS (PART_ID,IDOC_ID,LINK_TYPE,DOC_REVNO) VALUES ("
                   + PARENT_PART_ID + "," + iDocId + "," + 1 + ",'" + "0" + "')";

                    if (lodbmanager.ExecuteSQL(larr1[0]) != CEnumerator.ReturnCode.Success)
                    {
                        return lReturnStatus;
                    }
                }

                lReturnStatus = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            return lReturnStatus;
        }
    }
}
