using MAX.Framework.Validation;

namespace Store.Framework.Common;

public static class RequestValidationExtensions
{
    /// <summary>
    /// Checks the request's DataAnnotations and throws ValidationException with the first message.
    /// </summary>
    public static void Validate<T>(this T request) where T : class => RequestValidator.Validate(request);
}
