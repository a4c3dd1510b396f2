/*
 * Slides a car-parameters panel open or closed, rotating an arrow and fading an info button from
 * one 0–1 progress value, and saves the player's choice in PlayerPrefs. When the car changes, a
 * car that isn't bought forces the panel open without saving that state. A bought car restores the
 * saved choice. Open activates the info button before tweening, and Close deactivates it only
 * after its tween completes.
 */
using UnityEngine;
	using ME;

public class CarShopParametersSlider : MonoBehaviourExt
{
    public Tweener tweener;

    public Transform container;

    public Transform arrow;

    public Vector3 openedPosition;
    public Vector3 closedPosition;

    public UIAlpha infoButton;

    /// <summary>
    /// When true, SetState skips writing the pref, so forcing the panel open for an unbought car
    /// keeps the player's stored preference.
    /// </summary>
    bool dontSave = false;

    float progress;

    public void OnEnable()
    {
        UserData.onCarChanged += OnCarChanged;
    }

    public void OnDisable()
    {
        UserData.onCarChanged -= OnCarChanged;
    }

    public void Start()
    {
        bool state = IsOpened();

        if (!state)
        {
            SetClosedProgress(1);
        }
        else
        {
            SetClosedProgress(0);
        }
    }

    public void OnClick()
    {
        tweener.removeTweens(this);

        bool opened = IsOpened();

        if (opened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    void Close()
    {
        SetState(false);

        tweener.addTween(this, 0.3f, progress, 1).tag(this).ease(Ease.OutBounce).onUpdate(
            delegate(CarShopParametersSlider obj, float value)
            {
                SetClosedProgress(value);
            }
        ).onComplete(
            delegate(CarShopParametersSlider obj)
            {
                // Deactivating only on completion lets the button's alpha reach 0 first.
                infoButton.gameObject.SetActive(false);
            }
        );
    }

    void Open()
    {
        // Activated before the tween so the fade-in from the current alpha is visible.
        infoButton.gameObject.SetActive(true);

        SetState(true);

        tweener.addTween(this, 0.3f, progress, 0).tag(this).ease(Ease.OutBounce).onUpdate(
            delegate(CarShopParametersSlider obj, float value)
            {
                SetClosedProgress(value);
            }
        );
    }

    public void SetClosedProgress(float progress)
    {
        this.progress = progress;

        container.localPosition = Vector3.Lerp(openedPosition, closedPosition, progress);
        arrow.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0, 0, 180), progress);
        // The info button is opaque when open and transparent when closed; progress 0.25 gives
        // alpha 0.75.
        infoButton.alpha = Mathf.Lerp(1, 0, progress);
    }

    public void SetState(bool state)
    {
        if (!dontSave)
        {
            PlayerPrefs.SetInt("CarShop.parameters.opened", state ? 1 : 0);
        }
    }

    public bool IsOpened()
    {
        // A missing key reads as 1, so the panel starts open.
        return PlayerPrefs.GetInt("CarShop.parameters.opened", 1) == 1;
    }

    void OnCarChanged(int carId)
    {
        // Clears running tweens so the following Open or Close starts from the current progress.
        tweener.removeTweens(this);

        if (!Cars.IsBought(carId))
        {
            dontSave = true;
            // An unbought car always shows its parameters, and dontSave keeps this forced open
            // state out of the saved pref.
            Open();
        }
        else
        {
           // For a bought car, saving is re-enabled and the panel follows the stored choice.
           dontSave = false;
           if (IsOpened())
           {
               Open();
           }
           else
           {
               Close();
           }
        }
    }
}
