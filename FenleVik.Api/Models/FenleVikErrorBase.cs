/*
 * Shape of a server error body; ExFactory uses Message and falls back to the status line when it
 * is null.
 */
namespace FenleVik.Api.Models
{
    public class FenleVikErrorBase
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
