/*
 * Loads the game's configuration templates from XML at startup and keeps them in lookup tables for
 * the rest of the client. CoInitializeInternalTemplates loads a built-in pack first. CoInitialize
 * then goes through each template type, reads its file from the template directory or falls back
 * to that pack, and parses every root sub-node with a per-type read delegate. It merges the
 * results into id and type indexes and reports progress through the resource event holder. Parsed
 * lists pass between coroutines through _templateBuffer and raw text through
 * _templateContentBuffer, each entry removed by the caller right after reading. After the main
 * load, Lua config text and gallery entries get their own indexes.
 */
#region Usings

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Generated;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Templates;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.UnityClientUtilities.Compression;
using Dalnolio.Utilities;

#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Managers
{
    public class TemplateManager : SingletonMonoBehaviourBase<TemplateManager>, ITemplateManager
    {
        /// <summary>
        /// Compared against the first four bytes of a file read as an Int32; a match means the file
        /// uses the compressed layout that DecompressBytes reads.
        /// </summary>
        private const int CompressedConfigFileHeader = 0x50465A4C;

        /// <summary>
        /// Cleared only after CoInitialize finishes a full pass, so a later call just reports
        /// completion. An exception midway leaves it true.
        /// </summary>
        private bool _needInit = true;
        /// <summary>
        /// Hands each type's parsed list from CoLoadTemplateFromFile to its caller. Dictionary.Add
        /// throws if an earlier entry for the same type was not removed.
        /// </summary>
        private readonly Dictionary<System.Type, List<ITemplate>> _templateBuffer = new Dictionary<System.Type, List<ITemplate>>();
        /// <summary>
        /// Hands raw text from GetTemplateText to its caller, keyed by the name passed in rather
        /// than the ".xml"-suffixed name. The entry holds null when the file could not be read.
        /// </summary>
        private readonly Dictionary<string, string> _templateContentBuffer = new Dictionary<string, string>();
        /// <summary>
        /// Id index across all types; on duplicate ids the first template loaded wins.
        /// </summary>
        private readonly Dictionary<string, ITemplate> _templates = new Dictionary<string, ITemplate>();
        /// <summary>
        /// Keyed by the concrete runtime type of the first accepted template. The list still
        /// includes templates skipped from _templates as duplicate ids.
        /// </summary>
        private readonly Dictionary<System.Type, IEnumerable<ITemplate>> _templatesByType = new Dictionary<System.Type, IEnumerable<ITemplate>>();
        private readonly Dictionary<int, GalleryTemplate> _galleryTemplatesByPokemonGalleryId = new Dictionary<int, GalleryTemplate>();
        /// <summary>
        /// Keys are lowercased file names so lookups ignore case.
        /// </summary>
        private readonly Dictionary<string, string> _luaTemplateText = new Dictionary<string, string>();
        private Events.IResourceEventHolder _event;
        private float _lastFrameTime;
        private float _progressPerType = 0;
        private float _progress = 0;
        private bool _cachingAll = false;

        /// <summary>
        /// Stays null until CoLoadTemplatePack runs; GetTemplateText falls back to it whenever a
        /// file is missing and fallback is allowed.
        /// </summary>
        private PackedFiles _internalTemplates = null;

        public TemplateManager()
        {
        }


        public void Update()
        {
            _lastFrameTime = Time.realtimeSinceStartup;
        }

        protected override void OnAwake()
        {

        }


        /// <summary>
        /// Must complete before CoInitialize, because fallback reads go through _internalTemplates.
        /// </summary>
        internal IEnumerator CoInitializeInternalTemplates()
        {
            yield return this.StartCoroutine(CoLoadTemplatePack());
        }

        internal IEnumerator CoInitialize()
        {
            DebugLog.LogDebug("[DEBUG] 开始加载模版文件 ...");

            _event = Events.EventSenders.ResourceEventHolder;
            _event.OnTemplateLoadStart();

            _cachingAll = true;
            if (!_needInit)
            {
                OnCompleted();
                yield break;
            }

            var templateTypes = TemplateLoader.GetTemplateTypes();
            // Each type gets an equal share of the progress bar, e.g. 20 types give 0.05 each.
            _progressPerType = 1.0f / templateTypes.Count;
            foreach (var templateType in templateTypes)
            {
                yield return this.StartCoroutine(CoLoadTemplateFromFile(templateType));

                if (!_templateBuffer.ContainsKey(templateType))
                {
                    DebugLog.LogFatal("[FATAL] Template type {0} not found.", templateType);
                }

                // Removing the entry lets a later CoLoadTemplateFromFile for the same type Add
                // again without throwing.
                var list = _templateBuffer[templateType];
                _templateBuffer.Remove(templateType);
                System.Type iTemplateType = null;
                foreach (var template in list)
                {
                    // A clashing id is logged and kept out of the id index, but it remains in the
                    // type list built below.
                    if (_templates.ContainsKey(template.Id))
                    {
                        DebugLog.LogError("[ERROR] Id为{0}的模版已存在，类型为{1}，与{2}冲突 ...", template.Id, _templates[template.Id].GetType().Name, templateType);
                        continue;
                    }

                    _templates.Add(template.Id, template);
                    // The concrete class of the first accepted template becomes the type-index
                    // key, so FindTemplateFromCache<T> must be asked with that class. When the
                    // list is empty or every id clashed, the requested type is used instead.
                    if (iTemplateType == null)
                    {
                        iTemplateType = template.GetType();
                    }
                }

                if (iTemplateType == null)
                {
                    iTemplateType = templateType;
                }
                _templatesByType[iTemplateType] = list.ToList();

                DebugLog.LogDebug("[DEBUG] 已加载{0}模版{1}个 ...", templateType, list.Count);
            }


            DebugLog.LogDebug("[Info] 已加载 " + _templates.Count + " 个模版。");
            // Listeners get the loaded event before the Lua and gallery indexes below are filled.
            OnCompleted();

            ProcessLuaTemplates();
            ProcessGalleryTemplates();

            _needInit = false;
            _cachingAll = false;
        }

        private void ProcessLuaTemplates()
        {
            // Throws KeyNotFoundException unless ConfigForLuaTemplate was among the types loaded
            // above.
            var templates = FindTemplateFromCache<ConfigForLuaTemplate>();
            foreach (var template in templates)
            {
                // Reads from the main template directory with pack fallback; a missing file still
                // leaves a null entry, which is logged and stored.
                GetTemplateText(template.FileName, false, false);
                var content = _templateContentBuffer[template.FileName];
                _templateContentBuffer.Remove(template.FileName);
                if (string.IsNullOrEmpty(content))
                {
                    DebugLog.LogError("[ERROR] Config {0} is empty?", template.FileName);
                }
                // Add throws if two file names differ only by case.
                _luaTemplateText.Add(template.FileName.ToLower(), content);
            }
        }

        private void ProcessGalleryTemplates()
        {
            var templates = FindTemplateFromCache<GalleryTemplate>();
            foreach (var template in templates)
            {
                // Add throws on a repeated SerialNumber.
                _galleryTemplatesByPokemonGalleryId.Add(template.SerialNumber, template);
            }
        }

        private void OnProgressChanged(float delta)
        {
            // Progress events are sent only while CoInitialize is running; single-type loads stay
            // silent.
            if (!_cachingAll)
                return;

            _progress += delta;
            _event.OnTemplateLoadProgress(_progress);
        }

        private void OnCompleted()
        {
            // Forces the bar to exactly 1 regardless of the float sum accumulated per node.
            _progress = 1.0f;
            _event.OnTemplateLoadProgress(_progress);
            _event.OnTemplateLoaded();
        }

        public string GetXmlStringForLua(string templateFileName)
        {
            var fileName = templateFileName.ToLower();
            return _luaTemplateText.ContainsKey(fileName) ? _luaTemplateText[fileName] : string.Empty;
        }

        /// <summary>
        /// Looks up the race of the given gallery id, which throws if the id is unknown. It then
        /// collects the template id of every gallery entry sharing that race and sorts them
        /// ordinally, e.g. "p003", "p001" become ["p001", "p003"].
        /// </summary>
        public List<string> GetEvolvePathByPokemonGalleryId(int pokemonGalleryId)
        {
            var ret = new List<string>();
            var raceId = _galleryTemplatesByPokemonGalleryId[pokemonGalleryId].RaceId;
            foreach (var item in _galleryTemplatesByPokemonGalleryId.Values)
            {
                if (item.RaceId == raceId)
                {
                    ret.Add(item.PokemonTemplateId);
                }
            }
            ret.Sort((x, y) => string.Compare(x, y, System.StringComparison.Ordinal));
            return ret;
        }

        private static byte[] DecompressBytes(byte[] compressed)
        {
            // Layout: bytes 0–3 are the header marker, 4–7 the decompressed size, 8–11 the
            // compressed size, and the LZF payload starts at byte 12.
            var decompressedSize = System.BitConverter.ToInt32(compressed, 4);

            var compressedSize = System.BitConverter.ToInt32(compressed, 8);
            var decompressedBytes = new byte[decompressedSize];
            Lzf.Decompress(compressed, 12, compressedSize, decompressedBytes, decompressedSize);
            return decompressedBytes;
        }

        /// <summary>
        /// Loads templates.pak through FileLoader. On a load error it throws FileNotFoundException,
        /// which ends the coroutine and leaves _internalTemplates null.
        /// </summary>
        private IEnumerator CoLoadTemplatePack()
        {
            var filePath = GamePath.BuiltInTemplatePath + "/" + "templates.pak";
            yield return this.StartCoroutine(FileLoader.Instance.CoQueueLoadSingleFile(filePath, filePath, 0u));
            var loadedFile = FileLoader.Instance.GetFile(filePath);
            if (!string.IsNullOrEmpty(loadedFile.Error))
            {
                DebugLog.LogFatal("[FATAL] Template.pak not found.");
                throw new FileNotFoundException("Template.pak not found.", "templates.pak");
            }

            _internalTemplates = PackedFiles.CreateFromMemoryImage(loadedFile.Stream);
        }

        private void GetTemplateText(string templateName, bool useTemp, bool dontUseInternal)
        {
            // "Item" becomes "Item.xml" for the path, while the buffer entry is still keyed
            // "Item".
            var fileName = templateName.EndsWith(".xml")
                ? templateName
                : templateName + ".xml";


            var filePath = (useTemp ? GamePath.TemporaryTemplatePath : GamePath.TemplatePath) + "/" + fileName;

            var file = new FileInfo(filePath);
            byte[] bytes = null;
            string errors = string.Empty;

            if (file.Exists)
            {
                bytes = System.IO.File.ReadAllBytes(filePath);
            }
            else
            {
                errors = "File not found.";
            }

            // A file on disk takes priority; the pack is consulted only when the disk read failed
            // and dontUseInternal is false.
            if (!string.IsNullOrEmpty(errors) && !dontUseInternal)
            {
                bytes = _internalTemplates.GetFile(fileName);
                if (bytes == null)
                {
                    errors = "File not found.";
                }
                else
                {
                    errors = string.Empty;
                }
            }

            string raw;

            if (!string.IsNullOrEmpty(errors))
            {
                DebugLog.LogError("[ERROR] 模版 " + filePath + " 读取失败，错误:" + errors);
                raw = null;
            }
            else
            {
                raw = ReadRawConfigToString(bytes);
            }

            // Add throws if the caller did not remove a previous entry for this name.
            _templateContentBuffer.Add(templateName, raw);
        }

        /// <summary>
        /// Always leaves exactly one entry for templateType in _templateBuffer, empty when the text
        /// is null, empty or has no root node.
        /// </summary>
        private IEnumerator CoLoadTemplateFromFile(System.Type templateType, bool loadFromUpdateTemp = false, bool dontUseInternal = false)
        {
            List<ITemplate> templateList = new List<ITemplate>();
            var fileName = TemplateLoader.GetDataFileNameOfTemplate(templateType);


            GetTemplateText(fileName, loadFromUpdateTemp, dontUseInternal);
            var fileContent = _templateContentBuffer[fileName];
            _templateContentBuffer.Remove(fileName);

            if (string.IsNullOrEmpty(fileContent))
            {
                _templateBuffer.Add(templateType, templateList);
                OnProgressChanged(_progressPerType);

                yield break;
            }
            var doc = new NanoXMLDocument(fileContent);
            var rootNode = doc.RootNode;

            if (rootNode == null)
            {
                _templateBuffer.Add(templateType, templateList);
                OnProgressChanged(_progressPerType);

                yield break;
            }
            // Splits the type's share across its nodes, e.g. 0.05 over 10 nodes gives 0.005 per
            // node. With no nodes the loop never runs and this type adds no progress.
            var deltaPerNode = _progressPerType / rootNode.SubNodes.Count;
            var readTemplate = TemplateLoader.GetTemplateReadDelegate(templateType);
            foreach (var node in rootNode.SubNodes)
            {
                ITemplate template = readTemplate(node);
                templateList.Add(template);
                OnProgressChanged(deltaPerNode);
            }

            _templateBuffer.Add(templateType, templateList);
        }

        private static string ReadRawConfigToString(byte[] bytes)
        {
            // Files shorter than four bytes make BitConverter throw ArgumentException.
            if (System.BitConverter.ToInt32(bytes, 0) == CompressedConfigFileHeader)
            {
                bytes = DecompressBytes(bytes);
            }

            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Does not touch the caches; the typed list is yielded as the final value, so the caller
        /// reads it from the enumerator's Current.
        /// </summary>
        public IEnumerator CoLoadTemplateFromFile<T>() where T : class, ITemplate
        {
            var templateType = typeof (T);
            yield return StartCoroutine(CoLoadTemplateFromFile(templateType, false, false));
            var templateBuffer = _templateBuffer[templateType];
            _templateBuffer.Remove(templateType);
            yield return templateBuffer.Cast<T>().ToList();
        }

        /// <summary>
        /// Reads from the temporary template path and never falls back to the pack.
        /// </summary>
        public IEnumerator CoLoadTemplateFromUpdatingFile<T>() where T : class, ITemplate
        {
            var templateType = typeof(T);
            yield return StartCoroutine(CoLoadTemplateFromFile(templateType, true, true));
            var templateBuffer = _templateBuffer[templateType];
            _templateBuffer.Remove(templateType);
            yield return templateBuffer.Cast<T>().ToList();
        }

        public IEnumerable<T> FindTemplateFromCache<T>() where T : class, ITemplate
        {
            var templateType = typeof(T);
            // Throws KeyNotFoundException if no list was indexed under exactly this type.
            return _templatesByType[templateType].Cast<T>();
        }

        public T FindTemplateFromCache<T>(string templateId) where T : class, ITemplate
        {
            // Returns null both when the id is unknown and when the template is of another type.
            return (_templates.ContainsKey(templateId) ? _templates[templateId] : null) as T;
        }

        public bool IsTemplateExit(string templateId)
        {
            return _templates.ContainsKey(templateId);
        }

        /// <summary>
        /// Entries with a zero limit are ignored, and the rest are sorted by limit descending. The
        /// first limit not above the amount wins: with limits 100 and 1000, 500 picks the 100 icon
        /// and 50 returns an empty string.
        /// </summary>
        public static string GetGameMoneyIcon(ulong gameMoney)
        {
            var allResourceIconTemplate = Instance.FindTemplateFromCache<ResourceIconTemplate>();
            var orderbyDescendingTemplate = new List<ResourceIconTemplate>();
            foreach (var item in allResourceIconTemplate)
            {
                if (item.GameMoneyLowerLimit == 0u) continue;
                orderbyDescendingTemplate.Add(item);
            }
            orderbyDescendingTemplate.Sort((template, iconTemplate) => iconTemplate.GameMoneyLowerLimit.CompareTo(template.GameMoneyLowerLimit));
            foreach (var item in orderbyDescendingTemplate)
            {
                if (gameMoney < item.GameMoneyLowerLimit) continue;
                return item.Picture;
            }
            return "";
        }

        /// <summary>
        /// Same selection as GetGameMoneyIcon, using RealMoneyLowerLimit.
        /// </summary>
        public static string GetRealMoneyIcon(uint realMoney)
        {
            var allResourceIconTemplate = Instance.FindTemplateFromCache<ResourceIconTemplate>();
            var orderbyDescendingTemplate = new List<ResourceIconTemplate>();
            foreach (var item in allResourceIconTemplate)
            {
                if (item.RealMoneyLowerLimit == 0u) continue;
                orderbyDescendingTemplate.Add(item);
            }
            orderbyDescendingTemplate.Sort((template, iconTemplate) => iconTemplate.RealMoneyLowerLimit.CompareTo(template.RealMoneyLowerLimit));
            foreach (var item in orderbyDescendingTemplate)
            {
                if (realMoney < item.RealMoneyLowerLimit) continue;
                return item.Picture;
            }
            return "";
        }
    }
}
