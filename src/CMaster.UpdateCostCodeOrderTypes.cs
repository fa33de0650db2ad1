using Wrench_DataContract;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Copies the cost code's order types (project types) in their order into a collection of
        /// their own, which the save hands to the data layer on the master's child node. A null
        /// collection gives an empty one.
        /// </summary>
        private CollectionBase UpdateCostCodeOrderTypes(CostCodeMaster objCostCodeMaster)
        {
            CollectionBase objOrderTypesCollectionBase = new CollectionBase();
            if (objCostCodeMaster.CostCodeOrderTypesCollection != null)
            {
                foreach (ActivityProjectTypes objOrderType in objCostCodeMaster.CostCodeOrderTypesCollection)
                {
                    objOrderTypesCollectionBase.Add(objOrderType);
                }
            }
            return objOrderTypesCollectionBase;
        }
    }
}
