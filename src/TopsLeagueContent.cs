using UnityEngine;
using System;

public class TopsLeagueContent : GridController
{
    public Loader loader;
    public TopsItem myItem;

    Action onLoading;
    Action onSuccess;
    Action onError;
    int request;

    public void Init(Action onLoading, Action onSuccess, Action onError)
    {
        this.onLoading = onLoading;
        this.onSuccess = onSuccess;
        this.onError = onError;
    }

    public void Show()
    {
        ReinitItems();
    }

    public void ReinitItems()
    {
        var current = ++request;

        Clear();
        UpdateContent();
        TopsWindowEvent.SetMyInfo(null);
        if (myItem != null) myItem.gameObject.SetActive(false);
        if (loader != null) loader.Show();
        if (onLoading != null) onLoading();

        Leaderboard.GetLeadeboards(TopsWindowEvent.GetCurrentKey(), items => {

            if (this == null || current != request) return;

            Clear();
            foreach (var item in items)
            {
                CreateItemInstance<TopsItem>().Init(item);
            }
            UpdateContent();

            if (loader != null) loader.Hide();
            if (onSuccess != null) onSuccess();

        }, my => {

            if (this == null || current != request || my == null) return;

            TopsWindowEvent.SetMyInfo(my);
            if (myItem != null)
            {
                myItem.gameObject.SetActive(true);
                myItem.Init(my);
            }

        }, () => {

            if (this == null || current != request) return;

            if (loader != null) loader.Hide();
            if (onError != null) onError();

        }, TopsWindowEvent.GetCurrentPeriod());
    }
}
