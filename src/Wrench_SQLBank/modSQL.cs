using Wrench_Shared;

namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPart.GetPartDetails.cs.
    /// </summary>
    public static class modSQL
    {
        public static class MsgModules
        {
            public const Wrench_Shared.CEnumerator.Modules Part = Wrench_Shared.CEnumerator.Modules.Part;
        }
    }
}
