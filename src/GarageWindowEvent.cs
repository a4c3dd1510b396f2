/*
 * Controls the garage screen. OnInit sets up the top menu, car view and parameter panel, and
 * registers parameter events. These let other code show a car, or open a tab and click the vinyl,
 * wheel, neon or color with a given id. Photo sharing hides the UI, shows a logo, and moves flares
 * and reflections to photoCamera. It then takes a screenshot, opens the share window with it, and
 * restores everything. Layer events turn extra scripts on or off and swap the material's shader.
 * Escape asks to quit only while this window is topmost.
 */
using UnityEngine;

public class GarageWindowEvent : WindowEvent
{
	public GarageTopMenu topMenu;
	public CarViewController carViewController;
	public CarViewParameters carViewParameters;
	public Transform takePhotoButtonContainer;
	public Camera garageCamera;
	public Camera photoCamera;
	public MirrorReflection mirrorReflection;
	public UITexture logo;
	public GameObject[] takePhotoContainersHide;
	public GameObject[] takePhotoContainersShow;

	public MonoBehaviour[] disableIfNotActive;
	public Material material;
	public Shader activeShader;
	public Shader inactiveShader;

	private Window currentWindow;

	public void OnEnable()
	{
		UserData.onCarChanged += OnCarChanged;
		UserData.onCarPurchased += OnCarPurchased;
		// Window layer events are subscribed while the window is enabled and removed in OnDisable,
		// keeping each subscription paired.
		GetWindow ().OnLayerActive += OnLayerActive;
		GetWindow ().OnLayerInactive += OnLayerInactive;
	}

	public void OnDisable ()
	{
		UserData.onCarChanged -= OnCarChanged;
		UserData.onCarPurchased -= OnCarPurchased;
		GetWindow ().OnLayerActive -= OnLayerActive;
		GetWindow ().OnLayerInactive -= OnLayerInactive;
	}

	public override void OnActive (Window window)
	{
	}
	
	public override void OnInactive (Window window)
	{
	}
	
	public override void OnInit ()
	{
		GetWindow ().RegisterEventWithParameters ("ShowCar", ShowCar);
		GetWindow ().RegisterEventWithParameters ("ShowColor", ShowColor);
		GetWindow ().RegisterEventWithParameters ("ShowNeon", ShowNeon);
		GetWindow ().RegisterEventWithParameters ("ShowWheel", ShowWheel);
		GetWindow ().RegisterEventWithParameters ("ShowVinyl", ShowVinyl);

		// Remembered so Update can tell whether this window is still on top.
		currentWindow = Windows.GetLastWindow ();

		topMenu.Init ();
		// Once the car view is ready, the photo button is updated for the current car.
		carViewController.Init (() => {
			UpdateTakePhotoButton(UserData.GetCurrentCar());
		});
		carViewParameters.Init();
	}

	public override void OnShowEnd (Window window)
	{
		carViewController.InitFlares ();
	}

	public override void OnShowStart (Window window)
	{
		carViewController.OnShowWindow ();
		// Syncs the photo button, the menu and the parameter panel with the current car each time
		// the window starts showing.
		OnCarChanged (UserData.GetCurrentCar ());
		SoundsManager.PlayMenuGarageOpened ();
	}
	
	public override void OnHideStart (Window window)
	{
		carViewController.OnHideWindow ();
	}

	public void TakePhotoAndShare ()
	{
		SharePhoto (true);
	}

	public void SharePhoto (bool allowAlbum = false, System.Action<ME.SocialService.Type> onSuccess = null, System.Action onFailed = null)
	{
		// Only bought cars can be photographed.
		if (!Cars.IsBought (UserData.GetCurrentCar ()))
			return;

		// Share targets passed as restrictions; the photo album is added only when allowAlbum is
		// true.
		ME.SocialService.Type restrictions = ME.SocialService.Type.Twitter | ME.SocialService.Type.Email;
		if (allowAlbum) restrictions |= ME.SocialService.Type.PhotoAlbum;

		WindowModule topPanel = GetWindow ().GetModule ("TopPanel");
		if (topPanel != null)
			topPanel.SetActiveState (false);

		WindowModule itemInfo = GetWindow ().GetModule ("ItemInfo");
		if (itemInfo != null)
			itemInfo.SetActiveState (false);

		foreach (GameObject go in takePhotoContainersHide) go.SetActive (false);
		foreach (GameObject go in takePhotoContainersShow) go.SetActive (true);
		
		// The logo is forced to rebuild at once so it is drawn into the screenshot taken next.
		logo.enabled = true;
		logo.MarkAsChanged ();
		logo.Update ();
		logo.LateUpdate ();
		
		// During the capture, flares and the mirror reflection render for the photo camera.
		FlaresManager.flaresCamera = photoCamera;
		mirrorReflection.cam = photoCamera;
		StartCoroutine (ME.SocialService.TakeScreenshot ((byte[] bytes) => {
			string twitter = string.Format (Localization.Localize ("Social.Share.Photo.Header"), "http://link.example/app");
			WindowsExt.ShowShare (bytes, twitter, delegate(ME.SocialService.Type type) {
				if (onSuccess != null)
					onSuccess (type);
			}, delegate() {
				if (onFailed != null)
					onFailed ();
			}, false, string.Empty, restrictions);

			// The UI is restored as soon as the share window opens, without waiting for its
			// result.
			if (topPanel != null)
				topPanel.SetActiveState (true);

			if (itemInfo != null)
				itemInfo.SetActiveState (true);

			logo.enabled = false;
			FlaresManager.flaresCamera = garageCamera;
			mirrorReflection.cam = garageCamera;
			foreach (GameObject go in takePhotoContainersHide) go.SetActive (true);
			foreach (GameObject go in takePhotoContainersShow) go.SetActive (false);
		}));
	}

	void ShowCar (Window window, int carId)
	{
		carViewController.ShowCar (carId);
	}

	void ShowVinyl (Window window, int id)
	{
		// Index 3 in topMenu.items holds the vinyl grid. The tab is selected, then the first entry
		// with a matching id is clicked, and if none matches, only the tab changes.
		int type = 3;
		topMenu.SelectItem (type);
		GridController controller = topMenu.items [type].content;
		for (int i = 0, count = controller.GetCount (); i < count; i++) {
			GridItemVinyl item = controller.GetItem<GridItemVinyl> (i);
			if (item.info.id == id) {
				item.RaiseClick ();
				break;
			}
		}
	}

	void ShowWheel (Window window, int id)
	{
		// Same as ShowVinyl, but index 1 holds the wheel grid.
		int type = 1;
		topMenu.SelectItem (type);
		GridController controller = topMenu.items [type].content;
		for (int i = 0, count = controller.GetCount (); i < count; i++) {
			GridItemWheel item = controller.GetItem<GridItemWheel> (i);
			if (item.info.id == id) {
				item.RaiseClick ();
				break;
			}
		}
	}

	void ShowNeon (Window window, int id)
	{
		// Same as ShowVinyl, but index 4 holds the neon grid.
		int type = 4;
		topMenu.SelectItem (type);
		GridController controller = topMenu.items [type].content;
		for (int i = 0, count = controller.GetCount (); i < count; i++) {
			GridItemNeon item = controller.GetItem<GridItemNeon> (i);
			if (item.info.id == id) {
				item.RaiseClick ();
				break;
			}
		}
	}

	void ShowColor (Window window, int id)
	{
		// Same as ShowVinyl, but index 2 holds the color grid.
		int type = 2;
		topMenu.SelectItem (type);
		GridController controller = topMenu.items [type].content;
		for (int i = 0, count = controller.GetCount (); i < count; i++) {
			GridItemColor item = controller.GetItem<GridItemColor> (i);
			if (item.info.id == id) {
				item.RaiseClick ();
				break;
			}
		}
	}
	
	private void OnLayerActive (Window window)
	{
		// Re-enables the listed scripts and switches to the active shader; OnLayerInactive
		// reverses both.
		foreach (MonoBehaviour script in disableIfNotActive) {
			script.enabled = true;
		}
		
		material.shader = activeShader;
	}
	
	private void OnLayerInactive (Window window)
	{
		material.shader = inactiveShader;
		
		foreach (MonoBehaviour script in disableIfNotActive) {
			script.enabled = false;
		}
	}

	private void OnCarPurchased (int carId)
	{
		UpdateTakePhotoButton (carId);
		topMenu.OnCarPurchased (carId);
	}

	private void OnCarChanged (int carId)
	{
		UpdateTakePhotoButton (carId);
		topMenu.OnCarChanged (carId);
		carViewParameters.OnCarChanged (carId);
	}

	private void UpdateTakePhotoButton (int carId)
	{
		// The photo button shows only for a bought car with all of its items bought.
		bool isShow = Cars.IsBought (carId);
		if (isShow)
			isShow = Cars.IsAllItemsBoughtForCar (carId);
		
		float time = 0.5f;
		if (isShow) {
			// Stops any running button animation first. Both branches spin a full 360° turn and
			// reset the rotation at the end, but scale to one to show the button and to zero to
			// hide it.
			TweenerGlobal.instance.removeTweens (this);
			TweenerGlobal.instance.addTweenZRotation (takePhotoButtonContainer, time, 2 * 180f).tag (this).ease (ME.Ease.OutBounce).onComplete ((Transform obj) => {
				if (obj != null) {
					obj.transform.localEulerAngles = Vector3.zero;
				}
			});
			TweenerGlobal.instance.addTweenScaleXY (takePhotoButtonContainer, time, Vector3.one).tag (this).ease (ME.Ease.OutBounce);
		} else {
			TweenerGlobal.instance.removeTweens (this);
			TweenerGlobal.instance.addTweenZRotation (takePhotoButtonContainer, time, 2 * 180f).tag (this).ease (ME.Ease.OutBounce).onComplete ((Transform obj) => {
				if (obj != null) {
					obj.transform.localEulerAngles = Vector3.zero;
				}
			});
			TweenerGlobal.instance.addTweenScaleXY (takePhotoButtonContainer, time, Vector3.zero).tag (this).ease (ME.Ease.OutBounce);
		}
	}

	public void Update ()
	{
		// With no window recorded at init, Escape is never handled.
		if (currentWindow == null)
			return;

		Window topWindow = Windows.GetLastWindow ();
		if (currentWindow != topWindow)
			return;

		// Escape opens a quit confirmation, and its OnYes event quits the application.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			Window window = Windows.Show (Windows.Type.QuitMessage);
			window.RegisterEvent ("OnYes", (Window _) => {
				Main.QuitApplication ();
			});
		}
	}
}
