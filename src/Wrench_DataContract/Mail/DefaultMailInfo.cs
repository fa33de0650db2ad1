using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// The default sender of the system's mails.
    /// </summary>
    [DataContract]
    public class DefaultMailInfo
    {
        [DataMember] public string O_DEFAULT_MAIL { get; set; }
    }
}
