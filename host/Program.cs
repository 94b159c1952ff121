// Host example: loads the shops and users modules through the MAX stand-in (stubs/MAX) and serves
// them over HTTP. POST /auth/login is the sign-in stand-in: the users module checks the password and
// the online-user store issues the bearer token.
using MAX.Hosting;
using Store.Users.Contracts;

var builder = WebApplication.CreateBuilder(args);
var modules = builder.AddModules(new Store.Shops.Startup(), new Store.Users.Startup());
var app = builder.Build();
app.UseModules(modules);

app.MapPost("/auth/login", async (SignInRequest request, IUserAuthenticationService authentication, OnlineUserStore sessions, CancellationToken ct) =>
    await authentication.Authenticate(request.UserName, request.Password, ct) is { } user
        ? Results.Ok(new { token = sessions.SignIn(user.UserName), user })
        : Results.Unauthorized());

app.Run();

internal sealed record SignInRequest(string UserName, string Password);

public partial class Program;
