using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region Languages

        /// <summary>Languages a message may be asked in. The bank holds one language, so every language gives its text.</summary>
        public enum Languages
        {
            ENGLISH = 1,
        }

        #endregion

        #region Forms

        /// <summary>The message of a module and number with its arguments, in a language (the bank's one language).</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, Languages eLanguage, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(intModule, i, forParams, sCaller: sCaller);
        }

        /// <summary>The message made critical: an error that stops the process.</summary>
        public static CMessage MakeMessageCritical(CMessage oMessage)
        {
            oMessage.Type = MessageType.Error;
            oMessage.Level = CMessage.CATEGORY_FATAL;
            return oMessage;
        }

        /// <summary>
        /// The messages of a module's bank: table MESSAGES with MESSAGE_ID (number) and MESSAGE (text), one row a message. The
        /// texts saved for the module by CUtility.SaveCustomMessage (CUSTOM_MSG/MODULE_&lt;id&gt;.xml beside the host, rows of
        /// MODULE_ID, MESSAGE_ID and MESSAGE) stand in place of the bank's.
        /// </summary>
        public static DataSet GetMessages(Modules eModule)
        {
            DataSet oDs = new DataSet();
            DataTable oDt = oDs.Tables.Add("MESSAGES");
            oDt.Columns.Add("MESSAGE_ID", typeof(int));
            oDt.Columns.Add("MESSAGE", typeof(string));
            oDt.PrimaryKey = new DataColumn[] { oDt.Columns["MESSAGE_ID"] };
            Dictionary<string, string> oTexts;
            if (moBank.Value.TryGetValue((int)eModule, out oTexts))
            {
                foreach (KeyValuePair<string, string> oText in oTexts.Where(t => t.Key.IndexOf('@') < 0))
                {
                    oDt.Rows.Add(int.Parse(oText.Key), oText.Value);
                }
            }
            string sCustom = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CUSTOM_MSG", "MODULE_" + (int)eModule + ".xml");
            if (System.IO.File.Exists(sCustom))
            {
                DataSet oSaved = new DataSet();
                oSaved.ReadXml(sCustom);
                if (oSaved.Tables.Count > 0 && oSaved.Tables[0].Columns.Contains("MESSAGE_ID") && oSaved.Tables[0].Columns.Contains("MESSAGE"))
                {
                    foreach (DataRow oRow in oSaved.Tables[0].Rows)
                    {
                        if (int.TryParse(oRow["MESSAGE_ID"].ToString(), out int iId))
                        {
                            DataRow oText = oDt.Rows.Find(iId) ?? oDt.Rows.Add(iId);
                            oText["MESSAGE"] = oRow["MESSAGE"].ToString();
                        }
                    }
                }
            }
            return oDs;
        }

        #endregion
    }
}
