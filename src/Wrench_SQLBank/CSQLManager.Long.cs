using System.Collections.Generic;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Long numbers

        /// <summary>The query of a module and number, the number given as a long (callers cast their query enums to long).</summary>
        public static string GetSQL(Modules enModule, long i, List<string> forParams = null)
        {
            return GetSQL(enModule, (int)i, forParams);
        }

        #endregion
    }
}
