// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitFor*, CustomYieldInstruction, AsyncOperation): what a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        [NonSerialized] internal MonoBehaviour m_Owner;
        [NonSerialized] internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        [NonSerialized] internal bool m_Done;
        [NonSerialized] internal object m_Wait;       // what the coroutine waits on
        [NonSerialized] internal int m_Frame;         // the frame (or fixed step) after which it may resume
        internal Coroutine() { }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // An operation that ends on a later frame. Stand-ins in this assembly end it with Complete().
    public class AsyncOperation : YieldInstruction
    {
        [NonSerialized] bool m_IsDone;
        [NonSerialized] internal float m_Progress;
        public bool allowSceneActivation = true;
        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : m_Progress; } }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            if (completed != null) completed(this);
        }
    }
}
