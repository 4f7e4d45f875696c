/*
 * Builds the player skill list screen. On start it reads the current player template and creates
 * one UIPlayerSkillEntry under the grid for each pair in LevelLimitOfSkill. Each entry gets its
 * skill key, the limit value and the player's current level for that key, which is 0 if the player
 * lacks the skill. The grid is repositioned once all entries exist. IconsDictionary is internal
 * and nothing here adds to it; when the screen is destroyed, every texture it holds goes back to
 * ResourceManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations.UIParameters;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Resource;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.UIPlayerSkill
{
    class UIPlayerSkill : UIBase
    {
        private PlayerTemplate _currentPlayerTemplate;

        public UIButton BtnExit;

        /// <summary>
        /// Maps each LevelLimitOfSkill key to its entry and is rebuilt by CoCreateEntries on every
        /// start.
        /// </summary>
        private Dictionary<string, UIPlayerSkillEntry> _playerSkillDict;

        public UIPlayerSkillEntry PlayerSkillEntry;
        public UIGrid GrdSkillList;
        public UILabel LblLevelupHint;

        internal Dictionary<string, Texture2D> IconsDictionary = new Dictionary<string, Texture2D>();

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }


        public override IEnumerator CoOnLoad(IUIParameter paramter) 
        {
            yield break; 
        }
        protected override void InitializeComponents()
        {
            // Sets the hint text and wires the exit button once, when the components are set up.
            LblLevelupHint.text = @_("持续按住升级按钮，可连续升级");
            UIEventListener.Get(BtnExit.gameObject).onClick = btnExit_Click;
            
        }
        protected override void OnStartInternal(IUIParameter param)
        {
            // The template is read again on every start, so the list follows the player's current
            // template.
            _currentPlayerTemplate = GameLogic.PlayerSkillLogic.GetCurrentPlayerTemplate();
            StartCoroutine(CoGridReposition());
        }

        private IEnumerator CoGridReposition()
        {

            // Entries are parented first because Reposition lays out only the children that
            // already exist.
            yield return StartCoroutine(CoCreateEntries());

            GrdSkillList.Reposition();

        }

        private IEnumerator CoCreateEntries()
        {
            _playerSkillDict = new Dictionary<string, UIPlayerSkillEntry>();


            foreach (KeyValuePair<string, byte> item in _currentPlayerTemplate.LevelLimitOfSkill)
            {
                // The `as` cast gives null if the clone is not a UIPlayerSkillEntry, and such
                // items are skipped.
                UIPlayerSkillEntry newEntry = Instantiate(PlayerSkillEntry) as UIPlayerSkillEntry;
                if (newEntry == null)
                {
                    continue;
                }
                newEntry.transform.parent = GrdSkillList.transform;
                // Reparenting keeps world scale, so the local scale is reset to one.
                newEntry.transform.localScale = Vector3.one;
                newEntry.SetPlayerSkill(this);

                // A skill key missing from PlayerSkills counts as level 0. For example, a key with
                // limit 10 that the player lacks gives UpdateData(key, 10, 0).
                byte SkillLevel = 0;
                if (ClientApplication.Instance.CurrentPlayer.PlayerSkills.ContainsKey(item.Key))
                {
                    SkillLevel = ClientApplication.Instance.CurrentPlayer.PlayerSkills[item.Key];
                }

                newEntry.UpdateData(item.Key, item.Value, SkillLevel);

                // Add throws if the same key comes up twice.
                _playerSkillDict.Add(item.Key, newEntry);
            }
            yield break;
        }

        protected override void OnEnableInternal()
        {

        }

        protected override void OnDisableInternal()
        {

        }

        /// <summary>
        /// Each texture is taken and its slot is set to null before the texture is released. The
        /// dictionary is then emptied.
        /// </summary>
        protected override void OnDestroyInternal()
        {
            if (IconsDictionary == null) return;
            if (IconsDictionary.Count <= 0) return;
            for (int i = 0; i < IconsDictionary.Count; i++)
            {
                Texture2D texture2D = IconsDictionary.ElementAt(i).Value;
                IconsDictionary[IconsDictionary.ElementAt(i).Key] = null;
                ResourceManager.Instance.DestroyCachedResource(texture2D);
            }
            IconsDictionary.Clear();
        }

        #region event
        /// <summary>
        /// Hides this screen through UIManager by its Id.
        /// </summary>
        private void btnExit_Click(GameObject go)
        {
            UIManager.Instance.HideUI(Id);
        }
        #endregion
    }
}
