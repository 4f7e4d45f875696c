/*
 * Runs the activity screen. Loading waits for an activity-info request and then has the Lua-side
 * activity component prepare its assets. Whenever a UIActivity is shown, the component's Start
 * method is called. The component is looked up once in Awake under the main-menu object and may be
 * null, so each use checks for it first. If the GameObject is still active when this screen is
 * disabled, a backpack item reload starts.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using System.Collections;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Assets.Scripts.UI.Activity
{
    class UIActivity : UIBase
    {
        private LuaActivity mLuaActivity;
        private bool _IsGetActivityData = false;

        public UIActivity()
        {
        }

        private void Awake()
        {
            // This is a fixed scene path; if UI_MainMenu is missing or has no LuaActivity,
            // mLuaActivity stays null and the Lua calls below are skipped without any message.
            GameObject activityGameObject = GameObject.Find("UIManager/UIRoot/UI_MainMenu");
            if (activityGameObject != null)
            {
                mLuaActivity = activityGameObject.transform.GetComponent<LuaActivity>();
            }
        }

        public override bool NeedMainMenuMask
        {
            get
            {
                return true;
            }
        }

        protected override void OnEnableInternal()
        {
            EventCenter.UiEvents.UIShowed += this.UIShowed;

        }

        protected override void OnDisableInternal()
        {
            EventCenter.UiEvents.UIShowed -= this.UIShowed;

            // The backpack reload runs only when the GameObject is still active at the time of
            // disabling.
            if (gameObject.active)
            {
                StartCoroutine<GameErrorCode>(BackpackLogic.CoGetItems());
            }
        }

        protected override void OnDestroyInternal()
        {

        }

        protected override void InitializeComponents()
        {
        }

        public override IEnumerator CoOnLoad(IUIParameter paramter)
        {
            yield return StartCoroutine(CoRequestActivityInfomation());
        }

        protected override void OnStartInternal(IUIParameter param)
        {
        }

        private void UIShowed(System.Object ob, UIEventArgs args)  //UI显示事件
        {
            // UIShowed fires for every UI that is shown; this type check limits the Lua Start call
            // to activity screens.
            if (args.UI is UIActivity)
            {
                if (mLuaActivity != null)
                {
                    mLuaActivity.CallMethod("Start");
                }
            }
        }

        private IEnumerator CoRequestActivityInfomation()
        {
            var co = StartCoroutine<GameErrorCode>(ActivityLogic.CoSendGetActivitiesInfoRequest(ActivityInfoResult));
            yield return co.ActualCoroutine;
            // Assets are prepared only on SUCCESS; any other code shows a two-second tip and
            // cancels the load.
            if (co.ReturnValue == GameErrorCode.SUCCESS)
            {
                if (mLuaActivity != null)
                {
                    mLuaActivity.InitAsstes();
                }
            }
            else
            {
                UIManager.Instance.ShowTipBox(GameLogic.GetGameErrorCodeString(co.ReturnValue), 2f);
                CancelLoad();
                yield break;
            }
        }

        private void ActivityInfoResult(GameErrorCode err)
        {
            // The flag is set for every result, success or error, before the error check runs.
            _IsGetActivityData = true;

            if (err != GameErrorCode.SUCCESS)
            {
                Manager.ShowTipBox(GameLogic.GetGameErrorCodeString(err), 4f);
                CancelLoad();
                return;
            }
        }
    }
}
