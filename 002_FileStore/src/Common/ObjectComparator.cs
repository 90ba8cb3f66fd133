using System.Collections.Generic;
using FileStore.Model;

namespace FileStore.Common
{
    public class ObjectComparator :  IEqualityComparer<FileSharingPolicyModel> 
    {
        public bool Equals(FileSharingPolicyModel x, FileSharingPolicyModel y)
        {
            
                // Both items and their subItemsJsonArray must be non-null; collection Equals
                // compares references, so only a shared collection matches.
                return x.subItemsJsonArray.Count == y.subItemsJsonArray.Count && x.subItemsJsonArray.Equals(y.subItemsJsonArray);
            
        }

        public int GetHashCode(FileSharingPolicyModel   obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.GetHashCode();
        }
    }
}
