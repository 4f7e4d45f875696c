// Part of the host stand-in (a stand-in for the Unity player): the engine and widget members it drives, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityPlayer
{
    /// <summary>
    /// The members of one boot's engine stand-in (UnityEngine) and NGUI stand-in (Plugins) that the player
    /// uses, found by name in that boot's load context. A widget type the Plugins assembly does not hold
    /// (yet) stays null and is simply not shown or fired.
    /// </summary>
    internal sealed class EngineApi
    {
        private const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly Assembly[] _assemblies;
        private readonly Assembly _engine;
        private readonly Type _engineType;
        private readonly Type _behaviourType;
        private readonly Type _monoBehaviourType;
        private readonly MethodInfo _runFrame;
        private readonly MethodInfo _reset;
        private readonly MethodInfo _getRootObjects;
        private readonly MethodInfo _isAlive;
        private readonly MethodInfo _getComponents;
        private readonly MethodInfo _addComponent;
        private readonly MethodInfo _sendMessage;
        private readonly MethodInfo _sendMessageWith;
        private readonly MethodInfo _notify;
        private readonly PropertyInfo _frameCount;
        private readonly PropertyInfo _dataPath;
        private readonly PropertyInfo _logHandler;
        private readonly PropertyInfo _name;
        private readonly PropertyInfo _activeSelf;
        private readonly PropertyInfo _activeInHierarchy;
        private readonly PropertyInfo _goTransform;
        private readonly PropertyInfo _componentGameObject;
        private readonly PropertyInfo _transformParent;
        private readonly PropertyInfo _behaviourEnabled;
        private readonly Dictionary<Type, bool> _onClickReceivers = new Dictionary<Type, bool>();
        private readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();

        public readonly Type GameObjectType;
        /// <summary>Engine.FrameStep: the game time a frame takes.</summary>
        public readonly float FrameStep;
        public readonly Type ComponentType;

        // NGUI (Plugins), by NGUI's own names; null where the stand-in has none.
        public readonly Type UILabel;
        public readonly Type UIInput;
        public readonly Type UIToggle;
        public readonly Type UIButton;
        public readonly Type UISprite;
        public readonly Type UITexture;
        public readonly Type UIEventListener;
        public readonly Type EventDelegate;

        public EngineApi(Assembly engine, Assembly plugins, Assembly game)
        {
            _engine = engine;
            _assemblies = new[] { game, plugins, engine };
            _engineType = Required(engine, "UnityEngine.Engine");
            var objectType = Required(engine, "UnityEngine.Object");
            GameObjectType = Required(engine, "UnityEngine.GameObject");
            ComponentType = Required(engine, "UnityEngine.Component");
            var transformType = Required(engine, "UnityEngine.Transform");
            _behaviourType = Required(engine, "UnityEngine.Behaviour");
            _monoBehaviourType = Required(engine, "UnityEngine.MonoBehaviour");

            _runFrame = RequiredMethod(_engineType, "RunFrame", Type.EmptyTypes);
            _reset = RequiredMethod(_engineType, "Reset", Type.EmptyTypes);
            _getRootObjects = RequiredMethod(_engineType, "GetRootObjects", Type.EmptyTypes);
            _frameCount = RequiredProperty(_engineType, "FrameCount");
            _dataPath = RequiredProperty(_engineType, "DataPath");
            _logHandler = RequiredProperty(_engineType, "LogHandler");
            _isAlive = RequiredMethod(objectType, "op_Implicit", new[] { objectType });
            _name = RequiredProperty(objectType, "name");
            _activeSelf = RequiredProperty(GameObjectType, "activeSelf");
            _activeInHierarchy = RequiredProperty(GameObjectType, "activeInHierarchy");
            _goTransform = RequiredProperty(GameObjectType, "transform");
            _componentGameObject = RequiredProperty(ComponentType, "gameObject");
            _transformParent = RequiredProperty(transformType, "parent");
            _behaviourEnabled = RequiredProperty(_behaviourType, "enabled");
            _getComponents = GenericMethod(GameObjectType, "GetComponents", 0).MakeGenericMethod(ComponentType);
            _addComponent = GenericMethod(GameObjectType, "AddComponent", 0);
            _sendMessage = RequiredMethod(GameObjectType, "SendMessage", new[] { typeof(string) });
            _sendMessageWith = RequiredMethod(GameObjectType, "SendMessage", new[] { typeof(string), typeof(object) });
            FrameStep = (float)_engineType.GetField("FrameStep").GetValue(null);

            UILabel = FindType("UILabel");
            UIInput = FindType("UIInput");
            UIToggle = FindType("UIToggle");
            UIButton = FindType("UIButton");
            UISprite = FindType("UISprite");
            UITexture = FindType("UITexture");
            UIEventListener = FindType("UIEventListener");
            EventDelegate = FindType("EventDelegate");
            var uiCamera = FindType("UICamera");
            if (uiCamera != null)
                _notify = uiCamera.GetMethod("Notify", BindingFlags.Public | BindingFlags.Static, null, new[] { GameObjectType, typeof(string), typeof(object) }, null);
        }

        // ---- Engine ------------------------------------------------------------------------------

        public void RunFrame()
        {
            Call(_runFrame, null);
        }

        public void Reset()
        {
            Call(_reset, null);
        }

        public int FrameCount()
        {
            return (int)_frameCount.GetValue(null);
        }

        public void SetDataPath(string dir)
        {
            _dataPath.SetValue(null, dir);
        }

        /// <summary>Engine.LogHandler = (type, message) => player.Record(type.ToString(), message).</summary>
        public void SetLogHandler(GamePlayer player)
        {
            var handlerType = _logHandler.PropertyType; // Action<UnityEngine.LogType, string>
            var logType = handlerType.GetGenericArguments()[0];
            var sink = new LogSink(player);
            var method = typeof(LogSink).GetMethod("Write").MakeGenericMethod(logType);
            _logHandler.SetValue(null, Delegate.CreateDelegate(handlerType, sink, method));
        }

        public void ClearLogHandler()
        {
            _logHandler.SetValue(null, null);
        }

        public object[] RootObjects()
        {
            var roots = (Array)Call(_getRootObjects, null);
            var list = new object[roots.Length];
            roots.CopyTo(list, 0);
            return list;
        }

        // ---- objects -----------------------------------------------------------------------------

        /// <summary>Unity's truth test: not null and not destroyed.</summary>
        public bool Alive(object unityObject)
        {
            return unityObject != null && (bool)_isAlive.Invoke(null, new[] { unityObject });
        }

        public string Name(object unityObject)
        {
            return (string)_name.GetValue(unityObject);
        }

        public bool ActiveSelf(object go)
        {
            return (bool)_activeSelf.GetValue(go);
        }

        public bool ActiveInHierarchy(object go)
        {
            return (bool)_activeInHierarchy.GetValue(go);
        }

        /// <summary>The live children of a GameObject, in order (the transform enumerates them).</summary>
        public List<object> Children(object go)
        {
            var list = new List<object>();
            var transform = (IEnumerable)_goTransform.GetValue(go);
            foreach (var child in transform)
            {
                if (!Alive(child)) continue;
                var childGo = _componentGameObject.GetValue(child);
                if (Alive(childGo)) list.Add(childGo);
            }
            return list;
        }

        public object Parent(object go)
        {
            var parent = _transformParent.GetValue(_goTransform.GetValue(go));
            return Alive(parent) ? _componentGameObject.GetValue(parent) : null;
        }

        public List<object> Components(object go)
        {
            var list = new List<object>();
            foreach (var c in (Array)Call(_getComponents, go))
                if (Alive(c)) list.Add(c);
            return list;
        }

        public object NewGameObject(string name)
        {
            try
            {
                return Activator.CreateInstance(GameObjectType, name);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        public void SetParent(object child, object parent)
        {
            _transformParent.SetValue(_goTransform.GetValue(child), _goTransform.GetValue(parent));
        }

        public object AddComponent(object go, Type componentType)
        {
            return Call(_addComponent.MakeGenericMethod(componentType), go);
        }

        /// <summary>
        /// Sends the message as NGUI's UICamera does: UICamera.Notify(go, message, arg) where the NGUI stand-in
        /// has it, else GameObject.SendMessage(message[, arg]).
        /// </summary>
        public void Notify(object go, string message, object arg)
        {
            if (_notify != null) Call(_notify, null, go, message, arg);
            else if (arg == null) Call(_sendMessage, go, message);
            else Call(_sendMessageWith, go, message, arg);
        }

        /// <summary>Behaviour.enabled (true for components that are not behaviours).</summary>
        public bool Enabled(object component)
        {
            return !_behaviourType.IsInstanceOfType(component) || (bool)_behaviourEnabled.GetValue(component);
        }

        /// <summary>Whether SendMessage("OnClick") reaches the component: a script method OnClick() (or OnClick(x)), any access.</summary>
        public bool ReceivesOnClick(object component)
        {
            if (!_monoBehaviourType.IsInstanceOfType(component)) return false;
            var type = component.GetType();
            bool found;
            if (_onClickReceivers.TryGetValue(type, out found)) return found;
            for (var t = type; t != null && t.Assembly != _engine && !found; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Instance | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != "OnClick" || m.IsAbstract || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && !ps[0].ParameterType.IsValueType))
                    {
                        found = true;
                        break;
                    }
                }
            }
            _onClickReceivers[type] = found;
            return found;
        }

        /// <summary>Whether the type (a widget type) receives OnClick itself, as NGUI's widgets do.</summary>
        public bool TypeReceivesOnClick(Type type)
        {
            for (var t = type; t != null && t.Assembly != _engine; t = t.BaseType)
                foreach (var m in t.GetMethods(Instance | BindingFlags.DeclaredOnly))
                    if (m.Name == "OnClick" && !m.IsAbstract && m.GetParameters().Length == 0)
                        return true;
            return false;
        }

        public static bool Is(Type widgetType, object component)
        {
            return widgetType != null && widgetType.IsInstanceOfType(component);
        }

        // ---- types -------------------------------------------------------------------------------

        /// <summary>A type by full name from the game, the plugins or the engine (this boot's copies).</summary>
        public Type FindType(string fullName)
        {
            Type found;
            if (_typesByName.TryGetValue(fullName, out found)) return found;
            foreach (var asm in _assemblies)
            {
                found = asm.GetType(fullName, false);
                if (found != null) break;
            }
            _typesByName[fullName] = found;
            return found;
        }

        /// <summary>Invokes through reflection; an exception thrown inside comes out unwrapped.</summary>
        public static object Call(MethodInfo method, object target, params object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        private static Type Required(Assembly asm, string fullName)
        {
            var t = asm.GetType(fullName, false);
            if (t == null) throw new InvalidOperationException(asm.GetName().Name + " holds no " + fullName + ".");
            return t;
        }

        private static MethodInfo RequiredMethod(Type type, string name, Type[] parameters)
        {
            var m = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance, null, parameters, null);
            if (m == null) throw new InvalidOperationException(type.FullName + " has no method " + name + ".");
            return m;
        }

        private static PropertyInfo RequiredProperty(Type type, string name)
        {
            var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (p == null) throw new InvalidOperationException(type.FullName + " has no property " + name + ".");
            return p;
        }

        private static MethodInfo GenericMethod(Type type, string name, int parameterCount)
        {
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                if (m.Name == name && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == parameterCount)
                    return m;
            throw new InvalidOperationException(type.FullName + " has no generic method " + name + "<T>.");
        }

        /// <summary>The target of Engine.LogHandler (a delegate over the context's LogType).</summary>
        private sealed class LogSink
        {
            private readonly GamePlayer _player;

            public LogSink(GamePlayer player)
            {
                _player = player;
            }

            public void Write<TLogType>(TLogType type, string message)
            {
                _player.Record(type.ToString(), message);
            }
        }
    }
}
