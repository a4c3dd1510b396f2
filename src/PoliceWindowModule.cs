using UnityEngine;

// The wanted stars of the game UI: switches the police on and off with the module and shows the stars' progress
public class PoliceWindowModule : WindowModule
{
    public PoliceStarsGrid grid;

    public override string GetName()
    {
        return "PoliceModule";
    }

    public override void SetActiveState(bool state)
    {
        base.SetActiveState(state);

        PoliceStars.SetActive(state);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        PoliceStars.onChangeStarProgress += OnChangeStarProgress;
        PoliceStars.onFilledStar += OnFilledStar;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        PoliceStars.onChangeStarProgress -= OnChangeStarProgress;
        PoliceStars.onFilledStar -= OnFilledStar;
    }

    public override void OnInit()
    {
        grid.OnInit();
    }

    private void OnChangeStarProgress(int index, float progress)
    {
        grid.SetStarProgress(index, progress);
    }

    // the stars below index are full now: they blink
    private void OnFilledStar(int index)
    {
        grid.SetStarProgress(index, 0f);
        grid.EndAnimation();
        grid.StartAnimation();
    }
}
