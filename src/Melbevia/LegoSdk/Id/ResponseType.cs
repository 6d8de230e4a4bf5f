using UnityEngine;

namespace Melbevia.LegoSdk.Id
{
    // Response represent the possible responses from the sdk.
    public enum ResponseType : int
    {
        SUCCESS = 0,
        FAIL = 1,
        CANCEL = 2,
        INVALID = 3
    }
}
