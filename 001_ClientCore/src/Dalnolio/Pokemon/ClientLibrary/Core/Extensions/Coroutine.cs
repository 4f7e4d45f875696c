using System;
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Extensions
{
    /// <summary>
    /// The Coroutine class.
    /// </summary>
    /// <typeparam name="T">
    /// The object returned by the coroutine method.
    /// </typeparam>
    public class Coroutine<T>
    {
        /// <summary>
        /// Holds the exception from the wrapped routine. Non-null means the routine ended by
        /// throwing.
        /// </summary>
        private Exception _e = null;
        private T _returnVal;

        public Coroutine()
        {

        }

        /// <summary>
        /// Gets or sets a reference to the actual coroutine method that is executed by Unity.
        /// </summary>
        private UnityEngine.Coroutine actualCoroutine;
        /// <summary>
        /// Yield this from another coroutine to wait until the routine finishes, and only then read
        /// ReturnValue.
        /// </summary>
        public UnityEngine.Coroutine ActualCoroutine
        {
            get { return actualCoroutine; }
            set { actualCoroutine = value; }
        }

        /// <summary>
        /// Gets the object returned by the underlying coroutine (i.e. the co-iterator IEnumerator method) if the
        /// coroutine is finished.
        /// </summary>
        /// <returns>The object returned by the co-iterator IEnumerator method.</returns>
        public T ReturnValue
        {
            // Before the routine ends this is default(T). A captured exception is rethrown on
            // every read.
            get
            {
                if (_e != null) throw _e;
                return _returnVal;
            }
        }

        /// <summary>
        /// Internals method to invoke the co-iterator method and
        /// </summary>
        /// <param name="coroutine">Reference to the coroutine method.</param>
        // ReSharper disable once InconsistentNaming
        public IEnumerator CoInternalRoutine(IEnumerator coroutine)
        {
            // ReSharper disable once LoopVariableIsNeverChangedInsideLoop
            while (true)
            {
                // C# does not allow yield return inside a try with a catch, so only MoveNext is
                // wrapped and the yield stays outside.
                try
                {
                    if (!coroutine.MoveNext()) break;
                }
                catch (Exception e)
                {
                    _e = e;
                    break;
                }

                var val = coroutine.Current;
                // The first yielded value that is a T ends the routine and becomes the result; it
                // never reaches Unity. null is never a T here, so a null yield still passes
                // through as a one-frame wait.
                if (val is T)
                {
                    _returnVal = (T)val;
                    break;
                }

                // Anything else, such as a wait instruction, is handed to Unity to schedule.
                yield return coroutine.Current;
            }
        }
    }

    public abstract class ExtendedMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Translates original through the I10N singleton, creating that singleton on first use.
        /// </summary>
        protected static string _ (string original)
        {
            return SingletonMonoBehaviourBase<Utilities.I10N>.Instance.GetI10NString(original);
        }
        
        protected Coroutine<T> StartCoroutine<T>(IEnumerator coroutine)
        {
            // If the routine ends without yielding a T, ReturnValue stays default(T).
            var retVal = new Coroutine<T>();
            retVal.ActualCoroutine = base.StartCoroutine(retVal.CoInternalRoutine(coroutine));
            return retVal;
        }

    }
}

namespace Dalnolio.Pokemon.ClientLibrary.Core.Extensions
{
    public abstract class SingletonMonoBehaviourBase<TMonoBehaviour> : ExtendedMonoBehaviour where TMonoBehaviour : ExtendedMonoBehaviour
    {
        protected SingletonMonoBehaviourBase() { }

        public static TMonoBehaviour Instance
        {
            get
            {
                // The first read runs SingletonCreator's static constructor, which creates the
                // GameObject and component.
                return SingletonCreator.Instance;
            }
        }

        /// <summary>
        /// Static per closed generic type, so each TMonoBehaviour allows one Awake.
        /// </summary>
        private static bool _hasInit;
        public void Awake()
        {
            // A second component of the same type, for example one placed in a scene, throws here.
            if (_hasInit)
            {
                DebugLog.LogFatal("A SingletonMonoBehaviourBase is being initialized again.");
                throw new Exception("A SingletonMonoBehaviourBase is being initialized again.");
            }

            _hasInit = true;

            // OnAwake runs inside AddComponent during instance creation, before Instance has a
            // value. OnAwake must not read Instance.
            OnAwake();
        }


        /// <summary>
        /// What the class wants to do when the singleton is created.
        /// </summary>
        protected abstract void OnAwake();


        /// <summary>
        /// 定义单实例静态类
        /// </summary>
        private static class SingletonCreator
        {

            static SingletonCreator()
            {
                // An exception here surfaces as TypeInitializationException, and every later
                // access to Instance fails the same way.
                Instance = CreateInstance();
            }

            private static Transform _singletonParent;

            private static TMonoBehaviour CreateInstance()
            {
                if (_singletonParent == null)
                {
                    // A GameObject at Scripts/Singletons must exist when Instance is first read.
                    // Otherwise obj is null and the next line throws.
                    var obj = GameObject.Find("Scripts/Singletons");

                    _singletonParent = obj.transform;
                }

                try
                {
                    // The GameObject is named after the full type name.
                    var gameObject = new GameObject(typeof(TMonoBehaviour).ToString());
                    var monoBehaviour = gameObject.AddComponent<TMonoBehaviour>();
                    monoBehaviour.transform.parent = _singletonParent;
                    GameObject.DontDestroyOnLoad(monoBehaviour);

                    return monoBehaviour;
                }
                catch (Exception e)
                {
                    DebugLog.LogFatal("{0},{1}",e.Message,e.StackTrace);
                    // Rethrows after logging, so the static constructor still fails.
                    throw;
                }
            }

            internal static readonly TMonoBehaviour Instance;
        }
    }

}
