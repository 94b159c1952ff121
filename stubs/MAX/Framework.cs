// Stand-in for the MAX.Framework types the modules name: errors, validation, caller, results, conventions, units of work.
using System.ComponentModel.DataAnnotations;
using FreeSql;
using MediatR;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;

namespace MAX.Framework.Commons
{
    /// <summary>A business error; the host answers 400 with its code and message.</summary>
    public class AppException(string message, int code = 400) : Exception(message)
    {
        public int Code { get; } = code;
    }
}

namespace MAX.Framework.Validation
{
    /// <summary>Checks an object's DataAnnotations, every property.</summary>
    public static class RequestValidator
    {
        /// <summary>Throws ValidationException with the first message.</summary>
        public static void Validate(object request)
        {
            if (!TryValidate(request, out var results))
                throw new ValidationException(results[0].ErrorMessage);
        }

        public static bool TryValidate(object request, out List<ValidationResult> results)
        {
            results = [];
            return Validator.TryValidateObject(request, new ValidationContext(request), results, validateAllProperties: true);
        }
    }
}

namespace MAX.Framework.Security
{
    /// <summary>The signed-in caller of the current request.</summary>
    public interface ICurrentUser
    {
        bool IsAuthenticated { get; }

        string? UserName { get; }
    }

    public interface IOnlineUserStore
    {
        /// <summary>Ends every session of the user.</summary>
        void SignOut(string userName);
    }
}

namespace MAX.Framework.Dtos
{
    public sealed record ApiResult(int Code, string Message)
    {
        public static ApiResult Ok() => new(0, "ok");
    }
}

namespace MAX.Framework.Conventions
{
    /// <summary>Every action of the controller that names no HTTP method answers POST.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultHttpPostAttribute : Attribute, IControllerModelConvention
    {
        public void Apply(ControllerModel controller)
        {
            foreach (var selector in controller.Actions.SelectMany(a => a.Selectors))
            {
                if (!selector.ActionConstraints.OfType<HttpMethodActionConstraint>().Any())
                    selector.ActionConstraints.Add(new HttpMethodActionConstraint(["POST"]));
            }
        }
    }
}

namespace MAX.Framework.Mediation
{
    /// <summary>The unit of work TransactionBehavior opened for the current request, if any.</summary>
    public sealed class UnitOfWorkExecutionContext
    {
        internal IRepositoryUnitOfWork? Unit { get; set; }

        public bool IsActive => Unit is not null;

        public IFreeSql Orm => Unit?.Orm ?? throw new InvalidOperationException("没有进行中的工作单元");
    }
}

namespace MAX.Framework.Repository
{
    using MAX.Framework.Mediation;

    /// <summary>Runs the rest of the pipeline in one transaction: committed on return, rolled back on a throw.</summary>
    public sealed class TransactionBehavior<TRequest, TResponse>(IFreeSql db, UnitOfWorkExecutionContext context)
        : IPipelineBehavior<TRequest, TResponse> where TRequest : IRequest<TResponse>
    {
        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            using var unit = db.CreateUnitOfWork();
            unit.GetOrBeginTransaction();
            context.Unit = unit;
            try
            {
                var response = await next();
                unit.Commit();
                return response;
            }
            finally
            {
                context.Unit = null;
            }
        }
    }
}
