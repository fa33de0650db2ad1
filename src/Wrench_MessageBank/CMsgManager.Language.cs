using System.Collections.Generic;
using Wrench_Shared;
using Language = Wrench_Shared.CEnumerator.Language;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region Shared language

        /// <summary>The message of a module and number with its arguments, in a language named by the shared enum (the bank holds one language).</summary>
        public static CMessage GetMessage(Modules intModule, int i, List<string> forParams, Language eLanguage)
        {
            return GetMessage(intModule, i, forParams);
        }

        #endregion
    }
}
