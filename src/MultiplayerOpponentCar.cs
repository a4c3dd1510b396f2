/*
 * Plays the versus intro before a race. OnInit turns off both cameras, resets racePrepared and
 * registers for player spawn and race end. OnSpawn runs once: it hides the player car, places both
 * cars beside it and borrows the flares camera. It then starts a tween chain that pans the camera
 * and reveals the VS label, blinking backs, captions and scores. OnContinue runs only after
 * OnSpawn and plays the reveal backwards. It hands the game camera back to its own pose and calls
 * PrepareRace to restore the player car and remove the showcase. It then raises OnContinue and
 * hides. All tweens are tagged with this so OnEnd can cancel them.
 */
using System;
using UnityEngine;

public class MultiplayerOpponentCar : WindowModule
{
    public ParticleSystem readyParticles;
    public Camera carsCamera;
    public GameObject backLock;
    public Transform opponentRoot;
    public Transform myRoot;
    public Tweener tweener;
    public UIAlpha vsAlpha;
    public Transform cameraRoot;
    public Transform root;
    public MultiplayerUserScores opponentScores;
    public MultiplayerUserScores myScores;
    public HUDItem vsHud;
	public UISprite opponentBack;
	public UISprite myBack;
	public UILabel opponentCarCaption;
	public UILabel myCarCaption;

    /// <summary>
    /// Flares camera saved by OnSpawn before it is pointed at the cameraRoot camera, and restored
    /// in OnHideStart.
    /// </summary>
    private Camera flaresCamera;
    private Transform playerCarTransform;
    /// <summary>
    /// Set at the end of OnSpawn. It stops OnSpawn from running twice and makes OnContinue do
    /// nothing until the cars exist.
    /// </summary>
    private bool initedEvents;
    /// <summary>
    /// Filled in OnSpawn from the room info of the current race type.
    /// </summary>
    private ServerCommon.PlayerInfo opponent, me;
    /// <summary>
    /// Reset in OnInit. It lets the body of PrepareRace run once per init, even though both
    /// OnHideStart and the end of OnContinue call it.
    /// </summary>
    private bool racePrepared;
    /// <summary>
    /// One-shot guard for OnContinue: once set, later calls return at once.
    /// </summary>
    private bool fired;

    public override string GetName()
    {
        return "OpponentCar";
    }

    public void InitEvents()
    {
        GlobalEvents.OnPlayerCarSpawn.Register(this, OnSpawn);
        RaceController.onEnd += OnEnd;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        GlobalEvents.OnPlayerCarSpawn.Unregister(OnSpawn);
        RaceController.onEnd -= OnEnd;
    }

    /// <summary>
    /// Removing this component's tagged tweens stops pending chain callbacks from moving cameras or
    /// UI after the race has ended.
    /// </summary>
    void OnEnd()
    {
        tweener.removeTweens(this);
        GetWindow().Hide();
    }

    public override bool IsAvailable(object fromObject)
    {
        return IsAvailable();
    }

    //We show window only in this modes:
    public override bool IsAvailable()
    {
        // The window is offered only while a race is starting.
        if (RaceController.IsStarting() == false)
        {
            return false;
        }
        // A mission counts only when its bot is enabled. For example, a Missions race with
        // botInfo.enabled false makes the method return false.
        bool isMission = RaceController.lastRaceType == RaceController.RaceType.Missions && Missions.itemInfo.botInfo.enabled == true;
        return RaceController.lastRaceType == RaceController.RaceType.Multiplayer || RaceController.lastRaceType == RaceController.RaceType.Career || RaceController.lastRaceType == RaceController.RaceType.FreeRide || isMission;
    }

    public override void OnHideStart(Window window)
    {
        FlaresManager.flaresCamera = flaresCamera;

        // After PrepareRace destroys root, Unity compares it equal to null. This branch therefore
        // runs only when the window hides before the intro has finished, and it gives control back
        // to the game camera.
        if (root != null)
        {
            {
                GameStarter game = Main.GetGameInstance();
                game.gameCamera.enabled = true;
                carsCamera.enabled = false;
            }

            PrepareRace();
        }
    }

    public override void OnInit(object fromObject)
    {
        {
            GameStarter game = Main.GetGameInstance();
            // Both cameras start off. carsCamera is turned on by the 0.5 s delay tween in OnSpawn.
            game.gameCamera.enabled = false;
            carsCamera.enabled = false;
        }

        racePrepared = false;
        InitEvents();
    }

    private void PrepareRace()
    {
        if(racePrepared == true)
        {
            return;
        }

        racePrepared = true;

        // Only Career and FreeRide prepare a traffic opponent here. OnSpawn also registers the
        // opponent for Missions.
        if(RaceController.lastRaceType == RaceController.RaceType.Career || RaceController.lastRaceType == RaceController.RaceType.FreeRide)
        {
            TrafficGenerator.PrepareOpponentCar();
        }

        // Show cars
        if (playerCarTransform != null)
        {
            // The player car was hidden in OnSpawn during the showcase.
            playerCarTransform.gameObject.SetActive(true);
        }

        if (root != null)
        {
            // Both showcase cars are parented under root, so destroying it removes them.
            UnityEngine.Object.Destroy(root.gameObject);
        }

    }

    public void OnContinue()
    {
        if (fired == true)
        {
            return;
        }

        // A call before OnSpawn returns without setting fired, so a later call can still run the
        // outro.
        if (initedEvents == false)
        {
            return;
        }

        // Set before any tween starts, so repeated presses cannot stack several outro chains.
        fired = true;

        #region Animations

        //Cars
        tweener.addTween(opponentRoot, 0.4f, Vector3.zero, new Vector3(Screen.width, 0f, 0f)).tag(this).ease(Ease.OutBounce);
        // Each step starts in the previous step's onComplete. The cars slide off, the VS label
        // fades, the backs blink with the captions cleared, and then the camera handoff runs.
        tweener.addTween(myRoot, 0.4f, Vector3.zero, new Vector3(-Screen.width, 0f, 0f)).tag(this).ease(Ease.OutBounce).onComplete(_ =>
        {
			// Value runs from 1 to 0, so scale Lerp(5, 1, value) goes from 1x to 5x. The label
			// grows as it fades out, the reverse of its entry in OnSpawn.
			tweener.addTween(vsAlpha, 0.5f, 1f, 0f).tag(this).ease(Ease.OutBounce).onUpdate((obj, value) =>
			{
                if (obj != null)
                {
					obj.alpha = value;
					obj.transform.localScale = Vector3.Lerp(Vector3.one * 5f, Vector3.one, value);
				}
			}).onComplete(_1 => 
			{
				opponentCarCaption.text = string.Empty;
				// A 0.05 s tween reflected and repeated 5 times makes the back sprite blink.
				tweener.addTween(opponentBack, 0.05f, 0f, 1f).tag(this).reflect().repeat(5).onUpdate((obj, value) =>
				{
                    if (obj != null)
                    {
                        obj.alpha = value;
                    }
                }).onComplete(_2 =>
				{
					myCarCaption.text = string.Empty;
					tweener.addTween(myBack, 0.05f, 0f, 1f).tag(this).reflect().repeat(5).onUpdate((obj2, value) =>
				   {
                       if (obj2 != null)
                       {
                           obj2.alpha = value;
                       }
                   }).onComplete(_3 => 
					{
						GameStarter game = Main.GetGameInstance();

						// The game camera's own gameplay pose and FOV are captured before it is
						// moved onto the showcase pose.
						Vector3 needPos = game.gameCamera.transform.position;
						Quaternion needRot = game.gameCamera.transform.rotation;
						float needFOV = game.gameCamera.fieldOfView;

						// The game camera copies the cameraRoot pose and the carsCamera FOV, so
						// switching cameras shows no jump. The showcase camera is then
						// deactivated.
						game.gameCamera.transform.position = cameraRoot.position;
						game.gameCamera.transform.rotation = cameraRoot.rotation;
						game.gameCamera.fieldOfView = carsCamera.fieldOfView;
						game.gameCamera.enabled = true;
						cameraRoot.gameObject.SetActive(false);

						//Camera look to cars

						float duration = 2f;
						Vector3 startPos = game.gameCamera.transform.position;

						// During the first second (duration * 0.5) the position moves from the
						// showcase spot to the gameplay spot.
						tweener.addTween(game.gameCamera.transform, duration * 0.5f, 0f, 1f).tag(this).onUpdate((obj, value) =>
						{
                            if (obj != null)
                            {
                                obj.position = Vector3.Lerp(startPos, needPos, value);
                            }
                            
						});

						//Camera rotate to cars and FOV
						float startFov = game.gameCamera.fieldOfView;
						float endFov = needFOV;
						var startRot = game.gameCamera.transform.localEulerAngles;
						// At the same time the camera pitches 45 degrees up from its start angles.
						// With an elastic ease, the FOV moves to the gameplay value.
						var endRot = game.gameCamera.transform.localEulerAngles + new Vector3(-45, 0, 0);

						tweener.addTween(game.gameCamera.transform, duration * 0.5f, 0f, 1f).ease(Ease.InOutElastic).tag(this).onUpdate((obj, value) =>
						{
							if (obj != null)
							{
								game.gameCamera.fieldOfView = Mathf.Lerp(startFov, endFov, value);
								obj.localEulerAngles = Vector3.Lerp(startRot, endRot, value);
							}

						}).onComplete(_4 =>
						{
							//Show particles

							Time.timeScale = 1f;
							// The particles are attached to the camera 10 units ahead and turned
							// 180 degrees about Y.
							readyParticles.transform.parent = game.gameCamera.transform;
							readyParticles.transform.localPosition = new Vector3(0f, 0f, 10f);
                            readyParticles.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
							readyParticles.gameObject.SetActive(true);
							readyParticles.Play();

                            // A tween from 0 to 0 changes nothing and serves as a 1 s timer while
                            // the particles play.
                            tweener.addTween(readyParticles, 1f, 0f, 0f).tag(this).onComplete(_5 =>
                            {
                                // Runs while the camera is still tilted away. The showcase cars
                                // are destroyed and the player car shown before the camera turns
                                // back.
                                PrepareRace();

                                //Camera rotate to game

                                var needStartRotation = game.gameCamera.transform.rotation;
                                // Rotates from the tilted rotation back to the gameplay rotation
                                // captured before the handoff.
                                tweener.addTween(game.gameCamera.transform, duration * 0.5f, 0f, 1f).ease(Ease.InOutElastic).tag(this).onUpdate((obj, value) =>
                                {
                                    if (obj != null)
                                    {
                                        obj.rotation = Quaternion.Lerp(needStartRotation, needRot, value);
                                    }

                                }).onComplete(_6 => 
                                {
                                    // Raising OnContinue then hiding leads to OnHideStart. That
                                    // call to PrepareRace returns early because racePrepared is
                                    // already set.
                                    GetWindow().GetEvent("OnContinue").Raise(0);
                                    GetWindow().Hide();
                                });
                            });
						});
					});
				});
			});
		});

        #endregion
    }

    public void OnLoaded()
    {
        // Hands rendering to the showcase camera and turns off the game camera.
        cameraRoot.camera.enabled = true;
        {
            GameStarter game = Main.GetGameInstance();
            game.gameCamera.enabled = false;
        }
    }

    void OnSpawn(Car playerCar)
    {
        // Only the first spawn after OnInit sets up the intro.
        if(initedEvents == true)
        {
            return;
        }

        backLock.SetActive(false);

        // The current flares camera is saved for OnHideStart to restore, then flares use the
        // showcase camera.
        flaresCamera = FlaresManager.flaresCamera;
        FlaresManager.flaresCamera = cameraRoot.camera;

        {
            GameStarter game = Main.GetGameInstance();
            // Copies the gameplay background colour so the backdrop matches when cameras switch.
            cameraRoot.camera.backgroundColor = game.gameCamera.backgroundColor;
        }

        playerCarTransform = playerCar.transform;

        playerCarTransform.gameObject.SetActive(false);

        // For any other race type, opponent and me keep their previous values.
        if(RaceController.lastRaceType == RaceController.RaceType.Multiplayer)
        {
            opponent = Multiplayer.roomInfo.opponent;
            me = Multiplayer.roomInfo.my;
        } 
        else if(RaceController.lastRaceType == RaceController.RaceType.FreeRide)
        {
            opponent = FreeRide.roomInfo.opponent;
            me = FreeRide.roomInfo.my;
        } 
        else if(RaceController.lastRaceType == RaceController.RaceType.Career)
        {
            opponent = Career.roomInfo.opponent;
            me = Career.roomInfo.my;
        } 
		else if (RaceController.lastRaceType == RaceController.RaceType.Missions) {
			opponent = Missions.roomInfo.opponent;
		    me = Missions.roomInfo.my;
		}

		var opponentCar = Cars.CreateInstance(opponent.carId, opponent.vinylId, opponent.colorId, opponent.wheelId, opponent.neonId);
		opponentCar.SetParent(root);

        var myCar = Cars.CreateInstance(me.carId, me.vinylId, me.colorId, me.wheelId, me.neonId);
        myCar.SetParent(root);
        // Root is detached, moved to the player car position and set to unit scale. The cars are
        // then placed 6 units to the right (opponent) and 6 units to the left (me) of that
        // position.
        root.parent = null;
        root.position = playerCarTransform.position;
        root.localScale = Vector3.one;

		opponentCar.transform.position = playerCarTransform.position + Vector3.right * 6f;
		myCar.transform.position = playerCarTransform.position + Vector3.left * 6f;

		opponentCar.transform.localEulerAngles = new Vector3(0, -140, 0);
        myCar.transform.localEulerAngles = new Vector3(0, 140, 0);

		CarsInfo.Item opponentCarInfo = Cars.GetCar(opponent.carId);
		SoundsManager.PlaySound(opponentCarInfo.engineSounds);

        CarsInfo.Item myCarInfo = Cars.GetCar(me.carId);
        SoundsManager.PlaySound(myCarInfo.engineSounds);

        // Animation
		tweener.removeTweens(this);

		//Show cars after half sec
		tweener.addTween(cameraRoot, 0.5f, 0f, 0f).tag(this).onComplete(obj => 
		{
			if (this != null && carsCamera != null)
			{
				carsCamera.enabled = true;
			}
		});

        //Looking to cars
        tweener.addTween(cameraRoot, 5f, 0f, 1f).tag(this).onUpdate((obj, value) =>
        {
            if(obj != null)
            {
                obj.localPosition = Vector3.Lerp(new Vector3(0f, 4f, 0f), new Vector3(0f, 4f, -10f), value);
            }
        });

        //Cars rotating around
        tweener.addTween(cameraRoot, 5f, 0f, 1f).tag(this).reflect().repeat().onUpdate((obj, value) =>
        {
            if(obj != null)
            {
                obj.localEulerAngles = Vector3.Lerp(new Vector3(18, -2, 0), new Vector3(22, 2, 0), value);
            }
            
        });

        // At 4 s the reveal starts. The VS label fades in while its scale Lerp(5, 1, value)
        // shrinks it from 5x to 1x.
        tweener.addTween(cameraRoot, 4, 0f, 1f).tag(this).onComplete(_ =>
        {
			if (this == null || vsAlpha == null)
			{
				return;
			}

			SoundsManager.PlayVSSound();

			tweener.addTween(vsAlpha, 0.5f, 0f, 1f).tag(this).ease(Ease.OutBounce).onUpdate((obj, value) =>
			{
				if (obj != null)
				{
					obj.alpha = value;
					obj.transform.localScale = Vector3.Lerp(Vector3.one * 5f, Vector3.one, value);
				}

			}).onComplete(_1 => 
			{
				tweener.addTween(opponentBack, 0.05f, 0f, 1f).tag(this).reflect().repeat(5).onUpdate((obj, value) =>
				{
                    if (obj != null)
                    {
                        obj.alpha = value;
                    }
                }).onComplete(_2 =>
				{
					// Forces full opacity after blinking, wherever the last blink value ended.
					opponentBack.alpha = 1f;
					opponentCarCaption.text = opponentCarInfo.fullCaption;

					tweener.addTween(myBack, 0.05f, 0f, 1f).tag(this).reflect().repeat(5).onUpdate((obj2, value) =>
				   {
                       if (obj2 != null)
                       {
                           obj2.alpha = value;
                       }
                   }).onComplete(_3 => 
					{
						myBack.alpha = 1f;
						myCarCaption.text = myCarInfo.fullCaption;

						// The panels slide in from one screen width off each side to rest.
						// OnContinue runs the same offsets in reverse.
						tweener.addTween(opponentRoot, 0.4f, new Vector3(Screen.width, 0f, 0f), Vector3.zero).tag(this).ease(Ease.OutBounce);
						tweener.addTween(myRoot, 0.4f, new Vector3(-Screen.width, 0f, 0f), Vector3.zero).tag(this).ease(Ease.OutBounce);

						opponentScores.gameObject.SetActive(true);
						myScores.gameObject.SetActive(true);

						opponentScores.OnInit(opponent, false);
						myScores.OnInit(me, true);

						// backLock was turned off at the start of OnSpawn and is turned back on
						// once the reveal finishes.
						backLock.SetActive(true);
					});
				});
			});
		});

        // The VS HUD follows the opponent car through the showcase camera. The opponent sits 6
        // units right of the player position, so an offset of 6 left plus 5 up puts the label 5
        // units above the player car position, midway between the two cars.
        Window lastWindow = Windows.GetLastWindow();
        vsHud.fixedToObject = opponentCar.transform;
        vsHud.alignToCamera = cameraRoot.camera;
        vsHud.hudCamera = lastWindow.camera;
        vsHud.offset = Vector3.up * 5f + Vector3.left * 6f;

        // From here on OnContinue may run, and further spawns are ignored.
        initedEvents = true;

        //Register opponent as traffic
        if(RaceController.lastRaceType == RaceController.RaceType.Career || RaceController.lastRaceType == RaceController.RaceType.FreeRide || RaceController.lastRaceType == RaceController.RaceType.Missions)
        {
            TrafficGenerator.RegisterOpponentCar(opponentCar);
        }
    }
}
