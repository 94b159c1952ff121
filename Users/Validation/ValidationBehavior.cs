using MediatR;

namespace Store.Users.Validation;

/// <summary>
/// Pipeline step that validates the request before anything else runs; a failure throws and the
/// handler is never reached.
/// </summary>
public sealed class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    where TRequest : IRequest<TResponse>, IValidatableRequest
{
    public Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
    {
        cancellationToken.ThrowIfCancellationRequested();
        request.Validate();
        return next();
    }
}
