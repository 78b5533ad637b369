/*
 * Wraps a Java ad view handle; remove() forwards the call to it and skips a null handle.
 */
using UnityEngine;

public class AdViewPromise {
    AndroidJavaObject promise;

    public AdViewPromise(AndroidJavaObject promise) {
        this.promise = promise;
    }

    public void remove() {
        if(promise == null)
            return;
        promise.Call("remove");
    }
}
