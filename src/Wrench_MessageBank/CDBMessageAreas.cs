/*
 * Integer message numbers for delete and update actions. Most are small, but four lie in 30025 to
 * 30028, and the values follow neither the listed order nor an unbroken run.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CGenealogy.SaveGenealogySettings.cs.
    /// </summary>
    public static class CDBMessageAreas
    {
        public const int DELETE_DISTRIBUTION_OPTION_GENEALOGY = 1;
        /// <summary>
        /// This and the other 3002x values stand apart from the small series, so look a value up by
        /// its name, never by its position.
        /// </summary>
        public const int DELETE_DOC_AD_NUMBER_OPTION = 30025;
        public const int DELETE_DOC_APPR_MAP = 3;
        public const int DELETE_DOC_CHECKOUT_PATH_CONFIG = 4;
        public const int DELETE_DOC_COPYOUT_PATH_CONFIG = 5;
        public const int DELETE_DOC_DEFAULT_GENO_KEY = 30026;
        public const int DELETE_DOC_GRP_RESOURCE_POOL = 7;
        public const int DELETE_DOC_NOTIFICATION_GROUP_POOL = 8;
        public const int DELETE_DOC_NOTIFICATION_RESOURCE_POOL = 9;
        public const int DELETE_DOC_RESOURCE_POOL = 10;
        public const int DELETE_DOC_STAGE_RES_DOC_TYPES = 30028;
        public const int DELETE_DOC_TEMPLATES = 11;
        /// <summary>
        /// Not every DELETE_ name has an UPDATE_ twin: the default key, stage doc types and
        /// templates have only a delete number.
        /// </summary>
        public const int UPDATE_DISTRIBUTION_OPTION_GENEALOGY = 12;
        public const int UPDATE_DOC_AD_NUMBER_OPTION = 30027;
        public const int UPDATE_DOC_APPR_MAP = 14;
        public const int UPDATE_DOC_CHECKOUT_PATH_CONFIG = 15;
        public const int UPDATE_DOC_COPYOUT_PATH_CONFIG = 16;
        public const int UPDATE_DOC_GRP_RESOURCE_POOL = 17;
        public const int UPDATE_DOC_NOTIFICATION_GROUP_POOL = 18;
        public const int UPDATE_DOC_NOTIFICATION_RESOURCE_POOL = 19;
        public const int UPDATE_DOC_RESOURCE_POOL = 20;
    }
}
