// The stand-in's own player loop, no Unity API: in Unity the engine runs the frames; here the
// host program calls Host.Frame once a frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<Object> doomed = new List<Object>();

        internal static IEnumerable<T> All<T>() => objects.SelectMany(o => o.components.OfType<T>());

        /// <summary>
        /// Forgets the scene and the time, so that a new scene starts at zero.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            Time.time = 0f;
        }

        /// <summary>
        /// One frame: Awake once for each script not yet awake, then Start once, Update on each
        /// enabled script, the coroutines that were running before it, the removal of what Destroy
        /// marked, and last the physics step.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var scripts = All<MonoBehaviour>().ToList();
            var resumed = coroutines.ToList();
            foreach (var script in scripts.Where(s => !s.awake))
            {
                script.awake = true;
                script.Call("Awake");
            }
            foreach (var script in scripts.Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (var script in scripts.Where(s => s.enabled))
            {
                script.Call("Update");
            }
            foreach (var coroutine in resumed.Where(c => c.owner.destroyed || !c.routine.MoveNext()))
            {
                coroutines.Remove(coroutine);
            }
            foreach (var obj in doomed)
            {
                obj.destroyed = true;
                (obj as Component)?.gameObject.components.Remove((Component)obj);
            }
            doomed.Clear();
            Physics.Step(deltaTime);
        }
    }
}
