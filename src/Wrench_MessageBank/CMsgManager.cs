using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Wrench_Shared;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace Wrench_MessageBank
{
    /// <summary>
    /// The message bank: user texts shipped with the code, one file per module under
    /// Wrench_MessageBank/Messages (embedded), one line per message: number, a tab, the text with
    /// {0}, {1}... for its arguments.
    /// </summary>
    public partial class CMsgManager : CMsgManagerCodes
    {
        #region Constants

        /// <summary>An int not given.</summary>
        public const int INVALID_INT = -1;
        /// <summary>A string not given.</summary>
        public const string NULL_STR = "";
        /// <summary>An empty source.</summary>
        public const string EMPTY_SPACE = "";

        #endregion

        #region Private Members

        private const string RESOURCE_FOLDER = ".Wrench_MessageBank.Messages.";
        private static readonly Regex moPlaceHolder = new Regex(@"\{(\d+)\}");
        private static readonly Lazy<Dictionary<int, Dictionary<int, string>>> moBank =
            new Lazy<Dictionary<int, Dictionary<int, string>>>(LoadBank);

        #endregion

        #region GetMessage

        /// <summary>
        /// The message of a module and number with its arguments filled in. A number with no text
        /// gives a message that names its module and number and carries the arguments.
        /// </summary>
        /// <param name="intModule">Module of the message.</param>
        /// <param name="i">Message number.</param>
        /// <param name="forParams">Values for {0}, {1}...</param>
        /// <param name="subId">Level of the message (1 = normal).</param>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams = null, int subId = 1)
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, forParams, subId, MessageType.Error);
        }

        /// <summary>The message of a module and number, of a given type.</summary>
        public static CMessage GetMessage(Modules intModule, int i, MessageType messageType)
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, null, 1, messageType);
        }

        /// <summary>The message of a module and number with its arguments, of a given type.</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, MessageType messageType)
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, forParams, 1, messageType);
        }

        /// <summary>The message with its arguments, of a message type the caller gives as a short.</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, short messageType)
        {
            return GetMessage(intModule, i, forParams, (MessageType)messageType);
        }

        /// <summary>The message whose number is an enum member.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, List<string> forParams = null, int subId = 1) where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, subId);
        }

        /// <summary>The message whose number is given as a long.</summary>
        public static CMessage GetMessage(Modules intModule, long i, List<string> forParams = null, int subId = 1)
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, subId);
        }

        /// <summary>The message whose number is an enum member, of a given type.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, MessageType messageType) where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), messageType);
        }

        /// <summary>The message whose number is an enum member, with its arguments, of a given type.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, List<string> forParams, MessageType messageType) where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, messageType);
        }

        /// <summary>The message of a module given by its number.</summary>
        public static CMessage GetMessage(int intModule, int i, List<string> forParams = null, int subId = 1)
        {
            return MakeMessage(intModule, Wrench_SQLBank.CSQLManager.ModuleName(intModule), i, forParams, subId, MessageType.Error);
        }

        /// <summary>The message of a module given by its name.</summary>
        public static CMessage GetMessage(string intModule, int i, List<string> forParams = null, int subId = 1)
        {
            return GetMessage(Wrench_SQLBank.CSQLManager.ModuleKey(intModule), i, forParams, subId);
        }

        /// <summary>
        /// The message with the language, resource or display option the caller names by an enum member. The bank
        /// keeps one text per number, so the option does not change the text.
        /// </summary>
        public static CMessage GetMessage<TOption>(Modules intModule, long i, List<string> forParams, TOption eOption) where TOption : struct, Enum
        {
            return GetMessage(intModule, (int)i, forParams);
        }

        /// <summary>The same message with the option named by an enum member, carrying a return code.</summary>
        public static CMessage GetMessage<TOption>(Modules intModule, long i, List<string> forParams, TOption eOption, ReturnCode eReturnCode)
            where TOption : struct, Enum
        {
            CMessage oMessage = GetMessage(intModule, i, forParams, eOption);
            oMessage.ReturnCode = eReturnCode;
            return oMessage;
        }

        /// <summary>The message of a module named by a member of an enum (found by its name).</summary>
        public static CMessage GetMessage<TModule>(TModule intModule, int i, List<string> forParams = null, int subId = 1) where TModule : struct, Enum
        {
            return GetMessage(intModule.ToString(), i, forParams, subId);
        }

        /// <summary>The error code of a message (the code GetMessage gives it).</summary>
        public static int GetErrorCode(Modules eModule, int iMessageNo)
        {
            return GetMessage(eModule, iMessageNo).Code;
        }

        #endregion

        #region Add to the baton

        /// <summary>Adds an error message of the bank to a message list of the baton.</summary>
        public static void AddErrorMessage(ref CBaton roBaton, Modules eModule, CMessages oMessages, int iMessageNo, List<string> oParams = null)
        {
            (oMessages ?? roBaton.Messages).Add(GetMessage(eModule, iMessageNo, oParams), MessageType: MessageType.Error, returnCode: ReturnCode.Failure);
        }

        /// <summary>Adds an information message of the bank to the baton.</summary>
        public static void AddMessage(ref CBaton roBaton, Modules eModule, int iMessageNo, List<string> oParams = null)
        {
            roBaton.Messages.Add(GetMessage(eModule, iMessageNo, oParams), MessageType: MessageType.Information, returnCode: ReturnCode.Success);
        }

        #endregion

        #region Private Methods

        private static CMessage MakeMessage(int iModule, string sModuleName, int iNumber, List<string> oParams, int iLevel, MessageType eType)
        {
            string sText;
            Dictionary<int, string> oTexts;
            if (moBank.Value.TryGetValue(iModule, out oTexts) && oTexts.TryGetValue(iNumber, out sText))
            {
                sText = moPlaceHolder.Replace(sText, m =>
                {
                    int iIndex = int.Parse(m.Groups[1].Value);
                    return oParams != null && iIndex < oParams.Count ? oParams[iIndex] : m.Value;
                });
            }
            else
            {
                sText = "Message " + iNumber + " of module " + sModuleName +
                        (oParams != null && oParams.Count > 0 ? ": " + string.Join(", ", oParams) : string.Empty);
            }
            return new CMessage(sText)
            {
                Code = iNumber,
                Module = iModule,
                Number = iNumber,
                Parameters = oParams,
                Level = iLevel,
                Type = eType
            };
        }

        private static Dictionary<int, Dictionary<int, string>> LoadBank()
        {
            Dictionary<int, Dictionary<int, string>> oBank = new Dictionary<int, Dictionary<int, string>>();
            Assembly oAssembly = typeof(CMsgManager).Assembly;
            foreach (string sResource in oAssembly.GetManifestResourceNames())
            {
                int iAt = sResource.IndexOf(RESOURCE_FOLDER, StringComparison.Ordinal);
                if (iAt < 0 || !sResource.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string sModule = sResource.Substring(iAt + RESOURCE_FOLDER.Length);
                sModule = sModule.Substring(0, sModule.Length - 4);
                int iModule = Wrench_SQLBank.CSQLManager.ModuleKey(sModule);
                Dictionary<int, string> oTexts;
                if (!oBank.TryGetValue(iModule, out oTexts))
                {
                    oTexts = new Dictionary<int, string>();
                    oBank[iModule] = oTexts;
                }
                using (StreamReader oReader = new StreamReader(oAssembly.GetManifestResourceStream(sResource)))
                {
                    string sLine;
                    while ((sLine = oReader.ReadLine()) != null)
                    {
                        int iTab = sLine.IndexOf('\t');
                        int iNumber;
                        if (iTab > 0 && int.TryParse(sLine.Substring(0, iTab).Trim(), out iNumber))
                        {
                            oTexts[iNumber] = sLine.Substring(iTab + 1);
                        }
                    }
                }
            }
            return oBank;
        }

        #endregion

        #region Error flag

        /// <summary>The message with its arguments, flagged by the caller as an error (true) or as information (false).</summary>
        public static CMessage GetMessage(Modules intModule, long i, List<string> forParams, bool bIsError)
        {
            return GetMessage(intModule, (int)i, forParams, bIsError ? MessageType.Error : MessageType.Information);
        }

        #endregion

        /// <summary>
        /// The message whose number and display option are both enum members (CProjects.46.cs: a CMessage.MessageCode
        /// and a CMessage.MessageMode). The bank keeps one text per number, so the option does not change the text.
        /// </summary>
        public static CMessage GetMessage<TNumber, TOption>(Modules intModule, TNumber i, List<string> forParams, TOption eOption)
            where TNumber : struct, Enum where TOption : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams);
        }
    }
}
