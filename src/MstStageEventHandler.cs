/*
 * Loads the active stage events with a GET to a fixed path and forwards the parsed MstStageEvent
 * array to the callback given at construction, suppressing success and error callbacks alike once
 * Suspend has been called or when they are null.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZaldeTia;

public class MstStageEventHandler : BaseModelHandler
{
    private const string MstStageEventResourcePath = "/api/mst_stage_events/active";

    private Action<MstStageEvent[]> onSuccess;
    private Action<HTTP> onError;

    public MstStageEventHandler(Action<MstStageEvent[]> _onSuccess, Action<HTTP> _onError)
    {
        onSuccess = _onSuccess;
        onError = _onError;
    }

    public void GetActiveMstEvent()
    {
        Func<MstStageEvent[], bool> onSuccessWrap = (mstStageEvents) =>
        {
            if (Verified(onSuccess)) {
                onSuccess(mstStageEvents);
            }
            return true;
        };

        Net.HTTP.GetAndParse<MstStageEvent[]>(MstStageEventResourcePath, null, onSuccessWrap,
            onError: (error) =>
        { 
            // A delivered error yields false to Net.HTTP; a skipped one yields true.
            if (Verified(onError)) {
                onError(error);
                return false;
            }
            return true;
        });
    }
}
