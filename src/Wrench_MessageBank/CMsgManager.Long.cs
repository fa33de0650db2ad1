using System.Collections.Generic;
using Wrench_Shared;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        #region Long numbers

        /// <summary>The message of a module and number, the number given as a long (callers cast their message enums to long).</summary>
        public static CMessage GetMessage(Modules intModule, long i, List<string> forParams = null, int subId = 1)
        {
            return GetMessage(intModule, (int)i, forParams, subId);
        }

        #endregion
    }
}
