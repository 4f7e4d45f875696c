using System.IO;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// The activities' scripts: Lua files the update puts in the game's Lua folder, run by MoonSharp.
    /// The scripts reach the templates' XML through getXml(fileName).
    /// </summary>
    public class LuaActivity : MonoBehaviour
    {
        private Script _script;
        private bool _inited;

        public void InitAsstes()
        {
            if (_script != null) return; // made once: a later call (the activity screen's) keeps what LoadFile ran
            _script = new Script();
            _script.Globals["getXml"] = (System.Func<string, string>)(name => TemplateManager.Instance.GetXmlStringForLua(name));
        }

        public void LoadFile(string fileName)
        {
            var path = GamePath.GameLuaPath + "/" + fileName;
            // Also returns when InitAsstes hasn't run, leaving IsInited false.
            if (_script == null || !File.Exists(path))
            {
                DebugLog.LogWarning("[WARN] Lua file {0} not found.", path);
                return;
            }
            // The file name is passed as the chunk name, so MoonSharp errors point at the file.
            _script.DoString(File.ReadAllText(path), null, fileName);
            _inited = true;
        }

        public bool IsInited()
        {
            return _inited;
        }

        public void CallMethod(string methodName)
        {
            // A name that is missing or not a function is ignored.
            var function = _script.Globals.Get(methodName);
            if (function.Type == DataType.Function)
                _script.Call(function);
        }
    }
}
