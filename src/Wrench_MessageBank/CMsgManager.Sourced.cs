using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Wrench_Shared;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region GetMessage with source

        /// <summary>
        /// The message of a module and number at a level, placed at a source (none when empty), with
        /// further arguments following forParams.
        /// </summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, int subId, string sSource, string[] asMoreParams, [CallerFilePath] string sCaller = "")
        {
            List<string> lstParams = new List<string>(forParams ?? new List<string>());
            lstParams.AddRange(asMoreParams ?? new string[0]);
            CMessage oMessage = GetMessage(intModule, i, lstParams.Count > 0 ? lstParams : forParams, subId, sCaller);
            if (!string.IsNullOrEmpty(sSource))
            {
                oMessage.Source = sSource;
            }
            return oMessage;
        }

        #endregion
    }
}
