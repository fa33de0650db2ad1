/*
 * Nested enum of CNotifications listing four LOV formats: value alone, description alone, or both
 * in either order.
 */
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CNotifications
    {

        /// <summary>
        /// LOV
        /// </summary>
        public enum CustomLovFormat
        {
            /// <summary>
            /// Zero is the enum default, so an unassigned field of this type reads as Value.
            /// </summary>
            Value = 0,
            Description = 1,
            /// <summary>
            /// The two combined formats differ only in order.
            /// </summary>
            ValueDescription = 2,
            DescriptionValue = 3
        }

    }
}
