using Microsoft.AspNetCore.Mvc;

namespace Store.Framework.Base;

/// <summary>
/// Base of the modules' controllers: request bodies bind from JSON and plain parameters from the
/// query string.
/// </summary>
[ApiController]
public abstract class AppControllerBase : ControllerBase
{
}
