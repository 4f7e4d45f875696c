/*
 * Animates the child sprites in a repeating, staggered show-and-hide cycle. Each sprite appears
 * later than the one before it, all hide at the same moment, and the cycle restarts after one more
 * interval. Awake gathers the sprites, OnEnable starts one coroutine per sprite, and OnDisable
 * stops them all.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.UI.Tools;

namespace Assets.Scripts.UI
{
    public class ChatHintController : MonoBehaviour
    {
        List<UISprite> _pointList;

        public float TimeInterval = 0.5f;

        private void Awake()
        {
            _pointList = transform.GetComponentsInChildren<UISprite>().ToList();
            OnEnable();
        }
        private void OnEnable()
        {
            for (int i = 0; i < _pointList.Count; ++i)
            {
                // Duration shrinks down the list. With three sprites and 0.5: durations 1.5, 1.0,
                // 0.5, so they appear at 0, 0.5 and 1.0 s, hide together at 1.5 s and restart at
                // 2.0 s.
                StartCoroutine(CoShowHideGameObject(_pointList[i], (_pointList.Count - i) * TimeInterval));
            }
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator CoShowHideGameObject(UISprite sprite, float duration)
        {
            yield return new WaitForSeconds(3 * TimeInterval - duration);

            UITools.Instance.ShowGameObject(sprite.gameObject);

            yield return new WaitForSeconds(duration);

            UITools.Instance.HideGameObject(sprite.gameObject);

            yield return new WaitForSeconds(TimeInterval);

            // Each cycle starts a fresh coroutine instead of looping, so StopAllCoroutines ends
            // the chain.
            StartCoroutine(CoShowHideGameObject(sprite, duration));
        }
    }
}
