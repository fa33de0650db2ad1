using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Reads about a document's links on the session of the document that uses it (CDocument.CDocHelper).
    /// </summary>
    public class CDocHelper
    {
        #region Constants

        /// <summary>Number of the query of a document's linked documents in the Document bank.</summary>
        private const int LIST_LINK_DOCUMENTS = 9002;

        #endregion

        #region Private Members

        CBaton moBaton;

        #endregion

        #region Constructor

        public CDocHelper(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The documents linked to a document by one kind of link (CDBNames.CommLinkList): LINK_OBJECT_ID,
        /// LINK_OBJECT_INT_REV_NO and LINK_DOC_TYPE; null when they cannot be read.
        /// </summary>
        public DataTable ListLinkDocuments(int iLinkType, int iDocId)
        {
            List<SQL> lstSQL = new List<SQL>
            {
                new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, LIST_LINK_DOCUMENTS),
                    Parameter = new List<string> { iDocId.ToString(), iLinkType.ToString() }
                }
            };
            DataSet oDs = new CDBManager(ref moBaton).GetData(lstSQL);
            return oDs != null && oDs.Tables.Count > 0 ? oDs.Tables[0] : null;
        }

        #endregion
    }
}
