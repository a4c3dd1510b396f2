/*
 * Tracks the police star level of a race: bumps fill the current star, and when its required bump
 * count is met the level rises, capped by maxPoliceStars and checked by info. SetStarsForced can
 * jump straight to a level. Reset must run before use, since it sets the cap from info and enables
 * counting; listeners hear filled stars, level changes and fill progress.
 */
using UnityEngine;
using System;

public class PoliceStars : MonoBehaviourExt
{
    #region static
    public static Action<int> onFilledStar;
    public static Action<int> onChangeStar;
    public static Action<int, float> onChangeStarProgress;

    public PoliceStarsInfo info;

    /// <summary>
    /// currentStarsIndex is the reached level, currentBumpsCounter counts bumps toward the next
    /// level and restarts at each rise, and bumpsCounter counts every bump while active.
    /// </summary>
    private int currentStarsIndex;
    private int bumpsCounter;
    private int currentBumpsCounter;
    private int maxPoliceStars;

    private static PoliceStars instance;
    #endregion

    #region MonoBehaviour
    public void Awake()
    {
        instance = this;
    }
    #endregion

    #region static
    private static bool isActive = false;
    public static bool IsActive()
    {
        return isActive;
    }
    public static void SetActive(bool state)
    {
        isActive = state;
    }

    /// <summary>
    /// Highest level already announced as filled, so onFilledStar in RegisterBump fires only when
    /// this rises.
    /// </summary>
    private int oldStarIndex = -1;
    public static void SetStarsForced(int value, bool rewriteIfLess)
    {
        instance.SetStarsForced_INTERNAL(value, rewriteIfLess);
    }
    /// <summary>
    /// The value is capped at the max first; without rewriteIfLess a lower value never lowers the
    /// level, e.g. at level 2 asking for 1 keeps 2. Any change clears bump progress and notifies
    /// listeners.
    /// </summary>
    private void SetStarsForced_INTERNAL(int value, bool rewriteIfLess)
    {
        value = value > maxPoliceStars ? maxPoliceStars : value;

        int oldValue = currentStarsIndex;

        if (!rewriteIfLess)
        {
            if (currentStarsIndex < value)
                currentStarsIndex = value;
        }
        else
            currentStarsIndex = value;

        currentStarsIndex = info.VerifyStarIndex(currentStarsIndex);

        if (oldValue != currentStarsIndex)
        {
            currentBumpsCounter = 0;

            if (onFilledStar != null)
                onFilledStar(currentStarsIndex);

            if (onChangeStar != null)
                onChangeStar(currentStarsIndex);

            GameEventsController.Register(TaskInfo.Id.PoliceAttention);
        }
    }

    public static void SetMaxLength(int maxPoliceStars)
    {
        instance.maxPoliceStars = maxPoliceStars;
    }

    public static int GetMaxCount()
    {
        return instance.maxPoliceStars;
    }

    public static int GetCount()
    {
        int count = instance.info.GetLength();

        if (count > instance.maxPoliceStars)
            count = instance.maxPoliceStars;

        return count;
    }

    private void Reset_INTERNAL()
    {
        currentStarsIndex = 0;

        currentBumpsCounter = 0;
        bumpsCounter = 0;

        oldStarIndex = -1;

        maxPoliceStars = instance.info.GetLength();

        isActive = true;
    }
    public static void Reset()
    {
        instance.Reset_INTERNAL();
    }

    public static void Stop()
    {
    }

    public static void RegisterBump()
    {
        instance.RegisterBump_INTERNAL();
    }
    /// <summary>
    /// E.g. with a star needing 4 bumps, progress is reported as 0.25, 0.5, 0.75, then 1 and the
    /// level rises. Nothing counts toward stars at the cap or when info gives -1 for the level,
    /// though bumpsCounter still grows.
    /// </summary>
    private void RegisterBump_INTERNAL()
    {
        if (!isActive)
            return;

        bumpsCounter++;
        int count = info.GetStarCount(currentStarsIndex);

        if (currentStarsIndex >= instance.maxPoliceStars)
            return;

        if (count == -1)
            return;

        currentBumpsCounter++;

        float progress = (float)currentBumpsCounter / (float)count;

        if (onChangeStarProgress != null)
            onChangeStarProgress(currentStarsIndex, progress);

        if (currentBumpsCounter >= count)
        {
            int oldStarsIndex = currentStarsIndex;

            currentStarsIndex++;

            currentStarsIndex = info.VerifyStarIndex(currentStarsIndex);

            if (oldStarIndex < currentStarsIndex)
            {
                if (onFilledStar != null)
                    onFilledStar(currentStarsIndex);
            }

            oldStarIndex = currentStarsIndex;

            // If VerifyStarIndex keeps the level where it was, bump progress is not cleared and no
            // change is announced.
            if (currentStarsIndex > oldStarsIndex)
            {
                currentBumpsCounter = 0;

                if (onChangeStar != null)
                    onChangeStar(currentStarsIndex);

                GameEventsController.Register(TaskInfo.Id.PoliceAttention);
            }
        }
    }
    #endregion
}
