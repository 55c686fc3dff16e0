/*
 * Drives the mission scene's back button: a click plays the cancel sound, notifies pop-scene
 * subscribers, starts the out-transition and unloads the scene when it ends. At start it may also
 * show the delay popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using UniRx;
using GARRINO.Common;
using GARRINO.Core;
using Tulip;
using GARRINO.UI.Common;
using GARRINO.Ad;

namespace GARRINO.Core
{
    public class MissionController : MonoBehaviour, IObservablePopScene
    {
        [SerializeField] Transform canvasRoot = null;

        Subject<Unit> _popStream;

        void Start()
        {
            // Single throws unless exactly one object carries the back-button tag; ThrottleFirst
            // drops repeat clicks within the click interval.
            var stream = GameObject.FindGameObjectsWithTag(Tag.UI.Mission.BackButton).Single().GetComponent<Button>()
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(Consts.s_clickInterval));

            var transit = GetComponent<IObservableTransit>();

            stream
                .Subscribe(_ =>
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(SEType.CommonCancel);

                    if (_popStream != null) { _popStream.OnNext(Unit.Default); }

                    // Subscribing before Out() makes sure the finished-transition signal is not
                    // missed.
                    transit.OnDidOutAsObservable().Subscribe(__ =>
                    {
                        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(SceneName.Mission);
                    });

                    transit.Out();
                });

            // load delay popup
            if (PlayerPrefsManager.DoneTutorial && AdController.CanShowDelayPopUp())
            {
                var prefab = Resources.Load("Prefabs/DelayPopUp");
                GameObject popUp = GameObject.Instantiate(prefab, canvasRoot) as GameObject;
                popUp.GetComponent<DelayPopUp>().Initialize();
            }
        }
            

        public IObservable<Unit> OnPopSceneAsObservable()
        {
            // The subject is created lazily, so only subscribers who asked before a click are told
            // about it.
            return _popStream ?? (_popStream = new Subject<Unit>());
        }
    }
}
