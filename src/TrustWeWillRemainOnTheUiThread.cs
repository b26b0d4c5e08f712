/*
 * Runs the given function directly on the calling thread, with no marshalling.
 */
using System;
using MsmsImportExport;

namespace LanveLor
{
    public class TrustWeWillRemainOnTheUiThread : IInvokeOnParentThread
    {
        public TResult InvokeIfRequired<TResult>(Func<TResult> action)
        {
            return action();
        }
    }
}
