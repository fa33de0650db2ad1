namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        /// <summary>SQL bank numbers of the DATABASES module (Bank/DATABASES.sql).</summary>
        public enum DBSQLs
        {
            NUCLEUS_SELECT_NEXT_COUNTER = 1,
        }
    }
}
