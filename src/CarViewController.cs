/*
 * Runs the garage car showcase. It keeps one car model at a time on a spinning podium and applies
 * the player's saved or previewed color, wheels, vinyl and neon to it. For cars that are not
 * bought, it shows a locked panel with their price or level requirement. ShowCar is the central
 * path: it resolves the car's index, swaps the model through LoadView, reapplies stored
 * customizations through Revert, and updates the highlights and the locked panel. CheckStart gates
 * leaving the garage by opening a buy window for the first unpaid car or previewed part. Purchases
 * pass from UnlockCar or BuyCar into their _INTERNAL variants, which spend currency, record the
 * car and show it again. Init must run first because it fills the car list that every other method
 * indexes.
 */
using UnityEngine;
using ME;

public class CarViewController : MonoBehaviourExt
{
    /// <summary>
    /// Camera Euler angles: Init snaps the camera to the start angle, OnShowWindow tweens from
    /// start to end, and OnHideWindow tweens back.
    /// </summary>
    public Vector3 startCameraView = new Vector3(-90, 0,0);
    public Vector3 endCameraView = new Vector3(20, 0,0);

    [HideInInspector]
    public ItemInfoWindowModule infoWindow;

    public ParticleSystem[] highlights;
    public GameObject uiContainer;

    /// <summary>
    /// Filled by Init from Cars.GetItems; count caches its length for GetIndexByCar, and
    /// currentIndex stays -1 until the first ShowCar, which then passes null as the previous item.
    /// </summary>
    private CarsInfo.Item[] items;
    private int count;
    private int currentIndex = -1;

    /// <summary>
    /// Seconds for one full podium revolution in the repeating tween started by Init.
    /// </summary>
    private float rotateDuration = 10f;

    public FireWork fireWork;

    private System.Action onChangeItem;

    public InteractiveCloth hidingClothSource;
    private InteractiveCloth hidingCloth;

    public Material colorMaterial;
    public Material vinylMaterial;
    public Material neonMaterial;

    public ParticleSystem logoParticle;
    public Material logoMaterial;

    /// <summary>
    /// Used by the non-forced ShowCar path, which slides the container to the end position, swaps
    /// the car, then slides it back to the start position.
    /// </summary>
    public Vector3 startPodiumPosition;
    public Vector3 endPodiumPosition;

    public UIRoot uiRoot;
    public GridCarBonuses carBonuses;

    public CarViewParameters carViewParameters;
    public ME.Tweener tweener;

    public UIAlpha lockedAlpha;
    public GameObject lockedContainer;
    public GameObject lockedNeedUnlockContainer;
    public GameObject lockedNeedSpecialItemBuyContainer;
    public GameObject lockedBuyContainer;
    public GameObject lockedBuyButtonContainer;

    public UISprite costIcon;
    public UILabel cost;
    public UILabel costGold;

    public UILabel[] carCaptions;

    public UILabel levelCaption;

    public Transform carsContainer;

    /// <summary>
    /// Clearing the static view reference first means the first LoadView has nothing to destroy.
    /// The car list must be loaded before ShowCar, which indexes it.
    /// </summary>
    public void Init(System.Action onChangeItem)
    {
        this.onChangeItem = onChangeItem;

        currentCarView = null;

        uiRoot.Reposition();

        this.items = Cars.GetItems();
        this.count = this.items.Length;

        cameraView.transform.localEulerAngles = startCameraView;

        InitFlares();
        GlassController.ResetGlass();
        PreloadCars();

        int id = UserData.GetCurrentCar();
        // A stored id of 0 means no car is selected, so car 1 is shown instead.
        if(id == 0)
            id = 1;
        // forcedCamera is true here, so the first car appears immediately without the podium
        // slide.
        this.ShowCar(id, true, true);

        // Removing the tag first keeps a repeated Init from stacking a second rotation tween on
        // the container.
        tweener.removeTweens("podiumRotation");
        tweener
            .addTween(carsContainer, rotateDuration, 0, 1)
            .onUpdate((obj, value) =>
            {
                if (obj != null)
                {
                    // Maps progress 0..1 to yaw 0..360; for example, 2.5 s into a 10 s cycle the
                    // value is 0.25 and the container faces 90 degrees.
                    obj.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0, 360, 0), value);
                }
            })
            .repeat()
            .tag("podiumRotation");
    }

    public Camera cameraView;

    /// <summary>
    /// Returns true only when the current car and every previewed part are owned. Otherwise it
    /// opens one window for the first missing item, checking car, wheels, vinyls, neons and colors
    /// in that order, returns false, and reports the outcome through the callbacks.
    /// </summary>
    public bool CheckStart(System.Action onSuccess, System.Action onFailed)
    {
        int carId = UserData.GetCurrentCar();

        if (!Cars.IsBought(carId))
        {
            WindowsExt.ShowCarBuyWindow(carId, 
            () => {
                // The confirm path unlocks a car that is still locked, which also grants it for
                // free, and otherwise buys it with currency.
                if (!UserData.IsCarUnlocked(carId))
                {
                    this.UnlockCar();
                } else
                {
                    this.BuyCar();
                }
                if(onSuccess != null) onSuccess();
            },
            () => {
                // When the player declines, the view returns to the last car they own.
                this.ShowCar(CarViewController.GetLastBoughtCar(), true, true);
                if (onFailed != null) onFailed();
            });

            return false;
        }

        // A selectedId above 0 means a part is being previewed; Revert resets every grid to 0.
        if (GridWheels.selectedId > 0 && !Wheels.IsBought(carId, GridWheels.selectedId))
        {
            WindowsExt.ShowItemInfoWindow(GridWheels.selectedItem.info, (bool buyForShare) =>
            {
                // After a successful purchase the part is stored as this car's selection and its
                // grid item is clicked again; the failure callback does nothing.
                Wheels.Buy(buyForShare, carId, GridWheels.selectedItem.info, () =>
                {
                    UserData.SetWheelSelected(carId, GridWheels.selectedItem.info.id);
                    GridWheels.selectedItem.RaiseClick();
                    if (onSuccess != null) onSuccess();
                }, () => { });
            },
            () =>
            {
                // When the player declines, the item's click is raised again before onFailed is
                // called.
                GridWheels.selectedItem.RaiseClick();
                if (onFailed != null) onFailed();
            });

            return false;
        }
        // Same pattern as the wheels check, applied to vinyls.
        if (GridVinyls.selectedId > 0 && !Vinyls.IsBought(carId, GridVinyls.selectedId))
        {
            WindowsExt.ShowItemInfoWindow(GridVinyls.selectedItem.info, (bool buyForShare) =>
            {
                Vinyls.Buy(buyForShare, carId, GridVinyls.selectedItem.info, () =>
                {
                    UserData.SetVinylSelected(carId, GridVinyls.selectedItem.info.id);
                    GridVinyls.selectedItem.RaiseClick();
                    if (onSuccess != null) onSuccess();
                }, () => { });
            },
            () =>
            {
                GridVinyls.selectedItem.RaiseClick();
                if (onFailed != null) onFailed();
            });

            return false;
        }

        // Same pattern, applied to neons.
        if (GridNeons.selectedId > 0 && !Neons.IsBought(carId, GridNeons.selectedId))
        {
            WindowsExt.ShowItemInfoWindow(GridNeons.selectedItem.info, (bool buyForShare) =>
            {
                Neons.Buy(buyForShare, carId, GridNeons.selectedItem.info, () =>
                {
                    UserData.SetNeonSelected(carId, GridNeons.selectedItem.info.id);
                    GridNeons.selectedItem.RaiseClick();
                    if (onSuccess != null) onSuccess();
                }, () => { });
            },
            () =>
            {
                GridNeons.selectedItem.RaiseClick();
                if (onFailed != null) onFailed();
            });

            return false;
        }

        // Same pattern, applied to paint colors.
        if (GridColors.selectedId > 0 && !Colors.IsBought(carId, GridColors.selectedId))
        {
            WindowsExt.ShowItemInfoWindow(GridColors.selectedItem.info, (bool buyForShare) =>
            {
                Colors.Buy(buyForShare, carId, GridColors.selectedItem.info, () =>
                {
                    Debug.Log("SET COLOR");
                    UserData.SetColorSelected(carId, GridColors.selectedItem.info.id);
                    GridColors.selectedItem.RaiseClick();
                    if (onSuccess != null) onSuccess();
                }, () => { });
            },
            () =>
            {
                GridColors.selectedItem.RaiseClick();
                if (onFailed != null) onFailed();
            });

            return false;
        }

        return true;
    }

    public void OnSelectItem()
    {
        if (this.onChangeItem != null)
        {
            this.onChangeItem();
        }
    }

    public void InitFlares()
    {
        // Hands the garage camera to the flares system.
        FlaresManager.flaresCamera = cameraView;
    }

    public void ShowInfo()
    {
        // Relies on ShowCar having set currentIndex; before the first ShowCar the index is -1.
        WindowsExt.ShowCarInfo(items[currentIndex].id);
    }

    /// <summary>
    /// Resolves the color from the car's saved color, then from its default color, and falls back
    /// to blue if neither item exists.
    /// </summary>
    public void ShowHighlights(CarsInfo.Item car)
    {
        Color color = Color.blue;
        int defColorId = UserData.GetColorSelected(car.id);
        ColorsInfo.Item colorItem = Colors.GetItem(defColorId);
        if (colorItem == null)
        {
            colorItem = Colors.GetItem(car.defaultColorId);
        }
        if (colorItem != null)
        {
            color = colorItem.color;
        }

        this.ShowHighlights(color);
    }

    private void ShowHighlights(Color color)
    {
        tweener.removeTweens("particlesColor");

        // A particle system is cleared and restarted only when its color changes, so choosing the
        // same color again leaves running effects untouched.
        foreach (var highlight in highlights)
        {
            if(highlight.startColor != color)
            {
                highlight.Clear();
                highlight.startColor = color;
                highlight.Play();
            }
        }
    }

    public void ShowCloth(float timeout, System.Action onAction)
    {
        // Runs the callback right away; timeout is not used.
        onAction();
    }

    /// <summary>
    /// The callback runs first. If a cloth exists, it rises 15 units with an elastic ease over
    /// timeout and is destroyed when the tween ends. The field is cleared at once, so a second call
    /// only runs the callback.
    /// </summary>
    public void HideCloth(float timeout, System.Action onAction)
    {
        if (onAction != null) onAction();
        if (hidingCloth == null) return;
        tweener.addTween(hidingCloth.transform, timeout, new Vector3(0f, 0f, 0f), Vector3.up * 15f).ease(Ease.InOutElastic).tag(hidingCloth).onComplete((obj) => { if(obj != null)Destroy(obj.gameObject); });
        hidingCloth = null;
    }

    public static int GetLastBoughtCar()
    {
        return CarViewController.lastBoughtCar;
    }

    /// <summary>
    /// Set by ShowCar whenever the shown car is bought; the first ShowCar raises it from 0 to 1.
    /// </summary>
    private static int lastBoughtCar;

    /// <summary>
    /// Static, so GetCurrentCarView can reach the model shown on the podium without an instance.
    /// </summary>
    private static CarViewGarage currentCarView = null;

    public static CarViewGarage GetCurrentCarView()
    {
        return CarViewController.currentCarView;
    }

    public void OnHideWindow()
    {
        this.tweener.removeTweens("cameraView");
        // Half-second return to the start angle; removing the "cameraView" tag first stops an
        // opposing show tween.
        this.tweener.addTween(cameraView.transform, 0.5f, Quaternion.Euler(this.endCameraView), Quaternion.Euler(this.startCameraView)).tag("cameraView");
    }

    public void OnShowWindow()
    {
        this.tweener.removeTweens("cameraView");
        this.tweener.addTween(cameraView.transform, 0.5f, Quaternion.Euler(this.startCameraView), Quaternion.Euler(this.endCameraView)).tag("cameraView");
    }

    public void UnlockCarQuestion()
    {
        CarsInfo.Item carInfo = items[currentIndex];
        // Fills the localized question with the car's gold unlock cost.
        WindowsExt.ShowQuestion(string.Format(Localization.Localize("CarShop.UnlockCar.Question.Label"), carInfo.unlockCostGold), () =>
        {
            this.UnlockCar();
        }, null);
    }

    public void UnlockCar()
    {
        CarsInfo.Item carInfo = items[currentIndex];

        // Unlocking costs gold only; the cash part is 0.
        Cost carCost = new Cost(0, carInfo.unlockCostGold);
        if (UserData.CanSpend(carCost))
        {
            UnlockCar_INTERNAL();
        }
        else
        {
            // The shop receives the cost that Cost.GetDeltaCostBetween returns for the current
            // balance against the unlock price; unlocking resumes if the shop completes.
            WindowsExt.ShowShop(Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), carCost), () =>
            {
                this.UnlockCar_INTERNAL();
            }, null);
        }
    }

    private void UnlockCar_INTERNAL()
    {
        // Checks the unlock state again because this may run later from the shop callback. It
        // takes the id from UserData but the price from currentIndex, so both must point to the
        // same car.
        int carId = UserData.GetCurrentCar();
        bool carUnlocked = UserData.IsCarUnlocked(carId);
        CarsInfo.Item carInfo = items[currentIndex];
        Cost carCost = new Cost(0, carInfo.unlockCostGold);
        if (!carUnlocked && UserData.Spend(carCost))
        {
            UserData.UnlockCar(carId);
            // free is true, so unlocking also grants the car without spending its purchase price.
            this.BuyCar_INTERNAL(true);
        }
        
    }

    public void BuyCar()
    {
        int carId = UserData.GetCurrentCar();

        // Special-item cars are sold through the shop's special item; the car is shown again when
        // that purchase completes.
        if (Shop.IsSpecialItemCarId(carId))
        {
            WindowsExt.ShowShop(Shop.GetSpecialItemFromCarId(carId), () =>
            {
                ShowCar(carId);
            }, null);
            return;
        }

        CarsInfo.Item carInfo = items[currentIndex];
        bool carBought = Cars.IsBought(carInfo);
        bool carUnlocked = UserData.IsCarUnlocked(carId);

        // Locked cars cannot be bought here, and owned cars skip the block below.
        if (!carUnlocked)
            return;

        if (!carBought)
        {
            if (UserData.CanSpend(carInfo.cost))
            {
                BuyCar_INTERNAL();
            }
            else
            {
                var cost = Cost.GetDeltaCostBetween(new Cost(UserData.GetCash(), UserData.GetGold()), carInfo.cost);
                WindowsExt.ShowShop(cost, () =>
                {
                    this.BuyCar_INTERNAL();
                }, null);
            }
        }
    }
        
    private void BuyCar_INTERNAL(bool free = false)
    {
        int carId = UserData.GetCurrentCar();

        // Items hidden from the list are never purchased through this path.
        if(items[currentIndex].hideInList == true)
        {
            return;
        }
        // Unless free, nothing is recorded when spending fails.
        if (free || UserData.Spend(items[currentIndex].cost))
        {
            Cars.PurchaseCar(carId, true, false);
            // Shown again with forcedEvent but without forcedCamera, so the podium slide plays
            // before the fireworks appear.
            ShowCar(carId, true);
            fireWork.Play(() =>
            {
            });
        }
    }

    /// <summary>
    /// Each setter forwards to the current model, passing false as its second argument, and does
    /// nothing when no model is loaded.
    /// </summary>
    public void SetNeon(NeonsInfo.Item neonItem, bool forced = false)
    {
        if (CarViewController.currentCarView != null)
        {
            CarViewController.currentCarView.SetNeon(neonItem, false, forced);
        }
    }

    public void SetVinyl(VinylsInfo.Item vinylItem, bool forced = false)
    {
        if (CarViewController.currentCarView != null)
        {
            CarViewController.currentCarView.SetVinyl(vinylItem, false, forced);
        }
    }

    public void SetColor(ColorsInfo.Item colorItem, bool forced = false)
    {
        if (CarViewController.currentCarView != null)
        {
            CarViewController.currentCarView.SetColor(colorItem, false, forced);
        }
        // colorItem is dereferenced even when no model exists, so it must not be null.
        ShowHighlights(colorItem.color);
    }

    public void SetWheels(WheelsInfo.Item wheelItem, bool forced = false)
    {
        if (CarViewController.currentCarView != null)
        {
            CarViewController.currentCarView.SetWheels(wheelItem, false, forced);
        }
    }

    /// <summary>
    /// These materials are assets shared by any renderer that uses them, so the changes apply to
    /// all of those renderers.
    /// </summary>
    public void SetMaterialVinylTexture(Texture2D texture)
    {
        vinylMaterial.mainTexture = texture;
    }

    public Material GetMaterialBody()
    {
        return colorMaterial;
    }

    public void SetMaterialNeonColor(Color color)
    {
        neonMaterial.color = color;
    }

    public Color GetMaterialNeonColor()
    {
        return neonMaterial.color;
    }

    private void PreloadCars()
    {
    }

    /// <summary>
    /// An id of 0 means the player saved no choice for this car. Color, wheels and vinyl then fall
    /// back to the car's defaults, while neon falls back to null, meaning no neon.
    /// </summary>
    private void ApplyCarInfo(CarsInfo.Item carInfo, out ColorsInfo.Item color, out WheelsInfo.Item wheel, out VinylsInfo.Item vinyl, out NeonsInfo.Item neon)
    {
        int colorId = UserData.GetColorSelected(carInfo.id);
        if (colorId == 0)
        {
            color = Colors.GetItem(carInfo.defaultColorId);
        } else
        {
            color = Colors.GetItem(colorId);
        }

        int wheelId = UserData.GetWheelSelected(carInfo.id);
        if (wheelId == 0)
        {
            wheel = carInfo.defaultWheel;
        } else
        {
            wheel = Wheels.GetItem(wheelId);
        }

        int vinylId = UserData.GetVinylSelected(carInfo.id);
        if (vinylId == 0)
        {
            vinyl = Vinyls.GetItem(carInfo.defaultVinylId);
        } else
        {
            vinyl = Vinyls.GetItem(vinylId);
        }
        
        int neonId = UserData.GetNeonSelected(carInfo.id);
        if (neonId == 0)
        {
            neon = null;
        } else
        {
            neon = Neons.GetItem(neonId);
        }
    }

    /// <summary>
    /// Discards previews: it hides the info window, zeros every grid selection so CheckStart finds
    /// nothing to buy, and reapplies the saved setup with forced set to true.
    /// </summary>
    public void Revert(bool forced = false)
    {
        if(infoWindow != null)
        {
            infoWindow.Hide();
        }

        int carId = UserData.GetCurrentCar();
        CarsInfo.Item carInfo = Cars.GetCar(carId);

        GridWheels.selectedId =
        GridVinyls.selectedId =
        GridNeons.selectedId =
        GridColors.selectedId = 0;

        ColorsInfo.Item color = null;
        WheelsInfo.Item wheel = null;
        VinylsInfo.Item vinyl = null;
        NeonsInfo.Item neon = null;
        ApplyCarInfo(carInfo, out color, out wheel, out vinyl, out neon);

        this.SetColor(color, true);
        this.SetWheels(wheel, true);
        this.SetVinyl(vinyl, true);
        this.SetNeon(neon, true);
    }

    public void OnLocalize()
    {
        // Shows the current car again without forcedCamera, so the podium slide plays and the
        // captions are rebuilt with the new language.
        ShowCar(UserData.GetCurrentCar());
    }

    private void ShowCurrentCar()
    {
        // Requires currentCarView to have been assigned by LoadView.
        currentCarView.Show();
    }
    
    /// <summary>
    /// Destroys the previous model, releases the previous item, and instantiates the new prefab
    /// under the rotating container. The name is padded to four digits, so id 7 becomes "Car0007",
    /// and the model starts with the saved customizations. The caller stores the result in the
    /// static field.
    /// </summary>
    private CarViewGarage LoadView(CarsInfo.Item currentItem, CarsInfo.Item prevItem)
    {
        CarViewGarage carView = currentCarView;

        if (carView != null)
        {
            Destroy(carView.gameObject);
        }

        if(prevItem != null)
        {
            prevItem.Release();
        }

        CarViewGarage currentCar;

        currentCar = Instantiate(currentItem.GetCarView());
        currentCar.SetParent(carsContainer, ParentType.ResetLocalEuler);
        currentCar.name = "Car" + currentItem.id.ToString("0000");
                
        ColorsInfo.Item color;
        WheelsInfo.Item wheel;
        VinylsInfo.Item vinyl;
        NeonsInfo.Item neon;
        this.ApplyCarInfo(currentItem, out color, out wheel, out vinyl, out neon);

        currentCar.Init(this, color, wheel, vinyl, neon);

        return currentCar;
    }

    /// <summary>
    /// With forcedCamera the model swaps at once; otherwise the swap waits for the podium slide.
    /// The locked panel and highlights update immediately in both cases.
    /// </summary>
    public void ShowCar(int carId, bool forcedEvent = false, bool forcedCamera = false)
    {

        if(lastBoughtCar == 0)
        {
            lastBoughtCar = 1;
        }

        // The previous item is read before currentIndex is overwritten so LoadView can release it.
        CarsInfo.Item prevItem = currentIndex >= 0 ? items[currentIndex] : null;
        currentIndex = GetIndexByCar(carId);
        CarsInfo.Item currentItem = items[currentIndex];

        this.logoParticle.Stop();
        

        if (forcedCamera)
        {
            CarViewController.currentCarView = this.LoadView(currentItem, prevItem);
            this.ShowCurrentCar();

            this.logoMaterial.mainTexture = currentItem.GetCarShopLogoTexture();
            this.logoParticle.Play();

            UserData.SetCarSelected(carId, forcedEvent);

            CarsInfo carsInfo = Cars.GetInfo();
            carsInfo.SetDiffuse(currentItem.GetDiffuseTexture());
            carsInfo.SetAO(currentItem.GetAOTexture());
            this.Revert(true);
        } else
        {
            float podiumDuration = 0.5f;
            // Tagging with this lets a new call replace any slide still in progress.
            this.tweener.removeTweens(this);
            this.tweener.addTween(carsContainer, podiumDuration, carsContainer.localPosition, endPodiumPosition).tag(this).onComplete(_obj =>
            {
                CarViewController.currentCarView = this.LoadView(currentItem, prevItem);
                this.ShowCurrentCar();

                this.logoMaterial.mainTexture = currentItem.GetCarShopLogoTexture();
                this.logoParticle.Play();
                UserData.SetCarSelected(carId, forcedEvent);

                CarsInfo carsInfo = Cars.GetInfo();
                carsInfo.SetDiffuse(currentItem.GetDiffuseTexture());
                carsInfo.SetAO(currentItem.GetAOTexture());
                this.Revert(true);

                // After the swap, the podium slides back into view.
                this.tweener.removeTweens(this);
                this.tweener.addTween(carsContainer, podiumDuration, carsContainer.localPosition, startPodiumPosition).tag(this);
            });
        }

        bool carBought = Cars.IsBought(currentItem);
        bool carUnlocked = UserData.IsCarUnlocked(carId);        

        carBonuses.Init(carId);

        ShowHighlights(currentItem);
        
        float duration = 0.5f;
        
        // Owned cars collapse and fade the locked panel, deactivate it when finished, and become
        // the new last bought car.
        if (carBought)
        {
            lastBoughtCar = carId;

            
            this.tweener.removeTweens("locked");
            this.tweener.addTweenScaleXY(lockedContainer.transform, duration, Vector3.zero).ease(Ease.OutBounce).onComplete(_obj => { this.lockedContainer.SetActive(false); }).tag("locked");
            this.tweener.addTween(lockedAlpha, duration, lockedAlpha.alpha, 0f).onUpdate((obj, value) => { obj.alpha = value; }).tag("locked");
            this.tweener.addTweenZRotation(lockedContainer.transform, duration, 0, 360).ease(Ease.OutBounce).tag("locked").onComplete(obj => UIAnchorTree.Reposition());
        }
        else
        {
            // Every sub-panel is switched off first, so only the one that applies is enabled
            // below.
            lockedContainer.SetActive(true);

            lockedNeedSpecialItemBuyContainer.SetActive(false);
            lockedNeedUnlockContainer.SetActive(false);
            lockedBuyButtonContainer.SetActive(false);

            float alpha = 1f;

            foreach(var caption in this.carCaptions)
            {
                caption.text = currentItem.fullCaption;
            }

            bool isSpecialItem = Shop.IsSpecialItemCarId(carId);
            if (isSpecialItem)
            {
                this.lockedBuyContainer.SetActive(false);
                this.lockedNeedSpecialItemBuyContainer.SetActive(true);
            }
            else
            {
                this.lockedBuyContainer.SetActive(true);

                // For example, with needLevel 10, player level 7 and the car still locked, the
                // level-requirement panel is shown and the whole panel dims to 0.5 alpha;
                // otherwise the buy button is shown.
                if (UserData.GetLevel() < currentItem.needLevel && !carUnlocked)
                {
                    lockedNeedUnlockContainer.SetActive(true);
                    alpha = 0.5f;
                }
                else
                {
                    lockedBuyButtonContainer.SetActive(true);
                }

                costGold.text = Strings.FormatCost(Cars.GetUnlockCost(carId));
                levelCaption.text = string.Format(Localization.Localize("CarShop.CarNeedLevel.Label"), currentItem.needLevel);

                if (currentItem.cost.IsCash())
                {
                    costIcon.spriteName = "cash_icon";
                    cost.text = Strings.FormatCost(currentItem.cost.cashValue);
                }

                // If a cost has both cash and gold, this branch runs second, so the gold icon and
                // value are the ones shown.
                if (currentItem.cost.IsGold())
                {
                    costIcon.spriteName = "gold_icon";
                    cost.text = Strings.FormatCost(currentItem.cost.goldValue);
                }
            }

            this.tweener.removeTweens("locked");
            // The panel grows back from 80% of its current scale to full size with a bounce.
            this.tweener.addTweenScaleXY(lockedContainer.transform, duration, lockedContainer.transform.localScale * 0.8f, Vector3.one).ease(Ease.OutBounce).tag("locked");
            this.tweener.addTween(lockedAlpha, duration, lockedAlpha.alpha, alpha).onUpdate((obj, value) => { obj.alpha = value; }).tag("locked");
            this.tweener.addTweenZRotation(lockedContainer.transform, duration, 0, 360).ease(Ease.OutBounce).tag("locked").onComplete(obj => UIAnchorTree.Reposition());
        }
    }

    /// <summary>
    /// Linear search over the loaded list; an unknown id returns 0, which is the first car.
    /// </summary>
    private int GetIndexByCar(int carId)
    {
        int index = 0;

        for (int i = 0; i < count; i++)
        {
            if (items[i].id == carId)
            {
                index = i;
                break;
            }
        }

        return index;
    }
}
