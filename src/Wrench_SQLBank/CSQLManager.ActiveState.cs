namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Enumerations

        /// <summary>Values of the IS_ACTIVE flag columns.</summary>
        public enum ActiveState
        {
            InActive = 0,
            Active = 1,
        }

        #endregion
    }
}
