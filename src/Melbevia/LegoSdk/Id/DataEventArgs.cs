using System;

namespace Melbevia.LegoSdk.Id
{
    /// <summary>
    /// Event arguments for events containing data
    /// </summary>
    public class DataEventArgs<T> : EventArgs
    {

        public T data { get; set; }

    }
}
