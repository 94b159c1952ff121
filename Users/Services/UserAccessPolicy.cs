/*
 * Decides whether an acting user may manage, or self-serve on, another account. Super-admins pass
 * every check first, and no one else may manage a super-admin. A main user manages itself and any
 * sub-user that names it as parent; anyone may self-serve on their own record.
 */
using Store.Users.Contracts.Enums;
using Store.Users.Entities;

namespace Store.Users.Services;

internal static class UserAccessPolicy
{
    public static bool IsAdmin(UserEntity actor)
    {
        return actor.SaLevel == UserAdminLevel.SuperAdmin;
    }

    public static bool Owns(UserEntity actor, UserEntity target)
    {
        // The parent name is matched without regard to case, and an actor that is not a main user
        // owns nothing.
        return actor.IsMainUser &&
               string.Equals(target.ParentUserName, actor.UserName, StringComparison.OrdinalIgnoreCase);
    }

    public static bool CanUseSelfService(UserEntity actor, UserEntity target)
    {
        return actor.Id == target.Id || CanManage(actor, target);
    }

    public static bool CanManage(UserEntity actor, UserEntity target)
    {
        if (IsAdmin(actor))
        {
            return true;
        }

        if (IsAdmin(target))
        {
            return false;
        }

        return actor.IsMainUser && (actor.Id == target.Id || Owns(actor, target));
    }
}
