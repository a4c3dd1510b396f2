/*
 * Persistent singleton that holds scene-wide references: cameras, the directional light, the game
 * starter, the loading routine and the garage car. Awake stores the instance and keeps it across
 * loads, and the static methods go through that instance, so Awake must run first. ApplySceneInfo
 * pushes settings to the registered cameras and lights and notifies subscribers. Garage cars are
 * cloned from an inactive template or created for a specific car, in which case the previous
 * selection is kept for RevertCarId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Main : MonoBehaviourExt
{
    public static Action<SceneInfo> onSceneInfoApply;
    public static Func<Action<float>, IEnumerator> gameLoadingIEnumerator;
    public static Action onApplicationFocus;

    static GameStarter game;

    public SceneInfo menuSceneInfo;
    public string gameScene;

    CarViewGarage currentCarInstance;
    CarViewGarage selectedCarInstance;

    Camera gameCamera;
    Camera effectsCamera;

    Light directionalLight;

    SceneInfo currentSceneInfo;

    static int currentCarId;

    static Main instance;

    void Awake()
    {
        instance = this;

        DontDestroyOnLoad(this);

        // Keeps the screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static void QuitApplication()
    {
        // Cheat settings are saved before the application quits.
        CheatToolkit.Save();

        Application.Quit();
    }

    public static void StartLoad(Action callback)
    {
        instance.StartLoad_INTERNAL(callback);
    }

    void StartLoad_INTERNAL(Action callback)
    {
        // The scene is loaded additively so this object's scene stays; the callback runs right
        // after the load is requested.
        Application.LoadLevelAdditive(gameScene);

        if (callback != null)
            callback();
    }

    public void OnApplicationFocus(bool focusStatus)
    {
        // Subscribers are notified only when focus is gained, not when it is lost.
        if (focusStatus)
        {
            if(onApplicationFocus != null)
                onApplicationFocus();
        }
    }

    public static void ApplyMenuSceneInfo()
    {
        ApplySceneInfo(instance.menuSceneInfo);
    }

    public static void ApplySceneInfo(SceneInfo sceneInfo)
    {
        // A null scene info is ignored, and the previous one stays current.
        if (sceneInfo != null)
        {
            instance.currentSceneInfo = sceneInfo;

            sceneInfo.Apply(instance.gameCamera, instance.effectsCamera, instance.directionalLight, SunController.GetSunLight());

            if (onSceneInfoApply != null)
                onSceneInfoApply(sceneInfo);
        }
    }

    public static SceneInfo GetCurrentSceneInfo()
    {
        return instance.currentSceneInfo;
    }

    public static void RegisterEffectsCamera(Camera camera)
    {
        instance.effectsCamera = camera;
    }

    public static void RegisterGameCamera(Camera camera)
    {
        instance.gameCamera = camera;
    }

    public static void RegisterGameLight(Light directionalLight)
    {
        instance.directionalLight = directionalLight;
    }

    public static GameStarter GetGameInstance()
    {
        return game;
    }

    public static void RegisterGame(GameStarter game)
    {
        Main.game = game;
    }

    public static void RegisterGameLoadingIEnumerator(Func<Action<float>, IEnumerator> gameLoadingIEnumerator)
    {
        Main.gameLoadingIEnumerator = gameLoadingIEnumerator;
    }

    public static CarViewGarage GetSelectedCarInstance()
    {
        // Returns the car in use in the garage, not the inactive template kept in
        // selectedCarInstance.
        return instance.currentCarInstance;
    }

    public static void CreateSelectedCarInstance(int carId = 0)
    {
        // Reset so that RevertCarId does nothing unless a valid specific car replaced the
        // selection.
        currentCarId = 0;

        if (carId > 0)
        {
            CarsInfo.Item carInfo = Cars.GetCar(carId);
            if (carInfo != null)
            {
                // Remembers the player's current car before marking this one selected, so
                // RevertCarId can restore it.
                currentCarId = UserData.GetCurrentCar();

                instance.currentCarInstance = Cars.CreateInstance(carId);

                UserData.SetCarSelected(carId, true);

                return;
            }
        }

        // Otherwise a clone of the template from SetSelectedCarInstance is activated and becomes
        // the garage car.
        CarViewGarage currentCarInstance = Instantiate(instance.selectedCarInstance);
        currentCarInstance.gameObject.SetActive(true);

        instance.currentCarInstance = currentCarInstance;
    }

    public static void SetSelectedCarInstance(CarViewGarage instance)
    {
        // Only one template is kept; the previous one is destroyed.
        if (Main.instance.selectedCarInstance != null)
        {
            Destroy(Main.instance.selectedCarInstance.gameObject);
        }

        var selectedCarInstance = Instantiate(instance);

        selectedCarInstance.SetParent(Main.instance.transform);
        // The template is parented under this persistent object and kept inactive, so it survives
        // scene loads and only its clones are visible.
        selectedCarInstance.gameObject.SetActive(false);

        Main.instance.selectedCarInstance = selectedCarInstance;
    }

    public static void RevertCarId()
    {
        if (currentCarId > 0)
        {
            UserData.SetCarSelected(currentCarId, true);
        }

        // Cleared so the revert applies only once.
        currentCarId = 0;
    }
}
