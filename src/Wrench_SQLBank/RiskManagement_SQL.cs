namespace Wrench_SQLBank
{
    /// <summary>Risk queries of the SQL bank that moving a risk runs; the value is the query number in the module the caller names.</summary>
    public enum RiskManagement_SQL
    {
        GET_RISK_REGISTER_DETAILS_FOR_RISK = 5211,
        MOVE_RISK_BY_DTL_ID = 5212,
    }
}
