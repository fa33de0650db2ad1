using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
        /// <summary>A text's number (negative too), "1", or "1@CTimeSheet" for the callers of one class (or "1@CTimeSheet.ValidateTimeRequest", one file).</summary>
        private static readonly Regex moEntry = new Regex(@"^(-?\d+)(@[\w.]+)?$");
        private static readonly Lazy<Dictionary<int, Dictionary<string, string>>> moBank =
            new Lazy<Dictionary<int, Dictionary<string, string>>>(LoadBank);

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
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "")
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, forParams, subId, MessageType.Error, sCaller);
        }

        /// <summary>The message of a module and number, of a given type.</summary>
        public static CMessage GetMessage(Modules intModule, int i, MessageType messageType, [CallerFilePath] string sCaller = "")
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, null, 1, messageType, sCaller);
        }

        /// <summary>The message of a module and number with its arguments, of a given type.</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, MessageType messageType, [CallerFilePath] string sCaller = "")
        {
            return MakeMessage((int)intModule, Wrench_SQLBank.CSQLManager.ModuleName((int)intModule), i, forParams, 1, messageType, sCaller);
        }

        /// <summary>The message with its arguments, of a message type the caller gives as a short.</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, short messageType, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(intModule, i, forParams, (MessageType)messageType, sCaller);
        }

        /// <summary>The message whose number is an enum member.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "") where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, subId, sCaller);
        }

        /// <summary>The message whose number is given as a long.</summary>
        public static CMessage GetMessage(Modules intModule, long i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, subId, sCaller);
        }

        /// <summary>The message whose number is an enum member, of a given type.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, MessageType messageType, [CallerFilePath] string sCaller = "") where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), messageType, sCaller);
        }

        /// <summary>The message whose number is an enum member, with its arguments, of a given type.</summary>
        public static CMessage GetMessage<TNumber>(Modules intModule, TNumber i, List<string> forParams, MessageType messageType, [CallerFilePath] string sCaller = "") where TNumber : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, messageType, sCaller);
        }

        /// <summary>The message of a module given by its number.</summary>
        public static CMessage GetMessage(int intModule, int i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "")
        {
            return MakeMessage(intModule, Wrench_SQLBank.CSQLManager.ModuleName(intModule), i, forParams, subId, MessageType.Error, sCaller);
        }

        /// <summary>The message of a module given by its name.</summary>
        public static CMessage GetMessage(string intModule, int i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(Wrench_SQLBank.CSQLManager.ModuleKey(intModule), i, forParams, subId, sCaller);
        }

        /// <summary>
        /// The message with the language, resource or display option the caller names by an enum member. The bank
        /// keeps one text per number, so the option does not change the text.
        /// </summary>
        public static CMessage GetMessage<TOption>(Modules intModule, long i, List<string> forParams, TOption eOption, [CallerFilePath] string sCaller = "") where TOption : struct, Enum
        {
            return GetMessage(intModule, (int)i, forParams, sCaller: sCaller);
        }

        /// <summary>The same message with the option named by an enum member, carrying a return code.</summary>
        public static CMessage GetMessage<TOption>(Modules intModule, long i, List<string> forParams, TOption eOption, ReturnCode eReturnCode, [CallerFilePath] string sCaller = "")
            where TOption : struct, Enum
        {
            CMessage oMessage = GetMessage(intModule, i, forParams, eOption, sCaller);
            oMessage.ReturnCode = eReturnCode;
            return oMessage;
        }

        /// <summary>The message of a module named by a member of an enum (found by its name).</summary>
        public static CMessage GetMessage<TModule>(TModule intModule, int i, List<string> forParams = null, int subId = 1, [CallerFilePath] string sCaller = "") where TModule : struct, Enum
        {
            return GetMessage(intModule.ToString(), i, forParams, subId, sCaller);
        }

        /// <summary>The error code of a message (the code GetMessage gives it).</summary>
        public static int GetErrorCode(Modules eModule, int iMessageNo, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(eModule, iMessageNo, sCaller: sCaller).Code;
        }

        #endregion

        #region Add to the baton

        /// <summary>Adds an error message of the bank to a message list of the baton.</summary>
        public static void AddErrorMessage(ref CBaton roBaton, Modules eModule, CMessages oMessages, int iMessageNo, List<string> oParams = null, [CallerFilePath] string sCaller = "")
        {
            (oMessages ?? roBaton.Messages).Add(GetMessage(eModule, iMessageNo, oParams, sCaller: sCaller), MessageType: MessageType.Error, returnCode: ReturnCode.Failure);
        }

        /// <summary>Adds an information message of the bank to the baton.</summary>
        public static void AddMessage(ref CBaton roBaton, Modules eModule, int iMessageNo, List<string> oParams = null, [CallerFilePath] string sCaller = "")
        {
            roBaton.Messages.Add(GetMessage(eModule, iMessageNo, oParams, sCaller: sCaller), MessageType: MessageType.Information, returnCode: ReturnCode.Success);
        }

        #endregion

        #region Private Methods

        private static CMessage MakeMessage(int iModule, string sModuleName, int iNumber, List<string> oParams, int iLevel, MessageType eType, string sCaller)
        {
            string sText = null;
            Dictionary<string, string> oTexts;
            if (moBank.Value.TryGetValue(iModule, out oTexts) && (sText = Wrench_SQLBank.CSQLManager.BankEntry(oTexts, iNumber, sCaller)) != null)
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

        private static Dictionary<int, Dictionary<string, string>> LoadBank()
        {
            Dictionary<int, Dictionary<string, string>> oBank = new Dictionary<int, Dictionary<string, string>>();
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
                Dictionary<string, string> oTexts;
                if (!oBank.TryGetValue(iModule, out oTexts))
                {
                    oTexts = new Dictionary<string, string>();
                    oBank[iModule] = oTexts;
                }
                using (StreamReader oReader = new StreamReader(oAssembly.GetManifestResourceStream(sResource)))
                {
                    string sLine;
                    while ((sLine = oReader.ReadLine()) != null)
                    {
                        int iTab = sLine.IndexOf('\t');
                        Match oEntry = iTab > 0 ? moEntry.Match(sLine.Substring(0, iTab).Trim()) : Match.Empty;
                        if (oEntry.Success)
                        {
                            oTexts[int.Parse(oEntry.Groups[1].Value) + oEntry.Groups[2].Value] = sLine.Substring(iTab + 1);
                        }
                    }
                }
            }
            return oBank;
        }

        #endregion

        #region Error flag

        /// <summary>The message with its arguments, flagged by the caller as an error (true) or as information (false).</summary>
        public static CMessage GetMessage(Modules intModule, long i, List<string> forParams, bool bIsError, [CallerFilePath] string sCaller = "")
        {
            return GetMessage(intModule, (int)i, forParams, bIsError ? MessageType.Error : MessageType.Information, sCaller);
        }

        #endregion

        /// <summary>
        /// The message whose number and display option are both enum members (CProjects.GetSchemaManageProjectTypes.cs: a CMessage.MessageCode
        /// and a CMessage.MessageMode). The bank keeps one text per number, so the option does not change the text.
        /// </summary>
        public static CMessage GetMessage<TNumber, TOption>(Modules intModule, TNumber i, List<string> forParams, TOption eOption, [CallerFilePath] string sCaller = "")
            where TNumber : struct, Enum where TOption : struct, Enum
        {
            return GetMessage(intModule, Convert.ToInt32(i), forParams, sCaller: sCaller);
        }
    }
}
