namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        /// <summary>Message bank numbers of the Vault module.</summary>
        public enum Vault
        {
            VAULT_EXCEPTION = 1,
        }
    }
}
