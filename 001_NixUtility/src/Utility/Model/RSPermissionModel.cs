using Utility.Enums;

namespace Utility.Model
{
    /// <summary>
    /// A remote support permission as the list shows it.
    /// </summary>
    public class RSPermissionModel : IDModel
    {
        public RSPermissionModel(string name, RSPermission permission)
        {
            this.Name = name;
            this.RSPermission = permission;
        }

        public RSPermission RSPermission { get; set; }
    }
}
