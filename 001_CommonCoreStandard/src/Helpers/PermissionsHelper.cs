/*
 * Checks a permission and asks the user for it only when it is not already granted, returning
 * whether it ends up granted.
 */
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Common.CoreStandard.Helpers
{
    public static class PermissionsHelper
    {
        public static async Task<bool> CheckAndSetPermission(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                var newStatus = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                status = newStatus[permission];
            }
            return status == PermissionStatus.Granted;
        }
    }
}
