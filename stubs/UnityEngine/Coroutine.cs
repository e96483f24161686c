// Stand-in for the engine's coroutines: Coroutine, YieldInstruction and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Coroutine waitingFor;
        int resumeFrame;
        float resumeTime;
        internal bool done;

        Coroutine(MonoBehaviour owner) { this.owner = owner; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner);
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            all.Add(co);
            co.Step();
            return co;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            all.Remove(this);
        }

        /// <summary>Runs the routine to its next yield, entering yielded routines at once.</summary>
        void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other)
                {
                    if (other.done) continue;
                    waitingFor = other;
                    return;
                }
                resumeFrame = Time.frameCount + 1;
                resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
        }

        internal static void RunAll()
        {
            foreach (var co in all.ToList())
            {
                if (co.done) continue;
                if (co.waitingFor != null)
                {
                    if (!co.waitingFor.done) continue;
                    co.waitingFor = null;
                    co.Step();
                }
                else if (Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime)
                {
                    co.Step();
                }
            }
        }
    }
}
