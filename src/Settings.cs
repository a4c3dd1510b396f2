/*
 * Stores player options in PlayerPrefs under "Settings." keys and applies them: screen resolution,
 * quality level, physics tier, visual effects, camera mode, vibration, sensitivity, controls,
 * language, replays, music and sound. The scene instance registered in Awake records the starting
 * screen size in Start and, while enabled, reapplies the saved resolution when UserData.onLoaded
 * fires; the static setters for resolution and quality level go through that instance. Several
 * getters cache values in static fields, and changes are broadcast through onCameraChanged,
 * onVisualEffectsChanged and the onPhysicsChanged listener list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Settings : MonoBehaviourExt {

    public enum PhysicsQuality {
        Low, Normal, High
    }

    public Material[] highVisualEffectsMaterials;
    /// <summary>
    /// Screen size captured in Start; it serves as the full-resolution reference for the resolution
    /// and diagonal code even after Screen.SetResolution changes Screen.width.
    /// </summary>
    private static int originalScreenWidth;
    private static int originalScreenHeight;

    public static Material[] GetHighVisualEffectsMaterials() {
        return Settings.instance.highVisualEffectsMaterials;
    }

    public void Awake() {
        Settings.instance = this;
    }

    public void Start() {
        Settings.originalScreenWidth = Screen.width;
        Settings.originalScreenHeight = Screen.height;
    }

    public static Action<bool> onCameraChanged;
    public static Action<float> onVisualEffectsChanged;
    /// <summary>
    /// Set in Awake; SetGraphicsQuality and SetGraphicsScreenQuality call through it, so an Awake
    /// must have run first.
    /// </summary>
    private static Settings instance;

    public void OnEnable () {
        UserData.onLoaded += this.OnLoaded;
    }

    public void OnDisable () {
        UserData.onLoaded -= this.OnLoaded;
    }

    private void OnLoaded() {
        this.SetGraphicsScreenQuality_INTERNAL(Settings.GetGraphicsScreenQuality(), false);
    }

    private static bool diagonalInchesCalculated = false;
    private static float diagonalInches = 0f;
    /// <summary>
    /// Backs onPhysicsChanged; duplicates are kept and removal drops the first match. Subscribing
    /// or unsubscribing from inside a notification modifies the list mid-foreach, which LinkedList
    /// rejects with an exception.
    /// </summary>
    private static LinkedList<Action<PhysicsQuality>> physicsQualityChangeListeners = new LinkedList<Action<PhysicsQuality>>();

    public static event Action<PhysicsQuality> onPhysicsChanged {
        add { Settings.physicsQualityChangeListeners.AddLast(value); }
        remove { Settings.physicsQualityChangeListeners.Remove(value); }
    }

    public static void NotifyPhysicsQualityChange(PhysicsQuality physicsQuality) {
        foreach(var action in Settings.physicsQualityChangeListeners) action(physicsQuality);
    }

    private void SetGraphicsScreenQuality_INTERNAL(float value, bool rebootNeed = false) {
        // When a reboot is requested, only a notice is shown; the stored value takes effect the
        // next time OnLoaded applies it with rebootNeed false.
        if (rebootNeed == true) {
            WindowsExt.ShowTimedMessage(Localization.Localize("Settings.NeedReboot.Label"));
            return;
        }
        int screenWidth = Settings.originalScreenWidth;
        int screenHeight = Settings.originalScreenHeight;
        var halfResWidth = screenWidth * 0.5f;
        var halfResHeight = screenHeight * 0.5f;
        // Lerps each side between half and full original size, with Mathf.Lerp clamping value to
        // 0..1. On a 1920x1080 start, 0.5 gives 1440x810 and 0 gives 960x540.
        Screen.SetResolution(Mathf.RoundToInt(Mathf.Lerp(halfResWidth, screenWidth, value)), Mathf.RoundToInt(Mathf.Lerp(halfResHeight, screenHeight, value)), true);
    }

    private void SetGraphicsQuality_INTERNAL(int value) {
        StartCoroutine(this.SetGraphicsQuality_INTERNAL_YIELD(value));
    }

    /// <summary>
    /// Shows a lock loading window, waits about one unscaled second so a zero timeScale does not
    /// stall it, switches the quality level without expensive changes, waits another second and
    /// hides the window.
    /// </summary>
    private IEnumerator SetGraphicsQuality_INTERNAL_YIELD(int value) {

        var win = WindowsExt.ShowLockLoading(0f);
        float timer = 0f;
        while (timer < 1f) {
            timer += Time.unscaledDeltaTime;
            yield return false;
        }
        QualitySettings.SetQualityLevel(value, false);
        timer = 0f;
        while (timer < 1f) {
            timer += Time.unscaledDeltaTime;
            yield return false;
        }
        win.Hide(true);

    }

    public static float GetDeviceDiagonal() {
        // Computed once and cached from the sizes captured in Start, so a call before Start caches
        // 0. A 1200x1600 screen at 400 dpi gives sqrt(1440000 + 2560000) = 2000 pixels, or 5
        // inches; a dpi of 0 falls back to 160.
        if (diagonalInchesCalculated == false) {
            var _x = Settings.originalScreenWidth * Settings.originalScreenWidth;
            var _y = Settings.originalScreenHeight * Settings.originalScreenHeight;
            var _diagonalPixels = Mathf.Sqrt(_x + _y);
            diagonalInches = _diagonalPixels / (Screen.dpi == 0f ? 160f : Screen.dpi);
            diagonalInchesCalculated = true;
        }
        return diagonalInches;
    }

    public static float GetInchesFromPixels(float pixels) {
        // The width terms cancel, leaving pixels divided by dpi (160 when unknown): 320 pixels at
        // 160 dpi is 2 inches.
        return pixels / Screen.width * (Screen.width / (Screen.dpi == 0f ? 160f : Screen.dpi));
    }

    public static float GetProportionalInput(float input) {
        var deviceSize = GetDeviceDiagonal();
        // Scales input by the diagonal relative to 5.5 inches: on a 5-inch device, 10 becomes
        // about 9.09.
        var normalizedSize = deviceSize / 5.5f;
        return input * normalizedSize;
    }

    /// <summary>
    /// The vector overloads return input unscaled.
    /// </summary>
    public static Vector2 GetProportionalInput(Vector2 input) {
        return input;
    }

    public static Vector3 GetProportionalInput(Vector3 input) {
        return input;
    }

    public static PhysicsQuality CalculatePhysicsQuality(float value) {
        // Below 0.5 is Low, 0.5 up to under 1 is Normal, and 1 or more is High; 0.7 gives Normal.
        PhysicsQuality physicsQuality = PhysicsQuality.Low;
        if (value >= 0.5f) physicsQuality = PhysicsQuality.Normal;
        if (value >= 1f) physicsQuality = PhysicsQuality.High;
        return physicsQuality;
    }

    public static bool IsShowDialogs() {
        // Dialogs default to off when the key was never written.
        return PlayerPrefs.GetInt("Settings.ShowDialogs", 0) == 1;
    }
    public static void SetShowDialogs(bool state) {
        PlayerPrefs.SetInt("Settings.ShowDialogs", (state == true ? 1 : 0));
    }
    public static PhysicsQuality GetPhysicsQuality() {
        return Settings.CalculatePhysicsQuality(Settings.GetPhysics());
    }
    public static float GetPhysics() {
        return PlayerPrefs.GetFloat("Settings.Physics", 0.0f);
    }
    public static void SetPhysics(float value) {
        PlayerPrefs.SetFloat("Settings.Physics", value);
        // Listeners get the tier, not the raw slider value.
        NotifyPhysicsQualityChange(Settings.CalculatePhysicsQuality(value));
    }

    private static bool chachedVisualEffectsValueExists = false;
    private static float chachedVisualEffectsValue = 0f;

    public static float GetVisualEffects() {
        if (Settings.chachedVisualEffectsValueExists == false) {
            // Read once from PlayerPrefs with default 0.1, then served from the cache until
            // SetVisualEffects clears the flag.
            chachedVisualEffectsValue = PlayerPrefs.GetFloat("Settings.VisualEffects", 0.1f);
            chachedVisualEffectsValueExists = true;
        }
        return chachedVisualEffectsValue;
    }

    public static void SetVisualEffects(float value) {
        PlayerPrefs.SetFloat("Settings.VisualEffects", value);
        chachedVisualEffectsValueExists = false;

        // Clearing the flag first makes this call reread the value just written before
        // broadcasting it.
        if (Settings.onVisualEffectsChanged != null) Settings.onVisualEffectsChanged(Settings.GetVisualEffects());
    }

    public static int GetGraphicsQuality() {
        return PlayerPrefs.GetInt("Settings.GraphicsQuality", 0);
    }

    public static void SetGraphicsQuality(int value) {
        PlayerPrefs.SetInt("Settings.GraphicsQuality", value);
        Settings.instance.SetGraphicsQuality_INTERNAL(value);
    }

    public static float GetGraphicsScreenQuality() {
        return PlayerPrefs.GetFloat("Settings.GraphicsScreenQuality", 1f);
    }

    public static void SetGraphicsScreenQuality(float value, bool rebootNeed = true) {
        PlayerPrefs.SetFloat("Settings.GraphicsScreenQuality", value);
        Settings.instance.SetGraphicsScreenQuality_INTERNAL(value, rebootNeed);
    }

    public static void SetVideoRecordingState(bool value) {
        PlayerPrefs.SetInt("Settings.ReplaysState", (value ? 1 : 0));
        // Turning recording on while a race is started begins recording at once.
        if (value == true && RaceController.IsStarted()) EveryplayController.StartRecording();
    }

    public static bool IsVideoRecordingEnabled() {
        // Unsupported devices report false whatever the stored preference is.
        if (EveryplayController.IsSupported() == false) return false;
        return PlayerPrefs.GetInt("Settings.ReplaysState", 0) == 1;
    }

    public static TextAsset[] GetLanguageOptions() {
        return Localization.instance.languages;
    }

    public static int GetLanguageIndex() {
        return PlayerPrefs.GetInt("Settings.Language", 0);
    }
    public static void SetLanguageIndex(int value) {
        PlayerPrefs.SetInt("Settings.Language", value);
    }

    public static string[] GetControlOptions() {
        // Localization keys; the stored control type is an index into this array, with a default
        // of 1.
        return new string[] {"Settings.ControlType.Touch", "Settings.ControlType.Gyroscop"};
    }

    public static string[] GetAccelerationOptions() {
        return new string[] { "Settings.AccelerationType.Manual", "Settings.AccelerationType.Auto" };
    }

    public static int GetControlType() {
        return PlayerPrefs.GetInt("Settings.ControlType", 1);
    }

    public static int GetAccelerationType() {
        return PlayerPrefs.GetInt("Settings.AccelerationType", 0);
    }

    public static void SetControlType(int type) {
        PlayerPrefs.SetInt("Settings.ControlType", type);
        // Stored and pushed to InputController immediately, whereas acceleration type is only
        // stored.
        InputController.SetControlType(type);
    }

    public static void SetAccelerationType(int type) {
        PlayerPrefs.SetInt("Settings.AccelerationType", type);
    }

    private static bool oldCameraStateSetup = false;
    private static bool oldCameraState = false;
    /// <summary>
    /// Writes both the pref and the cached field, then notifies onCameraChanged; IsOldCameraEnabled
    /// reads PlayerPrefs, default on, only the first time it runs.
    /// </summary>
    public static void SetOldCameraState(bool state) {
        PlayerPrefs.SetInt("Settings.OldCameraState", (state == true ? 1 : 0));
        oldCameraState = state;
        if (Settings.onCameraChanged != null) Settings.onCameraChanged(state);
    }

    public static bool IsOldCameraEnabled() {
        if (oldCameraStateSetup == false) {
            oldCameraStateSetup = true;
            oldCameraState = (PlayerPrefs.GetInt("Settings.OldCameraState", 1) == 1);
        }
        return oldCameraState;
    }

    private static bool vibroStateSetup = false;
    private static bool vibroState = false;
    public static void SetVibroState(bool state) {
        PlayerPrefs.SetInt("Settings.VibroState", (state == true ? 1 : 0));
        vibroState = state;
    }

    public static bool IsVibroEnabled() {
        if (vibroStateSetup == false) {
            vibroStateSetup = true;
            // Vibration defaults to off.
            vibroState = (PlayerPrefs.GetInt("Settings.VibroState", 0) == 1);
        }
        return vibroState;
    }

    private static float senstitivity = 0f;

    public static void SetSensitivity(float value) {
        PlayerPrefs.SetFloat("Settings.Sensitivity", value);
        Settings.senstitivity = value;
    }

    public static float GetSensitivity() {
        // 0 doubles as the not-loaded marker, so a stored 0 is reread from PlayerPrefs on every
        // call.
        if (Settings.senstitivity == 0f) {
            Settings.senstitivity = PlayerPrefs.GetFloat("Settings.Sensitivity", 0f);
        }
        return Settings.senstitivity;
    }

    public static bool IsMusicOn() {
        return PlayerPrefs.GetInt("Settings.MusicState", 1) == 1;
    }

    public static bool IsSoundOn() {
        return PlayerPrefs.GetInt("Settings.SoundState", 1) == 1;
    }

    public static void SetMusicState(bool value) {
        PlayerPrefs.SetInt("Settings.MusicState", (value == true ? 1 : 0));
        // Turning music off sets the volume to 0 without touching the stored volume; turning it on
        // restores GetMusicVolume, default 0.5. Sound below works the same way.
        MusicManager.SetVolume(value == false ? 0f : Settings.GetMusicVolume());
    }

    public static void SetSoundState(bool value) {
        PlayerPrefs.SetInt("Settings.SoundState", (value == true ? 1 : 0));
        SoundsManager.SetVolume(value == false ? 0f : Settings.GetSoundVolume());
    }

    public static float GetMusicVolume() {
        return PlayerPrefs.GetFloat("Settings.MusicVolume", 0.5f);
    }

    public static float GetSoundVolume() {
        return PlayerPrefs.GetFloat("Settings.SoundVolume", 0.5f);
    }

    public static void SetMusicVolume(float value) {
        PlayerPrefs.SetFloat("Settings.MusicVolume", value);
        // While music is off, the new volume is only stored; it is applied when
        // SetMusicState(true) runs.
        if (Settings.IsMusicOn() == true) MusicManager.SetVolume(value);
    }

    public static void SetSoundVolume(float value) {
        PlayerPrefs.SetFloat("Settings.SoundVolume", value);
        if (Settings.IsSoundOn() == true) SoundsManager.SetVolume(value);
    }

}
