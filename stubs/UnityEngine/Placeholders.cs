// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Prefabs and art are not written (DESIGN "The engine stand-in"):
    /// 1. A prefab the game loads by name is DataPath/Resources/PATH.prefab, one line naming its root
    ///    component types by full name, comma separated ("Assets.Scripts.UI.UILogin, UIPanel").
    ///    A line naming one non-component type (e.g. "UnityEngine.Texture2D") is a blank asset of that type.
    ///    Further lines "PATH: Type, Type" name what the prefab's children carry where a script reads them
    ///    before it could make them (a list's cells); "Grid/Item[4]: Type" stands for the cells Item0..Item3.
    ///    A field named as the last part of such a line's path ("Root/TexIcon: UITexture") is that child.
    ///    "-name" among a line's types names a field of its object's components that the prefab leaves unwired (null);
    ///    "name=value" gives a serialized field of its object's components the value the prefab held (a toggle's
    ///    group=2), "#" in the value standing for the cell's number on a "[N]" line (index=#); "prefab" makes the
    ///    line's object a prefab of its own that the root's field of its name holds (not a child: Instantiate of
    ///    the root leaves it out, as a reference to another prefab).
    /// 2. On an object built from it (and its clones and descendants), Transform.Find makes missing children
    ///    blank; GetComponent on such a blank child adds a blank component; a component's public or
    ///    [SerializeField] field of a UnityEngine.Object type is filled, before Awake, with a blank child
    ///    named after the field carrying that type (a GameObject field gets the child, a Transform field
    ///    its transform, an asset type a blank asset); an unset array of objects is empty, as Unity leaves it,
    ///    and the unset elements of one the script sized are blank children FIELD0, FIELD1, ...
    /// </summary>
    internal static class Placeholders
    {
        /// <summary>Field filling stops this many levels below the placeholder root.</summary>
        private const int MaxDepth = 6;

        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, Type> ConcreteTypes = new Dictionary<Type, Type>();
        private static int _assembliesScanned;
        private static readonly Dictionary<Type, List<FieldInfo>> FieldsByType = new Dictionary<Type, List<FieldInfo>>();
        /// <summary>The children prefab lines made, each with the fields its line ("PATH: Type, -field") says the prefab leaves unwired.</summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, HashSet<string>> LineChildren =
            new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, HashSet<string>>();

        /// <summary>The prefabs of their own that a placeholder's lines made ("PATH: Type, prefab"), by name, for its root.</summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, Dictionary<string, GameObject>> OwnPrefabs =
            new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, Dictionary<string, GameObject>>();

        private static string ResourcesDirectory
        {
            get { return Path.Combine(Engine.DataPath, "Resources"); }
        }

        internal static void ClearCache()
        {
            Cache.Clear();
        }

        /// <summary>Resources.Load: the asset at DataPath/Resources/PATH.prefab (the same object on every load), or null.</summary>
        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var key = path.Replace('\\', '/').Trim('/');
            var assetName = key.Substring(key.LastIndexOf('/') + 1);
            Object asset;
            if (!Cache.TryGetValue(key, out asset) || !Object.IsAlive(asset))
            {
                asset = null;
                var file = Path.Combine(ResourcesDirectory, key + ".prefab");
                if (File.Exists(file))
                    asset = Build(assetName, ReadLines(file), file);
                if (Object.IsAlive(asset)) Cache[key] = asset;
                else Cache.Remove(key);
            }
            if (!Object.IsAlive(asset) && type != null)
                asset = CreateBlankAsset(type, assetName);
            if (Object.IsAlive(asset) && type != null && !type.IsInstanceOfType(asset))
                return null;
            return asset;
        }

        /// <summary>An asset bundle's asset: the placeholder NAME.prefab found anywhere under DataPath/Resources.</summary>
        internal static Object LoadByName(string assetName, Type type)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            if (assetName.IndexOf('/') < 0 && Directory.Exists(ResourcesDirectory))
            {
                var files = Directory.GetFiles(ResourcesDirectory, assetName + ".prefab", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                if (files.Length > 0)
                {
                    var relative = Path.GetRelativePath(ResourcesDirectory, files[0]).Replace('\\', '/');
                    return Load(relative.Substring(0, relative.Length - ".prefab".Length), type);
                }
            }
            return Load(assetName, type);
        }

        private static List<string> ReadLines(string file)
        {
            var lines = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            if (lines.Count == 0) lines.Add(string.Empty);
            return lines;
        }

        private static List<Type> ReadTypes(string line, string file)
        {
            var types = new List<Type>();
            foreach (var part in line.Split(','))
            {
                var typeName = part.Trim();
                if (typeName.Length == 0) continue;
                var t = FindType(typeName);
                if (t == null) Debug.LogError("Placeholder " + file + " names an unknown type: " + typeName);
                else types.Add(t);
            }
            return types;
        }

        private static Object Build(string assetName, List<string> lines, string file)
        {
            var types = ReadTypes(lines[0], file);
            if (types.Count == 1 && typeof(Object).IsAssignableFrom(types[0]) &&
                !typeof(Component).IsAssignableFrom(types[0]) && types[0] != typeof(GameObject))
                return CreateBlankAsset(types[0], assetName);

            var go = new GameObject(assetName, false) { IsPlaceholder = true };
            var added = new List<Component>();
            foreach (var t in types)
            {
                if (t == typeof(GameObject) || t == typeof(Transform)) continue;
                var c = Engine.AddComponent(go, t, false);
                if (!ReferenceEquals(c, null)) added.Add(c);
            }
            var prefabs = new List<GameObject>();
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                if (colon < 0) continue;
                var path = line.Substring(0, colon).Trim();
                var typeParts = line.Substring(colon + 1).Split(',').Select(part => part.Trim()).ToList();
                var unwired = typeParts.Where(part => part.StartsWith("-")).Select(part => part.Substring(1)).ToList();
                var values = typeParts.Where(part => part.Contains('=')).ToList();
                var ownPrefab = typeParts.Remove("prefab");
                var childTypes = ReadTypes(string.Join(",", typeParts.Where(part => !part.StartsWith("-") && !part.Contains('='))), file);
                var count = 1;
                var bracket = path.IndexOf('[');
                if (bracket > 0)
                {
                    count = int.Parse(path.Substring(bracket + 1).TrimEnd(']'));
                    path = path.Substring(0, bracket);
                }
                for (var i = 0; i < count; i++)
                {
                    var child = go;
                    foreach (var part in (bracket > 0 ? path + i : path).Split('/'))
                        child = ChildFor(child, part);
                    LineChildren.AddOrUpdate(child, new HashSet<string>(unwired));
                    foreach (var t in childTypes)
                    {
                        var c = Engine.AddComponent(child, t, false);
                        if (!ReferenceEquals(c, null)) added.Add(c);
                    }
                    foreach (var value in values)
                        SetValue(child, value.Replace("#", i.ToString()), file);
                    if (ownPrefab) prefabs.Add(child);
                }
            }
            // "prefab": a prefab of its own that the root's field names, not a child (Instantiate of the root leaves it out)
            if (prefabs.Count > 0)
                OwnPrefabs.AddOrUpdate(go, prefabs.ToDictionary(p => p.name));
            foreach (var p in prefabs)
                p.TransformRef.AttachTo(null);
            foreach (var c in added)
                FillFields(c);
            return go;
        }

        /// <summary>"field=value" on a prefab line: the serialized field of that name on the object's components gets the value the prefab held.</summary>
        private static void SetValue(GameObject go, string assignment, string file)
        {
            var name = assignment.Substring(0, assignment.IndexOf('=')).Trim();
            var text = assignment.Substring(assignment.IndexOf('=') + 1).Trim();
            var set = false;
            foreach (var c in go.Components)
            {
                var field = SerializedFields(c.GetType()).FirstOrDefault(f => f.Name == name);
                if (field == null) continue;
                field.SetValue(c, field.FieldType.IsEnum
                    ? Enum.Parse(field.FieldType, text)
                    : Convert.ChangeType(text, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                set = true;
            }
            if (!set) Debug.LogError("Placeholder " + file + " gives a value to no serialized field: " + assignment);
        }

        /// <summary>A blank asset of an art type (Texture2D, ...), or null for types that are not assets.</summary>
        internal static Object CreateBlankAsset(Type type, string assetName)
        {
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Object) ||
                typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(AssetBundle))
                return null;
            try
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = assetName;
                Engine.RegisterAsset(asset);
                return asset;
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot make a blank " + type.FullName + ": " + e.Message);
                return null;
            }
        }

        internal static GameObject CreateBlankChild(GameObject parent, string childName)
        {
            var child = new GameObject(childName, parent.InScene)
            {
                IsPlaceholder = true,
                IsBlank = true,
                PlaceholderDepth = parent.PlaceholderDepth + 1,
                layer = parent.layer
            };
            child.TransformRef.AttachTo(parent.TransformRef);
            return child;
        }

        /// <summary>GetComponent on a blank child: adds the component (for an interface or abstract type, its one concrete component type).</summary>
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            var concrete = ResolveConcrete(type);
            return concrete == null ? null : Engine.AddComponent(go, concrete, true);
        }

        /// <summary>Fills the component's unset serialized UnityEngine.Object fields with blank children (rule 2).</summary>
        internal static void FillFields(Component c)
        {
            var go = c.GameObjectRef;
            if (ReferenceEquals(go, null) || !go.IsPlaceholder || go.PlaceholderDepth >= MaxDepth) return;
            HashSet<string> unwiredFields;
            LineChildren.TryGetValue(go, out unwiredFields);
            foreach (var field in SerializedFields(c.GetType()))
            {
                // "-field" on the object's prefab line: a field the prefab leaves unwired (null, as Unity leaves it)
                if (unwiredFields != null && unwiredFields.Contains(field.Name)) continue;
                var fieldType = field.FieldType;
                if (fieldType.IsArray && typeof(Object).IsAssignableFrom(fieldType.GetElementType()))
                {
                    var array = field.GetValue(c) as Array;
                    // Unity never leaves a serialized array of objects null: an unset one is empty
                    if (array == null)
                        field.SetValue(c, Array.CreateInstance(fieldType.GetElementType(), 0));
                    // an array the script sized (new UIToggle[4]) is one whose elements the prefab wires: blank children FIELD0..
                    for (var i = 0; array != null && i < array.Length; i++)
                        if (!Object.IsAlive(array.GetValue(i) as Object))
                            array.SetValue(MakeFieldValue(go, field.Name + i, fieldType.GetElementType()), i);
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(fieldType)) continue;
                if (Object.IsAlive(field.GetValue(c) as Object)) continue;
                var value = MakeFieldValue(go, field.Name, fieldType);
                if (!ReferenceEquals(value, null))
                    field.SetValue(c, value);
            }
        }

        private static Object MakeFieldValue(GameObject go, string fieldName, Type fieldType)
        {
            if (fieldType == typeof(GameObject))
                return FieldChild(go, fieldName);
            if (fieldType == typeof(Transform))
                return FieldChild(go, fieldName).TransformRef;
            if (typeof(Component).IsAssignableFrom(fieldType))
            {
                var concrete = ResolveConcrete(fieldType);
                if (concrete == null) return null;
                var child = FieldChild(go, fieldName);
                foreach (var existing in child.Components)
                    if (!existing.IsDestroyed && fieldType.IsInstanceOfType(existing))
                        return existing;
                return Engine.AddComponent(child, concrete, true);
            }
            return CreateBlankAsset(fieldType, fieldName);
        }

        /// <summary>The child a field stands for: the direct child of its name, else one a prefab line made below, else a blank one.</summary>
        private static GameObject FieldChild(GameObject go, string fieldName)
        {
            Dictionary<string, GameObject> prefabs;
            GameObject prefab;
            if (OwnPrefabs.TryGetValue(go, out prefabs) && prefabs.TryGetValue(fieldName, out prefab))
                return prefab;
            if (ReferenceEquals(go.TransformRef.FindDirectChild(fieldName), null))
            {
                var queue = new Queue<Transform>(go.TransformRef.Children);
                while (queue.Count > 0)
                {
                    var t = queue.Dequeue();
                    HashSet<string> unused;
                    if (t.GameObjectRef.name == fieldName && LineChildren.TryGetValue(t.GameObjectRef, out unused))
                        return t.GameObjectRef;
                    foreach (var c in t.Children) queue.Enqueue(c);
                }
            }
            return ChildFor(go, fieldName);
        }

        private static GameObject ChildFor(GameObject go, string childName)
        {
            var existing = go.TransformRef.FindDirectChild(childName);
            return ReferenceEquals(existing, null) ? CreateBlankChild(go, childName) : existing.GameObjectRef;
        }

        /// <summary>The fields Unity serializes: public ones not [NonSerialized], and [SerializeField] ones, of the script's own classes.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (FieldsByType.TryGetValue(type, out fields)) return fields;
            fields = new List<FieldInfo>();
            var engineAssembly = typeof(Object).Assembly;
            for (var t = type; t != null && t.Assembly != engineAssembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false))
                        fields.Add(f);
                }
            }
            FieldsByType[type] = fields;
            return fields;
        }

        private static Type ResolveConcrete(Type type)
        {
            if (type == null || type == typeof(Component) || type == typeof(Behaviour) ||
                type == typeof(MonoBehaviour) || type == typeof(Transform))
                return null;
            if (!type.IsInterface && !typeof(Component).IsAssignableFrom(type)) return null;
            if (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters) return type;
            var assemblies = ContextAssemblies();
            if (assemblies.Length != _assembliesScanned)
            {
                ConcreteTypes.Clear();
                _assembliesScanned = assemblies.Length;
            }
            Type found;
            if (ConcreteTypes.TryGetValue(type, out found)) return found;
            var candidates = new List<Type>();
            foreach (var asm in assemblies)
            {
                foreach (var t in LoadableTypes(asm))
                {
                    if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) continue;
                    if (!typeof(Component).IsAssignableFrom(t) || !type.IsAssignableFrom(t)) continue;
                    candidates.Add(t);
                }
            }
            // several: a type already living on a scene object (a manager asking for its part) is not the part
            if (candidates.Count > 1)
                candidates.RemoveAll(t => Engine.SceneObjectsSnapshot().Any(go => go.Components.Any(c => !c.IsDestroyed && t.IsInstanceOfType(c))));
            found = candidates.Count == 1 ? candidates[0] : null;
            ConcreteTypes[type] = found;
            return found;
        }

        internal static IEnumerable<Type> LoadableTypes(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                var list = new List<Type>();
                foreach (var t in e.Types)
                    if (t != null) list.Add(t);
                return list;
            }
        }

        /// <summary>A type by full name in the loaded assemblies, loading the assemblies they reference if needed.</summary>
        private static Type FindType(string fullName)
        {
            Type found;
            if (TypesByName.TryGetValue(fullName, out found)) return found;
            found = Type.GetType(fullName, false) ?? SearchLoaded(fullName);
            if (found == null && LoadReferencedAssemblies())
                found = SearchLoaded(fullName);
            if (found != null) TypesByName[fullName] = found;
            return found;
        }

        private static Type SearchLoaded(string fullName)
        {
            foreach (var asm in ContextAssemblies())
            {
                var t = asm.GetType(fullName, false);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>The load context of this engine: a host may run several boots, each in its own.</summary>
        private static System.Runtime.Loader.AssemblyLoadContext Context
        {
            get { return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly); }
        }

        internal static Assembly[] ContextAssemblies()
        {
            return Context.Assemblies.ToArray();
        }

        internal static bool LoadReferencedAssemblies()
        {
            var loadedAny = false;
            var known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var asm in ContextAssemblies())
                known.Add(asm.GetName().Name);
            var queue = new Queue<Assembly>(ContextAssemblies());
            while (queue.Count > 0)
            {
                foreach (var reference in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!known.Add(reference.Name)) continue;
                    try
                    {
                        queue.Enqueue(Context.LoadFromAssemblyName(reference));
                        loadedAny = true;
                    }
                    catch (Exception)
                    {
                        // Not loadable here: it cannot hold a script type.
                    }
                }
            }
            return loadedAny;
        }
    }
}
