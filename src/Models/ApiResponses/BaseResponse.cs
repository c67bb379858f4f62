/*
 * Generic API reply with a success flag, a server message and an untyped Result.
 */
namespace TorroRel.Models.ApiResponses
{
    using Newtonsoft.Json;

    public class BaseResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }
}
