namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CGenealogy.7.cs.
    /// </summary>
    public static class CDBMessageAreas
    {
        public const int DELETE_DISTRIBUTION_OPTION_GENEALOGY = 1; // REVIEW
        public const int DELETE_DOC_AD_NUMBER_OPTION = 2; // REVIEW
        public const int DELETE_DOC_APPR_MAP = 3; // REVIEW
        public const int DELETE_DOC_CHECKOUT_PATH_CONFIG = 4; // REVIEW
        public const int DELETE_DOC_COPYOUT_PATH_CONFIG = 5; // REVIEW
        public const int DELETE_DOC_DEFAULT_GENO_KEY = 6; // REVIEW
        public const int DELETE_DOC_GRP_RESOURCE_POOL = 7; // REVIEW
        public const int DELETE_DOC_NOTIFICATION_GROUP_POOL = 8; // REVIEW
        public const int DELETE_DOC_NOTIFICATION_RESOURCE_POOL = 9; // REVIEW
        public const int DELETE_DOC_RESOURCE_POOL = 10; // REVIEW
        public const int DELETE_DOC_TEMPLATES = 11; // REVIEW
        public const int UPDATE_DISTRIBUTION_OPTION_GENEALOGY = 12; // REVIEW
        public const int UPDATE_DOC_AD_NUMBER_OPTION = 13; // REVIEW
        public const int UPDATE_DOC_APPR_MAP = 14; // REVIEW
        public const int UPDATE_DOC_CHECKOUT_PATH_CONFIG = 15; // REVIEW
        public const int UPDATE_DOC_COPYOUT_PATH_CONFIG = 16; // REVIEW
        public const int UPDATE_DOC_GRP_RESOURCE_POOL = 17; // REVIEW
        public const int UPDATE_DOC_NOTIFICATION_GROUP_POOL = 18; // REVIEW
        public const int UPDATE_DOC_NOTIFICATION_RESOURCE_POOL = 19; // REVIEW
        public const int UPDATE_DOC_RESOURCE_POOL = 20; // REVIEW
    }
}
