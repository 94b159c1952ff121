/*
 * Mapperly generates ToInfo at build time, copying UserEntity members onto the matching UserInfo
 * members.
 */
using Store.Users.Contracts.Dtos;
using Store.Users.Entities;

namespace Store.Users.Mappers;

[Riok.Mapperly.Abstractions.Mapper]
internal partial class UserMapper
{
    public partial UserInfo ToInfo(UserEntity entity);
}
