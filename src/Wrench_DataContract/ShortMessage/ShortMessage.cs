using System.Runtime.Serialization;

namespace Wrench_DataContract.ShortMessage
{
    /// <summary>
    /// One short message of a workflow step; the callers gather them in a list and hand the list on to
    /// CWorkflow.WFOperations.
    /// </summary>
    [DataContract]
    public class ShortMessage
    {
    }
}
