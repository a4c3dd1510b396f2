/*
 * Shows a car model in the garage and applies colour, wheel, vinyl and neon choices to it. The
 * choices go either to the materials of the CarViewController stored by Init or, after ApplyCopy,
 * to this object's own copy renderers. Race start, restart and player crash events are subscribed
 * in OnEnable and dropped in OnDisable. Those handlers switch between the garage and in-game
 * object roots and projector sets. Each Wheel entry puts brake, tire and wheel models under its
 * root transform and keeps a base rotation that steering rotations start from.
 */
using UnityEngine;

public class CarViewGarage : MonoBehaviourExt
{
	/// <summary>
	/// Set by Init; non-copy colour, vinyl and neon changes and the cloth transitions go through
	/// it, so Init must run before those calls.
	/// </summary>
	private CarViewController carViewController;

	public Car car;
	public GameObject garageProjectors;
	public GameplayProjectors gameplayProjectors;
	public GameObject garageRoot;
	public GameObject gameRoot;
	public ME.Tweener tweener;
	public GameObject vinylContainer;
	public GameObject neonContainer;

	//wheels
	public Wheel[] wheels;

	//VinylCar
	public MeshRenderer vinylCopyRenderer;
	public MeshRenderer colorCopyRenderer;
	public MeshRenderer neonCopyRenderer;
	public MeshRenderer logoCopyRenderer;

	//applyCopy
	public MultiplayerUserCar multiplayerCar;

	/// <summary>
	/// Last item passed to each Set method; an equal item is skipped unless forced, and OnStartRace
	/// reads currentNeonItem to set the gameplay projectors.
	/// </summary>
	private ColorsInfo.Item currentColorItem;
	private WheelsInfo.Item currentWheelItem;
	private VinylsInfo.Item currentVinylItem;
	private NeonsInfo.Item currentNeonItem;
	/// <summary>
	/// Picks where the Set methods write: false after Init (controller materials), true after
	/// ApplyCopy (copy renderers).
	/// </summary>
	private bool applyToCopy = false;

	void OnEnable()
	{
		GlobalEvents.OnPlayerCarCrash.Register(this, OnGameCarCrash);
		RaceController.onRestart += OnRestartRace;
		RaceController.onStartShow += OnStartRace;
	}

	void OnDisable()
	{
		GlobalEvents.OnPlayerCarCrash.Unregister(OnGameCarCrash);
		RaceController.onRestart -= OnRestartRace;
		RaceController.onStartShow -= OnStartRace;
	}

	/// <summary>
	/// Every Set call passes init=true, so wheels and vinyl change at once without the cloth
	/// transition. They are not forced, so an item equal to the stored one is skipped.
	/// </summary>
	public void Init(CarViewController carViewController, ColorsInfo.Item colorInfo, WheelsInfo.Item wheelInfo, VinylsInfo.Item vinylInfo, NeonsInfo.Item neonInfo)
	{
		this.applyToCopy = false;

		if(this.gameplayProjectors != null)
		{
			this.gameplayProjectors.Hide();
		}

		if(this.garageProjectors != null)
		{
			this.garageProjectors.SetActive(true);
		}

		this.carViewController = carViewController;
		// Brake and tire copies are placed under each wheel root before SetWheels adds the wheel
		// model to the same root.
		foreach(var wheel in this.wheels)
		{
			wheel.Init(Cars.GetBrakesSource(), Cars.GetTiresSource());
		}
		SetColor(colorInfo, true);
		SetWheels(wheelInfo, true);
		SetVinyl(vinylInfo, true);
		SetNeon(neonInfo, true);

		{
			if(this.garageRoot != null)
			{
				this.garageRoot.SetActive(true);
			}
			
			if(this.gameRoot != null)
			{
				this.gameRoot.SetActive(false);
			}
		}
	}

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

	/// <summary>
	/// applyToCopy is set first because every Set method reads it. Vinyl, colour and neon are
	/// looked up by id and all Set calls are forced, so they apply even if the stored item is
	/// unchanged. gameRoot and garageRoot must be assigned here, since they are used without null
	/// checks.
	/// </summary>
	public void ApplyCopy(int carId, int vinylId, int colorId, WheelsInfo.Item wheelItem, int neonId)
	{
		this.applyToCopy = true;

		if(this.gameplayProjectors != null)
		{
			this.gameplayProjectors.Hide();
		}

		if(this.garageProjectors != null)
		{
			this.garageProjectors.SetActive(true);
		}

		this.gameRoot.SetActive(false);
		this.garageRoot.SetActive(true);

		foreach(var wheel in this.wheels)
		{
			wheel.Init(Cars.GetBrakesSource(), Cars.GetTiresSource());
		}

		SetWheels(wheelItem, true, true);

		//set vinyl
		VinylsInfo.Item vinylInfo = Vinyls.GetItem(vinylId);
		SetVinyl(vinylInfo, true, true);

		//set color
		ColorsInfo.Item colorInfo = Colors.GetItem(colorId);
		SetColor(colorInfo, true, true);

		NeonsInfo.Item neon = Neons.GetItem(neonId);
		SetNeon(neon, true, true);

		CarsInfo.Item carInfo = Cars.GetCar(carId);
		
		var diff = carInfo.GetDiffuseTexture();
		var ao = carInfo.GetAOTexture();
		// The diffuse texture goes on every copy material whose name does not contain "Glass",
		// while the AO texture in the next loop goes on all of them, glass included.
		foreach(var material in this.colorCopyRenderer.materials)
		{
			if (material.name.Contains("Glass"))
				continue;

			material.mainTexture = diff;
		}
		
		
		foreach(var material in this.colorCopyRenderer.materials)
		{
			material.SetTexture("_AOTex", ao);
		}
		
		//logo
		this.logoCopyRenderer.material.mainTexture = diff;
	}

	/// <summary>
	/// A null item is still stored, so a later non-null item is not taken for a repeat, but nothing
	/// is applied. In copy mode only a material whose name contains "Body" is coloured (the last
	/// match wins), with no tweener. Otherwise the controller's body material gets the colour along
	/// with this tweener.
	/// </summary>
	public void SetColor(ColorsInfo.Item colorItem, bool init = false, bool forced = false)
	{
		if(this.currentColorItem == colorItem && !forced)
			return;

		this.currentColorItem = colorItem;

		if(colorItem == null)
			return;

		if(applyToCopy)
		{
			Material bodyRef = null;
			int index = 0;
			foreach(var material in this.colorCopyRenderer.materials)
			{
				this.colorCopyRenderer.materials[index] = material;
				if(material.name.Contains("Body"))
					bodyRef = material;
				index++;
			}

			if(bodyRef != null)
				colorItem.ApplyToMaterial(bodyRef, null);
		}
		else
		{
			colorItem.ApplyToMaterial(carViewController.GetMaterialBody(), this.tweener);
		}
	}

	/// <summary>
	/// The callback reads currentWheelItem when it runs, so if a newer SetWheels call lands before
	/// a delayed ShowCloth callback fires, the newer item is the one used. With init the wheels
	/// swap at once; otherwise the controller's ShowCloth(1f, callback) runs the swap.
	/// </summary>
	public void SetWheels(WheelsInfo.Item wheelItem, bool init = false, bool forced = false)
	{
		if(this.currentWheelItem == wheelItem && !forced)
			return;

		this.currentWheelItem = wheelItem;

		if(wheelItem == null)
			return;
		
		System.Action callback = ()=>
		{
			foreach(var wheel in this.wheels)
			{
				wheel.ChangeWheelTo(this.currentWheelItem);
			}
		};
		
		if(init)
			callback();
		else
			carViewController.ShowCloth(1f, callback);
	}

	/// <summary>
	/// A null item still reaches the callback, which hides vinylContainer for null or id 0. With no
	/// vinylContainer the item is stored and nothing else happens.
	/// </summary>
	public void SetVinyl(VinylsInfo.Item vinylItem, bool init = false, bool forced = false)
	{
		if(this.currentVinylItem == vinylItem && !forced)
			return;

		this.currentVinylItem = vinylItem;

		if(vinylContainer == null)
			return;

		System.Action callback = ()=>
		{
			if(currentVinylItem == null || currentVinylItem.id == 0)
			{
				vinylContainer.SetActive(false);
			}
			else
			{
				if(applyToCopy)
				{
					this.vinylCopyRenderer.material.mainTexture = currentVinylItem.GetTexture();
				}
				else
				{
					carViewController.SetMaterialVinylTexture(currentVinylItem.GetTexture());
				}
				
				vinylContainer.SetActive(true);
			}
		};
		
		if(init)
			callback();
		else
			carViewController.ShowCloth(1f, callback);
	}

	/// <summary>
	/// Neon changes apply at once, with no cloth transition. Null or id 0 switches the projectors
	/// and container off. In copy mode the copy renderer gets the colour directly. Otherwise the
	/// controller's neon colour is tweened from its current value to the target over 0.5 s; a tween
	/// value of 0.5 gives the midpoint colour.
	/// </summary>
	public void SetNeon(NeonsInfo.Item neonItem, bool init = false, bool forced = false)
	{
		if(this.currentNeonItem == neonItem && !forced)
			return;

		this.currentNeonItem = neonItem;

		if(neonContainer == null)
			return;

		if(neonItem == null || neonItem.id == 0)
		{
			if(this.gameplayProjectors != null)
			{
				this.gameplayProjectors.Init(false);
			}
			neonContainer.SetActive(false);
		}
		else
		{
			neonContainer.SetActive(true);

			var targetColor = neonItem.color;
			if(applyToCopy)
			{
				this.neonCopyRenderer.material.color = neonItem.color;

				if(this.gameplayProjectors != null)
				{
					this.gameplayProjectors.Init(true, targetColor);
				}
			}
			else
			{
				float animateDuration = 0.5f;
				var fromColor = carViewController.GetMaterialNeonColor();
				
				if(this.gameplayProjectors != null)
				{
					this.gameplayProjectors.Init(true, targetColor);
				}

				this.tweener.addTween(this, animateDuration, 0f, 1f)
					.tag(this)
						.onUpdate( (obj, value)=>
							{
								carViewController.SetMaterialNeonColor(Color.Lerp(fromColor, targetColor, value));
							} );
			}
		}
	}

	/// <summary>
	/// Neon counts as on only for an id above 0; otherwise the projectors get state false with
	/// white. The gameplay projectors are then shown and the garage ones turned off.
	/// </summary>
	private void OnStartRace()
	{
		bool neonState = false;
		Color neonColor = Color.white;
		if(this.currentNeonItem != null && this.currentNeonItem.id > 0)
		{
			neonState = true;
			neonColor = this.currentNeonItem.color;
		}

		if(this.gameplayProjectors != null)
		{
			this.gameplayProjectors.Init(neonState, neonColor);
			this.gameplayProjectors.Show();
		}
		if(this.garageProjectors != null)
		{
			this.garageProjectors.SetActive(false);
		}
	}

	/// <summary>
	/// Runs the start steps, then also swaps the visible root from garage to game.
	/// </summary>
	private void OnRestartRace()
	{
		this.OnStartRace();
		
		if(this.garageRoot != null)
		{
			this.garageRoot.SetActive(false);
		}
		
		if(this.gameRoot != null)
		{
			this.gameRoot.SetActive(true);
		}
	}

	/// <summary>
	/// Returns to the garage root; projectors are left as they were.
	/// </summary>
	private void OnGameCarCrash(Car playerCar)
	{
		if(this.garageRoot != null)
		{
			this.garageRoot.SetActive(true);
		}
		
		if(this.gameRoot != null)
		{
			this.gameRoot.SetActive(false);
		}
	}

	/// <summary>
	/// After the restart steps, Deinit destroys each brake copy and puts each root back to its
	/// stored base rotation.
	/// </summary>
	public void SetupCarForGame()
	{
		this.OnRestartRace();

		foreach(var wheel in this.wheels)
		{
			wheel.Deinit();
		}
	}

	public void SetFrontWheelsRotation(Quaternion angles)
	{
		foreach(var wheel in this.wheels)
		{
			if(wheel.IsFront())
				wheel.SetRotation(angles);
		}
	}

	public void SetBackWheelsRotation(Quaternion angles)
	{
		foreach(var wheel in this.wheels)
		{
			if(!wheel.IsFront())
				wheel.SetRotation(angles);
		}
	}

	[System.Serializable]
	public class Wheel
	{
		public Transform root; //wheel container
		/// <summary>
		/// Marks a front wheel; IsFront reads it to split steering between front and back.
		/// </summary>
		public bool forward;
		public bool leftSide;

		public GameObject currentWheel; //copy for current car
		public GameObject currentBrake; //copy for current car
		public GameObject currentTire; //copy for current car

		/// <summary>
		/// Euler angles captured in Init after the base yaw and before the display pose;
		/// SetRotation, Deinit and ChangeWheelTo start from it.
		/// </summary>
		public Vector3 rootRotation;

		public bool IsFront()
		{
			return this.forward;
		}

		/// <summary>
		/// The base yaw is 180 for right-side wheels and 0 for left. The display pose then starts
		/// from zero again: left rear gets pitch 238, right front gets pitch 238 and yaw 180, and
		/// right rear gets yaw 180. Front left matches none of the cases and stays at zero in both
		/// passes.
		/// </summary>
		public void Init(GameObject brakeSource, GameObject tireSource)
		{
			//add brakes
			if(brakeSource != null)
			{
				this.currentBrake = GameObject.Instantiate(brakeSource) as GameObject;
				this.currentBrake.transform.parent = this.root;
				this.currentBrake.transform.localPosition = Vector3.zero;
				this.currentBrake.transform.localRotation = Quaternion.identity;
				this.currentBrake.transform.localScale = Vector3.one;
			}

			//add tires
			if(tireSource != null)
			{
				this.currentTire = GameObject.Instantiate(tireSource) as GameObject;
				this.currentTire.transform.parent = this.root;
				this.currentTire.transform.localPosition = Vector3.zero;
				this.currentTire.transform.localRotation = Quaternion.identity;
				this.currentTire.transform.localScale = Vector3.one;
			}

			//base rotation
			this.root.localEulerAngles = Vector3.zero;	
			if(!forward && leftSide) //0
				root.Rotate(0, 0, 0f);
			if(forward && !leftSide) //180
				root.Rotate(0, 180, 0f);
			if(!forward && !leftSide) //180
				root.Rotate(0, 180, 0f);
			
			this.rootRotation = this.root.localEulerAngles;
			
			//rotate by default
			this.root.localEulerAngles = Vector3.zero;
			if(!forward && leftSide) //238
				root.Rotate(238, 0, 0f);
			if(forward && !leftSide)
				root.Rotate(238, 180, 0f);
			if(!forward && !leftSide) //0
				root.Rotate(0, 180, 0f);
		}

		public void Deinit()
		{
			if(this.currentBrake != null)
			{
				GameObject.Destroy(this.currentBrake);
			}
			this.root.localEulerAngles = this.rootRotation;
		}

		public void ChangeWheelTo(WheelsInfo.Item wheelItem)
		{
			ChangeWheelTo_INTERNAL(wheelItem.model);
		}

		/// <summary>
		/// The old model is destroyed immediately so it does not exist alongside the new one this
		/// frame. For front wheels the root is set to rootRotation plus 30 degrees of yaw,
		/// replacing the Init display pose; rear wheels keep their current rotation.
		/// </summary>
		private void ChangeWheelTo_INTERNAL(GameObject newModel)
		{
			if(currentWheel != null)
			{
				currentWheel.SetActive(false);
				GameObject.DestroyImmediate(currentWheel);
			}

			currentWheel = GameObject.Instantiate(newModel) as GameObject; //актуальный

			currentWheel.transform.parent = root;
			currentWheel.transform.localPosition = Vector3.zero;
			currentWheel.transform.localRotation = Quaternion.identity;
			currentWheel.transform.localScale = Vector3.one;

			if(forward)
			{
				this.root.localRotation = Quaternion.Euler(this.rootRotation.x, this.rootRotation.y + 30f, this.rootRotation.z);
			}
		}

		/// <summary>
		/// Resets to the base rotation first, so calls do not add up. Left wheels take angles as
		/// given and right wheels take the inverse.
		/// </summary>
		public void SetRotation(Quaternion angles)
		{
			this.root.localEulerAngles = this.rootRotation;
			
			if(this.leftSide)
			{
				this.root.localRotation = this.root.localRotation * angles;
			}
			else
			{
				this.root.localRotation = this.root.localRotation * Quaternion.Inverse(angles);
			}
		}

		/// <summary>
		/// Unlike SetRotation, this adds onto the current rotation with no reset.
		/// </summary>
		public void Rotate(Quaternion angle)
		{
			this.root.localRotation = this.root.localRotation * angle;
		}
	}
}
