/*
 * Checks that UserPassword.Verify accepts passwords from UserPassword.Hash and legacy stored
 * digests, while rejecting case changes, empty input, the raw digest and empty stored passwords.
 */
using Store.Users.Entities;
using Store.Users.Services;

namespace Store.Tests;

public class UserPasswordTests
{
    [Fact]
    public void VerifiesIdentityHashAndLegacyDigestAndRefusesWrongOrEmpty()
    {
        var user = new UserEntity { UserName = "u" };
        user.Password = UserPassword.Hash(user, "secret");
        Assert.True(UserPassword.Verify(user, "secret"));
        Assert.False(UserPassword.Verify(user, "Secret"));
        Assert.False(UserPassword.Verify(user, ""));

        var legacy = new UserEntity { UserName = "old", Password = "e14fcd72fc01736928c70c08a0328de5" };
        Assert.True(UserPassword.Verify(legacy, "123456"));
        // Verify must transform the input before comparing, so the stored text itself never
        // matches.
        Assert.False(UserPassword.Verify(legacy, "e14fcd72fc01736928c70c08a0328de5"));
        // An empty stored password rejects every input.
        Assert.False(UserPassword.Verify(new UserEntity { Password = "" }, "x"));
    }
}
