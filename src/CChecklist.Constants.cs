using Wrench_Shared;

namespace PelvaNix
{
    public partial class CChecklist
    {
        #region Constants

        /// <summary>Return value of a reassignment batch that handled every entry.</summary>
        private const int EXE_SUCCESSFULL = (int)CEnumerator.ReturnCode.Success;

        /// <summary>Return value of a reassignment batch that stopped at an entry it may not apply (nothing more is changed).</summary>
        private const int EXE_READ = (int)CEnumerator.ReturnCode.NoChange;

        #endregion
    }
}
