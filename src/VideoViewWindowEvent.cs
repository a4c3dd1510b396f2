using UnityEngine;
using System;

public class VideoViewWindowEvent : WindowEvent
{
    static VideoViewWindowEvent instance;

    public ME.Tweener tweener;
    public GameObject textContainer;
    public UILabel text;
    public UITexture icon;
    public GameObject timeX2Selected;

    Action<bool> onTimeX2;
    bool timeX2;

    public override void OnInit(object onTimeX2)
    {
        this.onTimeX2 = onTimeX2 as Action<bool>;
    }

    public override void OnInit()
    {
        instance = this;

        timeX2 = false;
        if (timeX2Selected != null) timeX2Selected.SetActive(false);

        HideText();
        HideTutorialIcon();
    }

    public override void OnHideStart(Window window)
    {
        onTimeX2 = null;
    }

    public void ToggleTimeX2()
    {
        timeX2 = !timeX2;
        if (timeX2Selected != null) timeX2Selected.SetActive(timeX2);
        if (onTimeX2 != null) onTimeX2(timeX2);
    }

    public static void ShowText(TaskInfo.TutorialView.TipItem tip)
    {
        if (instance == null || tip == null) return;

        instance.textContainer.SetActive(true);
        instance.text.text = tip.GetText();
    }

    public static void HideText()
    {
        if (instance == null) return;

        instance.textContainer.SetActive(false);
    }

    public static void ShowTutorialIcon(TaskInfo.TutorialView.TutorialIcon item)
    {
        if (instance == null || item == null || item.IsEmpty()) return;

        var target = instance.icon.transform;
        var from = new Vector3(item.position.x, item.position.y, 0f);
        var to = from + new Vector3(item.move.x, item.move.y, 0f);

        UITexture.SetTexture(instance.icon, item.GetIcon());
        instance.icon.gameObject.SetActive(true);
        target.localPosition = from;
        target.localRotation = Quaternion.Euler(0f, 0f, item.rotation);

        instance.tweener.removeTweens(instance);
        var tween = instance.tweener.addTween(target, item.duration, 0f, 1f).tag(instance);
        if (item.repeat)
        {
            if (item.repeatInf) tween.repeat(); else tween.repeat(item.repeatCount);
        }
        if (item.reflect) tween.reflect();
        tween.onUpdate((Transform obj, float value) => {
            if (obj == null) return;
            obj.localPosition = Vector3.Lerp(from, to, value);
            obj.localRotation = Quaternion.Euler(0f, 0f, item.rotation + item.moveRotation * value);
        }).onComplete((Transform obj) => {
            if (item.hideAfterComplete) HideTutorialIcon();
        });
    }

    public static void HideTutorialIcon()
    {
        if (instance == null) return;

        instance.tweener.removeTweens(instance);
        instance.icon.gameObject.SetActive(false);
    }
}
