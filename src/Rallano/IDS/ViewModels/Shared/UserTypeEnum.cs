/*
 * Two user roles: Admin and User.
 */
namespace Rallano.IDS.ViewModels.Shared
{
    public enum UserTypeEnum
    {
        Admin,
        User
    }
}
