using System;

namespace Wrench_SQLBank
{
    /// <summary>SQL numbers of the change management pieces (bank Modules.CHANGEMANAGEMENT).</summary>
    public static partial class CSQLEnum
    {
        /// <summary>CHANGE_REQUEST numbers as the callers name them; each names its own entry.</summary>
        public enum CHANGE_REQUEST
        {
            ID = 20236,
            STATUS_GET = 20237,
            OBJECT_CHECKOUT_STATUS_GET = 20238,
            REQUEST_UPDATE = 20239,
            OBJECTS_DELETE = 20240,
        }
        /// <summary>BOM_SET numbers as the callers name them; each names its own entry.</summary>
        public enum BOM_SET
        {
            GET_DETAILS_BY_STATUS = 20241,
        }
    }
}
