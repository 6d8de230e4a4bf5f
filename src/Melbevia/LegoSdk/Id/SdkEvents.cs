/*
 * Result payloads for the dispatchers: an outcome type and a message, with optional raw and parsed
 * JSON.
 */
namespace Melbevia.LegoSdk.Id
{
    public class SimpleResponse
    {
        public ResponseType type ;
        public string message ;
    }

    public class JsonResponse : SimpleResponse
    {
        public string jsonString ;
        public JsonObject jsonObject ;
    }
}
