/*
 * Loads users from wxxd.user through FreeSql and resolves the account hierarchy. GetUser returns a
 * main account as stored. For a sub-account, it finds the parent through the private GetMainUser
 * and overlays the parent's OEM id, pricing fields and 积分用户 authority onto the loaded instance;
 * nothing is written back here. The public GetMainUser returns the account itself or its parent.
 * An unknown name yields null, while a parent that is missing or not itself a main account raises
 * AppException 2001.
 */
using FreeSql;
using MAX.Core.DependencyInjection;
using MAX.Framework.Commons;
using Store.Users.Entities;

namespace Store.Users.Repositories;

/// <summary>
/// 用户基础仓储
/// </summary>
internal class UserRepository(IFreeSql freeSql):BaseRepository<UserEntity>(freeSql),IUserRepository,ITransientDependency
{
    public async Task<UserEntity> GetUser(string userName)
    {
        var user = await Where(u => u.UserName == userName).FirstAsync();

        if (user is null) return null;

        if (user.IsMainUser) return user;

        var mainUser = await GetMainUser(user);

        user.OemId = mainUser.OemId;
        user.ShopPointsPerMonth = mainUser.ShopPointsPerMonth;
        user.PostagePerOrder = mainUser.PostagePerOrder;
        user.RefundPostagePerOrder = mainUser.RefundPostagePerOrder;
        user.GiftOemAmountPerOrder = mainUser.GiftOemAmountPerOrder;
        user.SyncLogisticsPerOrder = mainUser.SyncLogisticsPerOrder;

        // The split drops empty and whitespace-only entries and trims each one, and the set merges
        // duplicates, so the joined result may hold fewer entries than the stored text.
        var authorities = (user.Authority ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();
        // 子账号跟随主账号的「积分用户」权限：有则保留，无则移除
        if ((mainUser.Authority ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Contains("积分用户"))
        {
            authorities.Add("积分用户");
        }
        else
        {
            authorities.Remove("积分用户");
        }
        user.Authority = string.Join(",", authorities);

        return user;
    }

    public async Task<UserEntity> GetMainUser(string userName)
    {
        var user = await Where(u => u.UserName == userName).FirstAsync();
        return user is null ? null : await GetMainUser(user);
    }

    private async Task<UserEntity> GetMainUser(UserEntity user)
    {
        if (user.IsMainUser)
        {
            return user;
        }

        var mainUser = await Where(u => u.UserName == user.ParentUserName).FirstAsync();
        if (mainUser is null || !mainUser.IsMainUser)
        {
            throw new AppException("主账号不存在或账号关系无效，请联系管理员", 2001);
        }

        return mainUser;
    }
}
