// Part of the stand-ins (see GamerServices.cs, Storage.cs): the Xbox's asynchronous calls, which here
// complete at once.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework
{
    static class Completed
    {
        public static IAsyncResult Result<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }

        public static T Value<T>(IAsyncResult result)
        {
            return ((Task<T>)result).Result;
        }
    }
}
