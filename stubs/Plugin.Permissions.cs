// Stand-in for Plugin.Permissions and the phone's permission prompt: the phone's user grants what is requested.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        private readonly HashSet<Permission> granted = new HashSet<Permission>();

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            this.granted.UnionWith(permissions);
            // This stub grants every requested permission, whereas the real plugin returns what
            // the user chose in the system prompt.
            return Task.FromResult(permissions.ToDictionary(permission => permission, permission => PermissionStatus.Granted));
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(this.granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
