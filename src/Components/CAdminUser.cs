using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The administration's menu and its mail and SMS settings.</summary>
    public class CAdminUser : CDBoc
    {
        /// <summary>The menu (MENU_MSTR) as a JSON tree: each entry with MENU_ID, MENU_NAME, MENU_URL and its CHILDREN, in SEQUENCE order.</summary>
        public string GetUserMenuStructure()
        {
            DataTable oMenus = Read("SELECT MENU_ID, PARENT_MENU_ID, MENU_NAME, MENU_URL FROM MENU_MSTR ORDER BY SEQUENCE, MENU_ID").Tables[0];
            return JsonConvert.SerializeObject(MenuLevel(oMenus, null));
        }

        /// <summary>The mail server settings (EMAIL_CONFIG), or null when none are set.</summary>
        public EmailConfig GetEmailSetting()
        {
            return ToObject<EmailConfig>(Read("SELECT SMTP_SERVER, SMTP_PORT, SENDER_ADDRESS, USER_NAME, ENABLE_SSL FROM EMAIL_CONFIG LIMIT 1").Tables[0]);
        }

        /// <summary>The SMS provider settings (SMS_CONFIG), or null when none are set.</summary>
        public SMSConfig GetSMSSetting()
        {
            return ToObject<SMSConfig>(Read("SELECT PROVIDER_NAME, PROVIDER_URL, SENDER_ID, USER_NAME FROM SMS_CONFIG LIMIT 1").Tables[0]);
        }

        /// <summary>The menus under a parent (null: the top level), each with its children.</summary>
        private static JArray MenuLevel(DataTable oMenus, object oParentId)
        {
            return new JArray(oMenus.Rows.Cast<DataRow>().Where(r => oParentId == null ? r.IsNull("PARENT_MENU_ID") : r["PARENT_MENU_ID"].Equals(oParentId))
                .Select(r => new JObject(new JProperty("MENU_ID", r["MENU_ID"]), new JProperty("MENU_NAME", r["MENU_NAME"]), new JProperty("MENU_URL", r["MENU_URL"] as string),
                    new JProperty("CHILDREN", MenuLevel(oMenus, r["MENU_ID"])))));
        }
    }
}
