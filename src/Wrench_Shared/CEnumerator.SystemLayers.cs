namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>SystemLayers: the layer a message comes from, given as its level (GateWay/CMaster.UserGroups.cs). The business
        /// layer's messages are of the normal level 1.</summary>
        public enum SystemLayers
        {
            BizLogic = 1,
        }
    }
}
