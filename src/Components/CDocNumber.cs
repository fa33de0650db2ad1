using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// The senders of documents (DOC_NUMBER_SENDER) and their document number formats
    /// (DOC_NUMBER_SETUP: the format and the next number it gives).
    /// </summary>
    public class CDocNumber : CDBoc
    {
        #region Constants

        private const string FORMATS = "SELECT F.DOC_NUMBER_SETUP_ID, S.SENDER_ID, S.SENDER_CODE, S.SENDER_NAME, S.PLANT_ID, F.NUMBER_FORMAT, COALESCE(F.NEXT_NUMBER, 1) AS NEXT_NUMBER " +
            "FROM DOC_NUMBER_SENDER S LEFT JOIN DOC_NUMBER_SETUP F ON F.SENDER_ID = S.SENDER_ID ";

        #endregion

        #region Read

        /// <summary>Every sender with its formats; the value lists the formats that have numbered documents already (NEXT_NUMBER past 1).</summary>
        public KeyValuePair<List<DocNumberFormat>, List<int>> GetDocNumberFormat()
        {
            List<DocNumberFormat> oFormats = ToList<DocNumberFormat>(Read(FORMATS + "ORDER BY S.SENDER_NAME, F.DOC_NUMBER_SETUP_ID").Tables[0]);
            return new KeyValuePair<List<DocNumberFormat>, List<int>>(oFormats, oFormats.Where(x => x.NEXT_NUMBER > 1).Select(x => x.DOC_NUMBER_SETUP_ID.Value).ToList());
        }

        /// <summary>A sender with its (first) format, or null.</summary>
        public DocNumberFormat EditSender(int iSenderID)
        {
            return ToObject<DocNumberFormat>(Read(FORMATS + "WHERE S.SENDER_ID = {0} ORDER BY F.DOC_NUMBER_SETUP_ID", iSenderID).Tables[0]);
        }

        #endregion

        #region Save

        /// <summary>Adds a sender: the sender with its new SENDER_ID (-1 when refused).</summary>
        public DocNumberFormat CreateSender(DocNumberFormat oDocNumberFormat)
        {
            oDocNumberFormat.SENDER_ID = Save("DOC_NUMBER_SENDER", "SENDER_ID", null, false, ("SENDER_CODE", oDocNumberFormat.SENDER_CODE), ("SENDER_NAME", oDocNumberFormat.SENDER_NAME), ("PLANT_ID", oDocNumberFormat.PLANT_ID));
            return oDocNumberFormat;
        }

        /// <summary>Changes a sender (added when it has no SENDER_ID) and adds or changes its format: the saved sender with its format.</summary>
        public DocNumberFormat SaveSender(DocNumberFormat oDocNumberFormat)
        {
            int iSender = Save("DOC_NUMBER_SENDER", "SENDER_ID", oDocNumberFormat.SENDER_ID, false, ("SENDER_CODE", oDocNumberFormat.SENDER_CODE), ("SENDER_NAME", oDocNumberFormat.SENDER_NAME), ("PLANT_ID", oDocNumberFormat.PLANT_ID));
            if (iSender > 0 && oDocNumberFormat.NUMBER_FORMAT != null)
            {
                oDocNumberFormat.DOC_NUMBER_SETUP_ID = Save("DOC_NUMBER_SETUP", "DOC_NUMBER_SETUP_ID", oDocNumberFormat.DOC_NUMBER_SETUP_ID, false, ("SENDER_ID", iSender), ("NUMBER_FORMAT", oDocNumberFormat.NUMBER_FORMAT));
            }
            oDocNumberFormat.SENDER_ID = iSender;
            return iSender > 0 ? ToObject<DocNumberFormat>(Read(FORMATS + "WHERE S.SENDER_ID = {0} AND (F.DOC_NUMBER_SETUP_ID = {1}::int OR {1}::int IS NULL)", iSender, oDocNumberFormat.DOC_NUMBER_SETUP_ID).Tables[0]) ?? oDocNumberFormat : oDocNumberFormat;
        }

        /// <summary>Copies the format DOC_NUMBER_SETUP_ID to sender SENDER_ID, numbering from 1: the copy, or null when there is nothing to copy.</summary>
        public DocNumberFormat CopyDocNumberFormat(DocNumberFormat oDocNumberFormat)
        {
            int iSetup = Scalar("INSERT INTO DOC_NUMBER_SETUP (SENDER_ID, NUMBER_FORMAT, NEXT_NUMBER) SELECT {1}::int, NUMBER_FORMAT, 1 FROM DOC_NUMBER_SETUP WHERE DOC_NUMBER_SETUP_ID = {0} RETURNING DOC_NUMBER_SETUP_ID",
                oDocNumberFormat.DOC_NUMBER_SETUP_ID, oDocNumberFormat.SENDER_ID);
            return ToObject<DocNumberFormat>(Read(FORMATS + "WHERE F.DOC_NUMBER_SETUP_ID = {0}", iSetup).Tables[0]);
        }

        /// <summary>Deletes a format that has numbered no document yet: an empty text when done, else why not.</summary>
        public string DeleteDocNumberFormat(int iDocNumberSetupId)
        {
            if (Scalar("SELECT COUNT(*) FROM DOC_NUMBER_SETUP WHERE DOC_NUMBER_SETUP_ID = {0} AND NEXT_NUMBER > 1", iDocNumberSetupId) > 0)
            {
                return CMsgManager.GetMessage(CEnumerator.Modules.MASTER_COMMON, 900, new List<string> { iDocNumberSetupId.ToString() }).ToString();
            }
            return Execute(Sql("DELETE FROM DOC_NUMBER_SETUP WHERE DOC_NUMBER_SETUP_ID = {0}", iDocNumberSetupId)) > 0 ? string.Empty : moBaton.Messages[moBaton.Messages.Count - 1].ToString();
        }

        #endregion
    }
}
