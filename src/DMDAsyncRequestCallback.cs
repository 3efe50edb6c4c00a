/*
 * Receives a finished request's outcome, its ID, the caller's forceCheck flag and the reply text.
 */
using System;
using System.Text;
namespace talrovel
{
    public interface DMDAsyncRequestCallback
    {
        void onRequestFinished(bool success, bool forceCheck, int requestID, StringBuilder data);
    }
}
