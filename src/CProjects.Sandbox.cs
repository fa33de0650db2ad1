using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Step trace

        /// <summary>The step trace the preference readers write to (CProjects.GetProductLineFromPrefsMemory.cs).</summary>
        private readonly CStackSandbox stackSandbox = new CStackSandbox();

        #endregion
    }
}
