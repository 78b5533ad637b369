/// <summary>
/// Base of the typed replies of the API.
/// </summary>
public abstract class AbstractApiResponse
{
}
