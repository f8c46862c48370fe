// Stand-in for Unity's MonoBehaviour, coroutines, yield instructions and Invoke.
// The player loop that drives them is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Reflect.Method(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(e, methodName);
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        public void StopCoroutine(IEnumerator e) { foreach (var c in Host.coroutines.Where(c => c.owner == this && c.root == e)) c.done = true; }
        public void StopCoroutine(string methodName) { foreach (var c in Host.coroutines.Where(c => c.owner == this && c.methodName == methodName)) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Host.coroutines.Where(c => ReferenceEquals(c.owner, this))) c.done = true; }

        public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        public void CancelInvoke() => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        public bool IsInvoking(string methodName) => Host.invokes.Any(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting => !p(); }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame, waitFixed;
        internal float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName; stack.Push(routine);
        }

        /// <summary>Runs the routine until its next yield, or to its end.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Host.Report(ex); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Host.frame;
                waitFixed = Host.fixedSteps;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
        }

        /// <summary>True when what the routine waits for has come, in the given phase of the frame.</summary>
        internal bool Ready(Host.Phase phase)
        {
            switch (wait)
            {
                case WaitForFixedUpdate _: return phase == Host.Phase.Fixed && Host.fixedSteps > waitFixed;
                case WaitForEndOfFrame _: return phase == Host.Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Host.Phase.Update && Time.time >= waitUntil;
                case CustomYieldInstruction c: return phase == Host.Phase.Update && !c.keepWaiting;
                case AsyncOperation a: return phase == Host.Phase.Update && a.isDone;
                case Coroutine c: return phase == Host.Phase.Update && c.done;
                default: return phase == Host.Phase.Update && Host.frame > waitFrame;
            }
        }
    }
}
