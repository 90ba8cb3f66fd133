using System.Collections.Generic;
using System.Linq;
using FileStore.Model;

namespace FileStore.Common
{
    public class ObjectComparator :  IEqualityComparer<FileSharingPolicyModel> 
    {
        public bool Equals(FileSharingPolicyModel x, FileSharingPolicyModel y)
        {
            
                // Both items and their subItemsJsonArray must be non-null; the lists match when
                // they hold the same items in the same order.
                return x.subItemsJsonArray.Count == y.subItemsJsonArray.Count && x.subItemsJsonArray.SequenceEqual(y.subItemsJsonArray);
            
        }

        public int GetHashCode(FileSharingPolicyModel   obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.subItemsJsonArray.Count;
        }
    }
}
