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
        /// The messages of a module's bank: table MESSAGES with MESSAGE_ID (number) and MESSAGE (text), one row a message.
        /// </summary>
        public static DataSet GetMessages(Modules eModule)
        {
            DataSet oDs = new DataSet();
            DataTable oDt = oDs.Tables.Add("MESSAGES");
            oDt.Columns.Add("MESSAGE_ID", typeof(int));
            oDt.Columns.Add("MESSAGE", typeof(string));
            Dictionary<string, string> oTexts;
            if (moBank.Value.TryGetValue((int)eModule, out oTexts))
            {
                foreach (KeyValuePair<string, string> oText in oTexts.Where(t => t.Key.IndexOf('@') < 0))
                {
                    oDt.Rows.Add(int.Parse(oText.Key), oText.Value);
                }
            }
            return oDs;
        }

        #endregion
    }
}
