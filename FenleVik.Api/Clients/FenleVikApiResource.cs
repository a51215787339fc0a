/*
 * Base for the per-area API objects, holding the client object and a resource path string, both
 * fixed at construction.
 */
namespace FenleVik.Api.Clients
{
    public abstract class FenleVikApiResource
    {
        protected FenleVikApiResource(FenleVikApi api, string resourcePath)
        {
            Api = api;
            ResourcePath = resourcePath;
        }

        protected FenleVikApi Api { get; }
        protected string ResourcePath { get; }
    }
}
