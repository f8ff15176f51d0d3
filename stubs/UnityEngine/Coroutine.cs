// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitFor*, WaitUntil/While, CustomYieldInstruction, AsyncOperation): what a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        [NonSerialized] internal MonoBehaviour m_Owner;
        [NonSerialized] internal IEnumerator m_Routine;
        [NonSerialized] internal string m_MethodName;
        [NonSerialized] internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        [NonSerialized] internal bool m_Done;
        [NonSerialized] internal object m_Wait;       // what the coroutine waits on
        [NonSerialized] internal int m_Frame;         // the frame (or fixed step) after which it may resume
        [NonSerialized] internal double m_Until;      // WaitForSeconds(Realtime): the time it resumes at
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_UnscaledTime + waitTime;
                if (Time.s_UnscaledTime < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // An operation that ends on a later frame. Stand-ins in this assembly end it with Complete().
    public class AsyncOperation : YieldInstruction
    {
        [NonSerialized] bool m_IsDone;
        [NonSerialized] internal float m_Progress;
        public bool allowSceneActivation = true;
        public int priority;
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
