namespace PelvaNix
{
    /// <summary>
    /// Base of the business objects that derive from it (CBillOfQuantity). It adds no members of its own.
    /// </summary>
    public abstract class CWBBizObject
    {
    }
}
