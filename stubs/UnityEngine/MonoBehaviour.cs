// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Script base. The engine calls Awake, OnEnable, Start, Update, OnDisable and OnDestroy by name
    /// (private ones too) as Unity does; see Engine.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool EnabledState;
        internal bool Started;

        /// <summary>Runs the routine up to its first yield now, then once per frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        /// <summary>Stops every coroutine this behaviour started.</summary>
        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        /// <summary>Calls the named method after the given seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        /// <summary>Calls the named method after the given seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
    }
}
