/**
 *  Handles callback in Unity Main Thread.
 *  You should not extend this class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Arinternalio
{
    /// <summary>
    /// Lets code on other threads hand results to Unity's main thread. AddUserCallback and
    /// CreateValidatePurchaseRequest store work, and Update, which Unity runs each frame on the
    /// main thread, invokes it. Ario.Init creates the instance it uses through Create.
    /// </summary>
    public class ArioCallbacks : MonoBehaviour
    {
        /// <summary>
        /// Set by CreateValidatePurchaseRequest and cleared by Update after dispatch. Only one
        /// validation is held: a second request before the next frame overwrites the first, and the
        /// first is never invoked.
        /// </summary>
        private bool isAsyncValidationRequested;
        private volatile ValidatePurchaseCallback validatePurchaseDelegate;

        private class UserCallback
        {
            public Ario.CallbackJson callback;
            public Ario.Result result;
            public string json;
        }

        private class ValidatePurchaseCallback
        {
            public Ario.ValidatePurchaseCallback callback;
            public int payload;
            public Ario.LockResultCode result;
            public string orderID;
        }

        /// <summary>
        /// Pending user callbacks in arrival order. Every access locks on the list itself, because
        /// AddUserCallback can be called from other threads while Update reads it.
        /// </summary>
        private volatile List<UserCallback> callbacksQueue = new List<UserCallback>();

        public void AddUserCallback(Ario.CallbackJson callback, Ario.Result result, string json)
        {
            UserCallback c = new UserCallback();
            c.callback = callback;
            c.result = result;
            c.json = json;
            lock (this.callbacksQueue)
            {
                this.callbacksQueue.Add(c);
            }

        }

        public void CreateValidatePurchaseRequest(Ario.ValidatePurchaseCallback callback, int payload, string orderID, Ario.LockResultCode result)
        {
            this.isAsyncValidationRequested = true;

            ValidatePurchaseCallback c = new ValidatePurchaseCallback();
            c.callback = callback;
            c.payload = payload;
            c.result = result;
            c.orderID = orderID;

            this.validatePurchaseDelegate = c;
        }

        void Update()
        {
            if (this.isAsyncValidationRequested)
            {
                if (this.validatePurchaseDelegate != null)
                {
                    // The delegate reference is kept after the call. Only the flag is cleared, so
                    // each request runs once.
                    this.validatePurchaseDelegate.callback(this.validatePurchaseDelegate.payload, this.validatePurchaseDelegate.orderID, this.validatePurchaseDelegate.result);
                }
                this.isAsyncValidationRequested = false;
            }

            // At most one user callback is taken per frame, so three queued replies take three
            // frames. The callback runs after the lock is released, so user code never runs while
            // the queue is locked.
            UserCallback callback = null;
            lock (this.callbacksQueue)
            {
                if (this.callbacksQueue.Count > 0)
                {
                    callback = this.callbacksQueue[0];
                    this.callbacksQueue.RemoveAt(0);
                }
            }
            if (callback != null)
            {
                callback.callback(callback.result, callback.json);
            }
        }

        /// <summary>
        /// Must run on the main thread because it creates a GameObject. Init calls it once, after
        /// successful setup, so the handler is kept across scene loads.
        /// </summary>
        public static ArioCallbacks Create()
        {
            GameObject go = new GameObject("Ario Callback Handler");
            DontDestroyOnLoad(go);
            return go.AddComponent<ArioCallbacks>();
        }
    }
}
