// Stand-in for the More Effective Coroutines plug-in (MovementEffects.Timing): IEnumerator<float> coroutines run each frame by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing
    {
        class Entry { public IEnumerator<float> e; public string tag; public float resumeAt; public IEnumerator<float> waitFor; public bool dead; }

        internal class Runner : MonoBehaviour
        {
            void Update() { Timing.Tick(); }
        }

        const float UntilDone = float.NaN;
        static readonly List<Entry> entries = new List<Entry>();
        static Runner runner;
        static IEnumerator<float> pendingWait;

        static Timing() { EngineHost.Resetting += () => { entries.Clear(); runner = null; pendingWait = null; }; }

        static void EnsureRunner()
        {
            if (runner != null) return;
            var go = new GameObject("[Timing]");
            runner = go.AddComponent<Runner>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine) { return RunCoroutine(coroutine, null); }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine == null) return null;
            EnsureRunner();
            var en = new Entry { e = coroutine, tag = tag };
            entries.Add(en);
            Advance(en);   // the first part runs at once, up to its first yield
            return coroutine;
        }

        public static float WaitForSeconds(float waitTime) { return Time.time + waitTime; }

        public static float WaitUntilDone(IEnumerator<float> otherCoroutine)
        {
            pendingWait = otherCoroutine;
            return UntilDone;
        }

        public static void KillCoroutines()
        {
            foreach (var en in entries) en.dead = true;
            entries.Clear();
        }

        public static void KillCoroutines(string tag)
        {
            foreach (var en in entries) if (en.tag == tag) en.dead = true;
            entries.RemoveAll(x => x.dead);
        }

        static bool IsRunning(IEnumerator<float> e)
        {
            foreach (var en in entries) if (!en.dead && ReferenceEquals(en.e, e)) return true;
            return false;
        }

        static void Advance(Entry en)
        {
            pendingWait = null;
            bool more;
            try { more = en.e.MoveNext(); }
            catch (Exception ex) { Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); more = false; }
            if (!more || en.dead) { en.dead = true; entries.Remove(en); }
            else if (float.IsNaN(en.e.Current)) { en.waitFor = pendingWait; en.resumeAt = float.NegativeInfinity; }
            else en.resumeAt = en.e.Current;
            pendingWait = null;
        }

        internal static void Tick()
        {
            float now = Time.time;
            foreach (var en in entries.ToArray())
            {
                if (en.dead) continue;
                if (en.waitFor != null) { if (IsRunning(en.waitFor)) continue; en.waitFor = null; }
                else if (en.resumeAt > now + 0.001f) continue;   // a little slack for float time sums
                Advance(en);
            }
        }
    }
}

public static class MECExtensionMethods
{
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            yield return coroutine.Current;
    }
}
