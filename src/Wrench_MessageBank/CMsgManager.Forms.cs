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

        #region Message Types

        /// <summary>Message numbers of the sign-in and user checks, grouped by the part that raises them.</summary>
        public static class MessageTypes
        {
            /// <summary>A business logic exception.</summary>
            public const int BizLogicException = 1;

            /// <summary>Common error numbers.</summary>
            public enum CommonErrors
            {
                InvalidLoginID = 1,
                GetAuthDetailsOnLoginName = 2,
            }

            /// <summary>Access control message numbers.</summary>
            public enum AccessControl
            {
                INVALID_PASSWORD = 1,
                ValidateUserNamePassword = 2,
                INVALID_SERVER_ID = 3,
                GetProfileIdByUserName = 4,
                GetProfTmppwdPwdIP = 5,
                GetOTPAuthdonUserRetry = 6,
                GetAuthDetailsFromOriginConfig = 7,
                GetAuthDetailsFromConfiguration = 8,
                FAILED_TO_RETRIEVE_SYSTEM_SETTINGS = 9,
                FAILED_TO_GET_SERVER_DETAILS = 10,
                FAILED_TO_GENERATE_TOKEN = 11,
                FAILED_TO_AUTHENTICATE_USER = 12,
                EnableIsStrongPwdFlag = 13,
            }

            /// <summary>User master message numbers.</summary>
            public enum UserMaster
            {
                FAILED_TO_RETRIEVE_USER_DETAILS = 1,
            }
        }

        #endregion

        #region Forms

        /// <summary>The message of a module and number with its arguments, in a language (the bank's one language).</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, Languages eLanguage)
        {
            return GetMessage(intModule, i, forParams);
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
            Dictionary<int, string> oTexts;
            if (moBank.Value.TryGetValue((int)eModule, out oTexts))
            {
                foreach (KeyValuePair<int, string> oText in oTexts)
                {
                    oDt.Rows.Add(oText.Key, oText.Value);
                }
            }
            return oDs;
        }

        #endregion
    }
}
