/*
 * Groups one bill-of-quantity item with its details and its child collections (area quantities,
 * attachments, images, rate split-ups and custom properties) so they travel as a single data
 * contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// BOQItem record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<BoqItemAreaQuantityItem> boqItemAreaQuantity { get; set; }
        [DataMember]
        public List<BoqItemAttachment> boqItemAttachments { get; set; }
        /// <summary>
        /// The element type comes from the DefectManagement contract namespace, so a change there
        /// also changes this contract's shape.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.DefectManagement.CustomPropertyDetails> boqItemCustomPropertyDetails { get; set; }
        [DataMember]
        public BOQItemBoqItemDetails boqItemDetails { get; set; }
        [DataMember]
        public List<BoqItemImage> boqItemImages { get; set; }
        [DataMember]
        public List<BoqItemRateSplitUpItem> boqItemRateSplitUp { get; set; }
    }
}
