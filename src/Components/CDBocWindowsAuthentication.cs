using System.Collections.Generic;
using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The Active Directory groups (domain and name) that sign in through Windows authentication, each on a role (AD_GROUP_AUTHENTICATION).</summary>
    public class CDBocWindowsAuthentication : CDBoc
    {
        /// <summary>Every AD group entry.</summary>
        public List<WindowsAuthenticationList> getADGrpList()
        {
            return ToList<WindowsAuthenticationList>(Read("SELECT USER_AUTHENTICATION_ID, AD_DOMAIN_NAME, AD_USER_NAME, GROUP_CODE FROM AD_GROUP_AUTHENTICATION ORDER BY AD_DOMAIN_NAME, AD_USER_NAME").Tables[0]);
        }

        /// <summary>Removes (OPERATION_ID Delete), adds (USER_AUTHENTICATION_ID 0) or changes an entry: its id (1 for a removal), or -1.</summary>
        public int WinAuthMaintenance(WindowsAuthentication objWindowsAuthentication)
        {
            return Save("AD_GROUP_AUTHENTICATION", "USER_AUTHENTICATION_ID", objWindowsAuthentication.USER_AUTHENTICATION_ID, objWindowsAuthentication.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("AD_DOMAIN_NAME", objWindowsAuthentication.AD_DOMAIN_NAME),
                ("AD_USER_NAME", objWindowsAuthentication.AD_USER_NAME), ("GROUP_CODE", objWindowsAuthentication.GROUP_CODE));
        }
    }
}
