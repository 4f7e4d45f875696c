/*
 * Shows one group member in the match screen: name, avatar, buff marker, dead marker and point
 * count. It also plays reactions when the match screen raises its area-attack and normal-attack
 * events. InitData must run before the other members are used, because they read the stored member
 * and only the normal-attack handler checks it for null. The avatar arrives asynchronously from
 * the upload manager and is swapped on icon-change events while the entry is enabled. Whether that
 * texture came from the cache decides how it is released on destroy. The button runs the group
 * competition PvP coroutine and refreshes the medal labels on success.
 */
using System;
using System.Collections;
using System.Globalization;
using Assets.Scripts.Platform;
using Assets.Scripts.UI.Fight;
using Assets.Scripts.UI.Tools;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Operations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using UnityEngine;

namespace Assets.Scripts.UI.UIMagnificentMatch
{
    class UIPlayerEntry : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Member shown by this entry; null until InitData assigns it.
        /// </summary>
        private GroupMemberMemoryData _player;

        public UITexture TexIcon;

        public UISprite SprDead;

        public UILabel LblName;

        public Transform TfmBuff;

        public UILabel LblMedalCount;

        public UIButton BtnFightFor;

        public GameObject BeAttackedPrefab;

        public GameObject SkillNameEffectPrefab;

        /// <summary>
        /// When false, the hit effect, skill label and attacker tweens are skipped, but
        /// AoePlayerCallback still refreshes the dead marker.
        /// </summary>
        public bool IsInBattle = true;

        /// <summary>
        /// Tells DestroyIcon whether to release the current icon with DestroyCachedResource or
        /// DestroyResource.
        /// </summary>
        private bool _isCachePlayerIcon;

        /// <summary>
        /// Subscribes to the match screen's events, so UIMagnificentMatch.Instance must already
        /// exist when this entry awakes; OnDestroy removes both handlers.
        /// </summary>
        private void Awake()
        {
            if (BtnFightFor != null)
            {
                UIEventListener.Get(BtnFightFor.gameObject).onClick = BtnFightFor_Click;
                BtnFightFor.transform.FindChild("Label").GetComponent<UILabel>().text = _("争夺");
            }
            UIMagnificentMatch.Instance.AoePlayersAction += AoePlayerCallback;
            UIMagnificentMatch.Instance.NormalAttackPlayersAction += NormalAttackPlayersCallback;
        }
        /// <summary>
        /// Each optional widget is updated only if it is assigned in the inspector.
        /// </summary>
        internal void InitData(GroupMemberMemoryData player)
        {
            _player = player;

            if (LblName != null)
            {
                LblName.text = _player.Name;
            }

            if (TfmBuff != null)
            {
                // Hidden first and shown only when PlayerHasBuff is true, so an entry reused for
                // another member drops a stale buff marker.
                UITools.Instance.HideGameObject(TfmBuff.gameObject);
                if (GameManager.Instance.MagnificentMatchLogic.PlayerHasBuff(_player))
                {
                    UITools.Instance.ShowGameObject(TfmBuff.gameObject);
                }
            }
            UpdateDeadState();

            UpdateMedalCount();

            LoadTexture(_player.MemberId, _player.AvatarIconId, _player.AvatarIconUpLoadTime);
        }

        /// <summary>
        /// Refreshes only the dead marker and points; name, buff and avatar stay as InitData left
        /// them.
        /// </summary>
        internal void UpdateData()
        {
            UpdateDeadState();
            UpdateMedalCount();
        }

        public void LoadTexture(Guid id, string avatarId, DateTime upLoadTime)
        {
            // The callback binds to the (Texture2D, bool) overload, which stores the texture and
            // its cache flag.
            SingletonMonoBehaviourBase<UpLoadFileManager>.Instance.LoadPhoto(id, avatarId, upLoadTime, SetPlayerIcon);
        }

        private void SetPlayerIcon(Texture2D tex, bool iscache)
        {
            TexIcon.mainTexture = tex;
            _isCachePlayerIcon = iscache;
        }

        /// <summary>
        /// Handler for icon-change events; it applies only to the entry showing the current player
        /// and marks the texture as not cached.
        /// </summary>
        private void SetPlayerIcon(UpLoadFileArgs tex)
        {
            if (_player.MemberId != ClientApplication.Instance.CurrentPlayer.Id) return;
            TexIcon.mainTexture = tex.Picture;
            _isCachePlayerIcon = false;
        }

        private void DestroyIcon()
        {
            if (TexIcon != null)
            {
                // The texture is detached from the widget before it is released, so the widget
                // never points at a destroyed texture.
                var resource = TexIcon.mainTexture;
                TexIcon.mainTexture = null;
                if (resource != null)
                {
                    if (_isCachePlayerIcon)
                    {
                       SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyCachedResource(resource);
                    }
                    else
                    {
                        SingletonMonoBehaviourBase<ResourceManager>.Instance.DestroyResource(resource);
                    }
                }
                    
            }
        }

        private void OnEnable()
        {
            // Handled only while enabled, so an icon change raised while the entry is disabled is
            // not applied.
            EventCenter.UiEvents.ChangePlayerIcon += SetPlayerIcon;
        }

        private void OnDisable()
        {
            EventCenter.UiEvents.ChangePlayerIcon -= SetPlayerIcon;
        }

        private void OnDestroy()
        {
            // The icon is released before the handlers are removed.
            DestroyIcon();
            if (UIMagnificentMatch.Instance.AoePlayersAction != null)
            {
                UIMagnificentMatch.Instance.AoePlayersAction -= AoePlayerCallback;
            }
            if (UIMagnificentMatch.Instance.NormalAttackPlayersAction != null)
            {
                UIMagnificentMatch.Instance.NormalAttackPlayersAction -= NormalAttackPlayersCallback;
            }
        }


        internal void UpdateMedalCount()
        {
            if (LblMedalCount != null)
            {
                // Invariant culture keeps the digits independent of the device locale.
                LblMedalCount.text = _player.Point.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void UpdateDeadState()
        {
            if (SprDead != null)
            {
                // Shown by default and hidden only for a living player, so a dead player keeps the
                // marker.
                UITools.Instance.ShowGameObject(SprDead.gameObject);

                if (GameManager.Instance.MagnificentMatchLogic.IsPlayerAlive(_player))
                {
                    UITools.Instance.HideGameObject(SprDead.gameObject);
                }
            }
        }

        private void BtnFightFor_Click(GameObject go)
        {
            StartCoroutine(CoFightForPoint());
        }

        private IEnumerator CoFightForPoint()
        {
            // The wrapper exposes the coroutine to wait on and its GameErrorCode result; the
            // success and fail callbacks show their own tips during the call.
            var co = StartCoroutine<GameErrorCode>(GameManager.Instance.MagnificentMatchLogic.CoPvpInGroupCompetition(_player, FightForPointSuccessCallback, FightForPointFailCallback));
            yield return co.ActualCoroutine;

            // 争夺失败
            if (co.ReturnValue != GameErrorCode.Success)
            {
                SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("{0}。"), GameManager.Instance.GetGameErrorCodeString(co.ReturnValue)), 2);
                yield break;
            }
            // 更新玩家奖章
            UpdateMedalCount();
            UIMagnificentMatch.Instance.UpdateMyMedal();
        }


        private void FightForPointSuccessCallback()
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("争夺成功，获得{0}奖章。"), GameManager.Instance.MagnificentMatchLogic.GetPoint), 2);
        }
        private void FightForPointFailCallback()
        {
            SingletonMonoBehaviourBase<UIManager>.Instance.ShowTipBox(string.Format(_("争夺失败。")), 2);
        }

        private void AoePlayerCallback()
        {
            // Reacts only while the dead marker exists and is hidden, meaning the player was alive
            // before this attack; dead players get no hit effect.
            if (SprDead != null && !SprDead.gameObject.activeInHierarchy)
            {
                PlayBeAttacked();
                // 无敌
                if (GameManager.Instance.MagnificentMatchLogic.IsPlayerInvincibleCurrentTurn(_player))
                {
                    ShowSkillEffect(_("无敌"));
                }
                // Recomputed after the hit so a player killed by the area attack now shows the
                // marker.
                UpdateDeadState();
            }
        }
        private void NormalAttackPlayersCallback(AttackInfo attackInfo)
        {
            if (_player == null) { return;}
            if (IsInBattle)
            {
                // Only the entry whose member made the attack animates; the other entries ignore
                // the event.
                if (attackInfo.AttackerId == _player.MemberId)
                {
                    // The icon rotates to -10 degrees and the entry scales to 1.2 in 0.2 s
                    // ping-pong tweens; destroying them after 0.4 s allows one out-and-back cycle
                    // before removal.
                    var rotation = CommonUtility.AddTweenRotation(TexIcon.gameObject, Vector3.zero, new Vector3(0, 0, -10), 0, 0.2f, UITweener.Style.PingPong);
                    var scale = CommonUtility.AddTweenScale(gameObject, Vector3.one, new Vector3(1.2f, 1.2f, 1.2f), 0, 0.2f,
                        UITweener.Style.PingPong);
                    Destroy(rotation,0.4f);
                    Destroy(scale, 0.4f);
                    StartCoroutine(NormalAttackMonsterFunction(attackInfo));
                }
            }
           
        } 

        private IEnumerator NormalAttackMonsterFunction(AttackInfo attackInfo)
        {
            // The 0.3 s delay starts the monster's reaction just after the attacker's 0.2 s tween
            // peak, before that tween has returned.
            yield return new WaitForSeconds(0.3f);
            UIMagnificentMatch.Instance.MonsterEntry.BeAttacked(attackInfo.Monster);
            UIMagnificentMatch.Instance.MonsterEntry.PlayerChangeHpNum((int)attackInfo.Damage);
            UIMagnificentMatch.Instance.MonsterEntry.UpdateMythicalBeastApearCountDown();
            // On a final hit the monster entry is re-initialized from the monster data carried in
            // the attack info.
            if (attackInfo.EnmActionType == AttackActionType.FinalHit)
            {
                UIMagnificentMatch.Instance.MonsterEntry.InitData(attackInfo.Monster);
            }
        }
        private void PlayBeAttacked()
        {
            if (!IsInBattle)
            { return;}
            // The icon's local position is reused as the effect's position inside this entry,
            // because the effect is parented to the entry rather than to the icon.
            var position = TexIcon.gameObject.transform.localPosition;
            var go = Instantiate(BeAttackedPrefab) as GameObject;
            if (go != null)
            {
                go.transform.parent = gameObject.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = position;
            }
        }
        public void ShowSkillEffect(string skillName)
        {
            if (!IsInBattle)
            { return; }
            var go = Instantiate(SkillNameEffectPrefab) as GameObject;
            if (go != null)
            {
                go.transform.parent = TexIcon.transform;
                go.transform.localScale = Vector3.one;
                // Parented under the icon and placed 44 units below its centre, so the label moves
                // with the icon.
                go.transform.localPosition = new Vector3(0, -44, 0);
                go.GetComponent<FightSkillEffect>().SetLabelString(skillName);
            }
        }
    }
}
