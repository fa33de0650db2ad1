namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers of prequalification template properties read by CVendorManagement.ValidateManagePrequalificationProperties.cs.
    /// </summary>
    public static class StaticParameter
    {
        /// <summary>The OPERATION_ID of a prequalification detail that is only viewed.</summary>
        public enum OperationID
        {
            Detail_View = 5,
        }

        /// <summary>The PROPERTY_TYPE of a template property.</summary>
        public enum PROPERTYTYPE
        {
            DATE = 1,
            DROPDOWN = 2,
            MULTISELECT_DROPDOWN = 3,
            LOCATION_MULTISELECT_DROPDOWN = 4,
        }

        /// <summary>The IS_MANDATORY flag of a template property.</summary>
        public enum PROPERTY_IS_MANDATORY
        {
            NO = 0,
            YES = 1,
        }
    }
}
