/*
 * Runs a loading screen in two modes, chosen by the Info given to the object-argument init.
 * Without Info, the first map loader's background is placed under the window, and an external
 * OnReady event marks readiness. With Info, the map's loader prefabs fill the front and back
 * roots, and an optional coroutine reports progress before readiness. The ready and fired flags
 * gate OnContinue: the first call raises the window's OnContinue event, and the next call hides
 * the window.
 */
using System.Collections;
using UnityEngine;
using System;
using ME;

public class LoaderWindowEvent : WindowEvent {

    public Transform frontRoot;
    public Transform backRoot;

    public Tweener tweener;
    public UIPanel[] panels;

    public UIAlpha readyContainer;
    public UIAlpha loadingContainer;

    public GameObject fillContainer;
    public UISprite fillSprite;

    /// <summary>
    /// Null, including for a non-Info argument, selects the first-loader mode.
    /// </summary>
    Info info;
    /// <summary>
    /// The parameterless init clears both flags. OnReady sets ready, and OnContinue sets fired.
    /// </summary>
    bool ready;
    bool fired;

    public override void OnInit(object fromObject) {
        info = fromObject as Info;
    }

    public override void OnInit() {
        ready = false;
        fired = false;
        fillContainer.SetActive(false);
        fillSprite.fillAmount = 0.0f;

        if(info == null) {
            Apply(Maps.GetFirstLoader(), true);
            GetWindow().RegisterEvent("OnReady", OnReady);
        } else {
            MapItemInfo mapInfo = info.mapInfo;
            if(mapInfo != null) {
                Apply(mapInfo.loaderInfo);
            }
        }
    }

    /// <summary>
    /// Preload loads prefabs from the cache by path under Loaders/. Where a path is empty, the
    /// serialized reference is kept.
    /// </summary>
    private void Apply(LoaderInfo loaderInfo, bool firstLoader = false) {
        loaderInfo.Preload();

        if(firstLoader) {
            GameObject back = Instantiate(loaderInfo.back) as GameObject;
            back.transform.parent = GetWindow().transform;
            back.transform.localPosition = Vector3.zero;
            back.transform.localRotation = Quaternion.identity;
            back.transform.localScale = Vector3.one;

            backRoot.gameObject.SetActive(false);
            frontRoot.gameObject.SetActive(false);
            // Returns before Release, so the first loader keeps its preloaded references.
            return;
        } else {
            if(loaderInfo.back != null) {
                GameObject back = Instantiate(loaderInfo.back) as GameObject;
                back.transform.parent = backRoot;
                back.transform.localPosition = Vector3.zero;
                back.transform.localRotation = Quaternion.identity;
                back.transform.localScale = Vector3.one;
            }

            if(loaderInfo.front != null) {
                GameObject front = Instantiate(loaderInfo.front) as GameObject;
                front.transform.parent = frontRoot;
                front.transform.localPosition = Vector3.zero;
                front.transform.localRotation = Quaternion.identity;
                front.transform.localScale = Vector3.one;
            }
        }

        // Drops the prefab references once the instances exist.
        loaderInfo.Release();
    }

    public override void OnHideStart(Window window) {
        tweener.removeTweens(this);
    }

    public override void OnShowEnd(Window window) {
        readyContainer.gameObject.SetActive(true);
        loadingContainer.gameObject.SetActive(true);

        if(!ready) {
            readyContainer.alpha = 0.0f;
            loadingContainer.alpha = 0.0f;
            tweener.removeTweens(this);
            // Fades the loading indicator from 0 to 0.8 over 0.3, then pulses it between 0.8 and
            // 0.5 over 1.0, repeating and reflecting.
            tweener.addTween(loadingContainer, 0.3f, loadingContainer.alpha, 0.8f).tag(this).onUpdate((UIAlpha obj, float value) => {
                if(obj != null) obj.alpha = value;
            }).onComplete((UIAlpha obj) => {
                    tweener.addTween(loadingContainer, 1.0f, 0.8f, 0.5f).repeat().reflect().tag(this).onUpdate((UIAlpha obj2, float value) => {
                        if(obj2 != null) obj2.alpha = value;
                    });
            });            
        }

        StartCoroutine(WaitForCoroutine());
    }

    /// <summary>
    /// Does nothing without Info or a coroutine; the first-loader mode waits for the OnReady event
    /// instead. Progress goes straight into fillAmount as a 0 to 1 fraction.
    /// </summary>
    IEnumerator WaitForCoroutine() {
        if(info != null && info.coroutine != null) {
            fillContainer.SetActive(true);
            yield return StartCoroutine(info.coroutine((float progress) => {
                fillSprite.fillAmount = progress;
            }));

            OnReady(GetWindow());
            AlphaOrHide();
        }
    }

    public void OnContinue() {
        // Ignored until ready, so clicks during loading have no effect.
        if(ready) {
            if(fired) {
                GetWindow().Hide();
            } else {
                fired = true;

                GetWindow().GetEvent("OnContinue").Raise();
            }
        }
    }

    public void OnReady(Window window) {
        // Setting the loading alpha to 1 makes its later fade run from 1 to 0. The ready container
        // fades to 0.8 and then pulses like the loading indicator.
        loadingContainer.alpha = 1.0f;
        readyContainer.alpha = 0.0f;
        tweener.removeTweens(this);
        tweener.addTween(readyContainer, 0.3f, readyContainer.alpha, 0.8f).tag(this).onUpdate((UIAlpha obj, float value) => {
            if(obj != null) obj.alpha = value;
        }).onComplete((UIAlpha obj) => {
                tweener.addTween(readyContainer, 1.0f, 0.8f, 0.5f).repeat().reflect().tag(this).onUpdate((UIAlpha obj2, float value) => {
                    if(obj2 != null) obj2.alpha = value;
                });
        });

        tweener.addTween(loadingContainer, 0.3f, loadingContainer.alpha, 0.0f).tag(this).onUpdate((UIAlpha obj, float value) => {
            if(obj != null) obj.alpha = value;
        });
        ready = true;
    }

    private void AlphaOrHide() {
        // With a start dialog this continues at once, raising OnContinue. Otherwise it notifies
        // the opponent-car module when present and fades every panel to 0 at the window's hide
        // speed.
        bool hasDialogOnStart = RaceController.HasDialogOnStart();
        if(hasDialogOnStart) {
            OnContinue();
        } else {
			WindowModule module = GetWindow().GetModule("OpponentCar");
			if(module != null) {
				MultiplayerOpponentCar opponent = module as MultiplayerOpponentCar;
				if(opponent != null) {
					opponent.OnLoaded();
				}
			}

            float alphaSpeed = GetWindow().settings.hideSpeed;
            GetWindow().HideParticles();

            foreach(UIPanel panel in panels) {
                tweener.addTween(panel, alphaSpeed, panel.alpha, 0.0f).tag(this).onUpdate((UIPanel obj, float value) => {
                    if(obj != null) obj.alpha = value;
                });
            }  
        }
    }
    
    public class Info {

        public MapItemInfo mapInfo;
        /// <summary>
        /// Takes a progress callback and returns the enumerator that WaitForCoroutine runs.
        /// </summary>
        public Func<Action<float>, IEnumerator> coroutine;

        public Info(MapItemInfo mapInfo, Func<Action<float>, IEnumerator> coroutine) {
            this.mapInfo = mapInfo;
            this.coroutine = coroutine;
        }
    }

    [Serializable]
    public class LoaderInfo {
        public string frontPath;
        public string backPath;

        public GameObject front;
        public GameObject back;

        public void Preload() {
            if(!string.IsNullOrEmpty(frontPath)) {
                 front = Utilities.GetFromCache<GameObject>("Loaders/" + frontPath, Utilities.CacheType.LoaderInfo);
            }

            if(!string.IsNullOrEmpty(backPath)) {
                 back = Utilities.GetFromCache<GameObject>("Loaders/" + backPath, Utilities.CacheType.LoaderInfo);
            }
        }

        public void Release() {
            front = null;
            back = null;
        }
    }
}
