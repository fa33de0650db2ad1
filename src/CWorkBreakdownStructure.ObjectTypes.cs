using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Object types

        /// <summary>Object types of the objects linked to a task (WBS_OBJECTS.OBJECT_TYPE).</summary>
        public enum ObjectTypes
        {
            iDoc = (int)CEnumerator.Objects.iDoc,
        }

        #endregion
    }
}
