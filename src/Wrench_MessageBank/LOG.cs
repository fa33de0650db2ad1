namespace Wrench_MessageBank
{
    /// <summary>Message bank numbers of the Log module (Messages/Log.txt).</summary>
    public enum LOG
    {
        LOG001 = 1,
    }
}
