namespace BRIVATIA.Bend.Admin
{
    /// <summary>
    /// Thrown by the API calls whose callers must learn of a failed request.
    /// </summary>
    public class APIException : Exception
    {
    }
}
