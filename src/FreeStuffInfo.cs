/*
 * Defines offers that grant a reward for an outside action, such as opening a link, watching a
 * video or opening an offer wall, and pays the reward once the action is confirmed. Do starts the
 * action. Link-based offers then wait for the app to regain focus, while video offers pay from the
 * video callback. Completion is recorded per offer id in user data, and GetAward adds the cost as
 * a reward and then runs the callback that was handed to Do. TryToActivateKey lets a stored id
 * finish its offer on a later start.
 */
using System;
using UnityEngine;

public class FreeStuffInfo: ScriptableObject
{
    //---------------------------------------------------------------
    public void TryToActivateKey(int id)
    {
        // Only the first item with a matching id is considered, and an offer that is already
        // completed is not paid again.
        var items = this.items;
        foreach (var item in items)
        {
            if (item.id == id)
            {
                if (!item.IsCompleted())
                {
                    item.OnApplicationStartAward();
                }
                break;
            }
        }
    }
    
    [Serializable]
    public class Item
    {
        public int id;
        public bool hideCostIfFree = false;
        public bool oneTime;
        public bool showInOffersList = true;
        public Type type;
        public string installApplicationLink;
        public string installApplicationId;

        public Cost cost;
        public Color backgroundColor;
        public string iconSprite;
        public string _title;
        public string _subTitle;
        public string _buttonCaption;

        public string title
        {
            get { return Localization.Localize(_title); }
        }

        public string subTitle
        {
            get { return Localization.Localize(_subTitle); }
        }

        public string buttonCaption
        {
            get { return Localization.Localize(_buttonCaption); }
        }
        
        private Action callback;

        //---------------------------------------------------------------
        public void Do(Action callback = null)
        {
            // A one-time offer that is already completed does nothing, and the previous callback
            // stays in place.
            if (IsCompleted() && IsOneTime())
            {
                return;
            }
            this.callback = callback;
            // Removing the handler first keeps repeated Do calls from subscribing it more than
            // once, and it also cancels a pending focus wait when the new action does not use one.
            Main.onApplicationFocus -= OnApplicationFocusAward;
            switch (type)
            {
                case Type.InstallApplication:
                    Main.onApplicationFocus += OnApplicationFocusAward;
                    FreeStuff.RegisterStartKey(id);
                    Application.OpenURL(installApplicationLink);
                    break;
                case Type.LikeFB:
                    Main.onApplicationFocus += OnApplicationFocusAward;
                    FreeStuff.RegisterStartKey(id);
                    Application.OpenURL("http://facebook.com/examplegame");
                    break;
                case Type.LikeVK:
                    Main.onApplicationFocus += OnApplicationFocusAward;
                    FreeStuff.RegisterStartKey(id);
                    Application.OpenURL("http://vk.com/examplegame");
                    break;
                case Type.Tapjoy:
                    TapJoy.ShowOffers();
                    break;
                case Type.WatchVideo:
                    // Only GetAward is passed, so a watched video pays the reward without marking
                    // the offer completed.
                    VideoService.ShowVideo(
                        () => GetAward(),
                        null,
                        string.Empty);
                    break;
            }
        }

        //---------------------------------------------------------------
        private void RaiseCallback()
        {
            if (callback != null) callback();
        }

        //---------------------------------------------------------------
        public void CheckApplicationInstall()
        {
            if (ApplicationInstalled.IsInstalled(installApplicationId))
            {
                UserData.SetOfferCompleted(id);
                GetAward();
            }
        }

        //---------------------------------------------------------------
        public void OnApplicationStartAward()
        {

            // Install offers are completed only if the application is found installed, so coming
            // back without installing pays nothing; every other type is marked completed and paid
            // right away.
            if (type == Type.InstallApplication)
            {
                CheckApplicationInstall();
            }
            else
            {
                UserData.SetOfferCompleted(id);
                GetAward();
            }
        }

        //---------------------------------------------------------------
        private void OnApplicationFocusAward()
        {
            // Unsubscribes itself first, so one focus event pays at most once.
            Main.onApplicationFocus -= OnApplicationFocusAward;
            OnApplicationStartAward();
        }

        //---------------------------------------------------------------
        public void GetAward()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
            // A free cost skips the reward and the award window, but the callback still runs.
            if (!cost.IsFree())
            {
                UserData.AddAward(cost);
                WindowsExt.ShowAward(cost);
            }
            RaiseCallback();
        }

        //---------------------------------------------------------------
        public bool IsOneTime()
        {
            return oneTime;
        }

        //---------------------------------------------------------------
        public bool IsCompleted()
        {
            return UserData.IsOfferCompleted(id);
        }

        //---------------------------------------------------------------
        public enum Type
        {
            LikeFB = 0,
            LikeVK = 1,
            Tapjoy = 2,
            WatchVideo = 3,
            InstallApplication = 4,
        }
    }

    public Item[] items;
}
