namespace Store.Users.Validation;

/// <summary>
/// A request that checks itself; ValidationBehavior calls Validate before the rest of the pipeline.
/// </summary>
public interface IValidatableRequest
{
    void Validate();
}
