/*
 * Holds the single message string of a bad-request reply.
 */
namespace ValnoTro.Infrastructure.ApiModels
{
    public class BadRequest
    {
        public string Message { get; set; }
    }
}
