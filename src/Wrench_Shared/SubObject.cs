namespace Wrench_Shared
{
    /// <summary>
    /// A part of an object that a message is about.
    /// </summary>
    public class SubObject
    {
        /// <summary>Sub object id.</summary>
        public int SubObjectId { get; set; }
        /// <summary>Sub object type.</summary>
        public int SubObjectType { get; set; }
        /// <summary>Sub object description.</summary>
        public string SubObjectDesc { get; set; }
        /// <summary>Message about the sub object.</summary>
        public string oErrorMessage { get; set; }
    }
}
