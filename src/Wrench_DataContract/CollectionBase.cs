using System.Runtime.Serialization;

namespace Wrench_DataContract
{
    /// <summary>
    /// A plain collection of contract items (the legacy admin saves hand their child rows over in it):
    /// items are added and read back by position in the order they were added.
    /// </summary>
    [CollectionDataContract]
    public class CollectionBase : System.Collections.CollectionBase
    {
        /// <summary>The item at a position.</summary>
        public object this[int iIndex]
        {
            get { return List[iIndex]; }
            set { List[iIndex] = value; }
        }

        /// <summary>Adds an item at the end; returns its position.</summary>
        public int Add(object oItem)
        {
            return List.Add(oItem);
        }
    }
}
