using System;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Security functions

        /// <summary>
        /// The name under which GetSecurityAccessFields matches an action. The action enums give one value several
        /// spellings (aliases) and ToString prints any one of them; of the spellings of the action's value, the one
        /// SecurityTypes names (case aside) is returned, else the action's own name.
        /// </summary>
        /// <param name="eSecurityType">The action (a member of a Security enum).</param>
        /// <returns>The SecurityTypes spelling of the action, or its own name.</returns>
        private static string GetSecurityTypeName<T>(T eSecurityType)
        {
            Type oType = eSecurityType.GetType();
            if (oType.IsEnum)
            {
                long lValue = Convert.ToInt64(eSecurityType);
                foreach (string sName in Enum.GetNames(oType))
                {
                    if (Convert.ToInt64(Enum.Parse(oType, sName)) != lValue)
                    {
                        continue;
                    }
                    foreach (string sType in Enum.GetNames(typeof(SecurityTypes)))
                    {
                        if (string.Equals(sName, sType, StringComparison.OrdinalIgnoreCase))
                        {
                            return sType;
                        }
                    }
                }
            }
            return eSecurityType.ToString();
        }

        #endregion
    }
}
