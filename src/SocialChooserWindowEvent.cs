/*
 * Shows a chooser of social channels for inviting friends, sharing a photo or message, or taking a
 * photo, and reports the user's pick back to the window that opened it. The caller passes an Info
 * object, and OnInit uses it to switch on the channel buttons that both the restriction mask and
 * SocialService.IsValid allow, then picks which screenshot, invite-code or photo panel to show.
 * Each Select method raises the window's "OnChoose" event with the chosen SocialService.Type as an
 * int and sets the choosed flag. When the window starts hiding without a pick, OnHideStart raises
 * "OnCancel" with 0 instead.
 */
using UnityEngine;
using ME;

public class SocialChooserWindowEvent : WindowEvent
{
    /// <summary>
    /// Request passed to OnInit; each constructor sets type, text and photo for one kind of
    /// request, and restrictions, link settings and the shares counter key are public fields the
    /// caller fills in directly.
    /// </summary>
    public class Info
    {
        public enum Type
        {
            /// <summary>
            /// Each value is a separate bit, like flags, though OnInit only compares the field for
            /// equality.
            /// </summary>
            Invite = 1, 
            SharePhoto = 2, 
            ShareMessage = 4, 
            TakePhoto = 8, 
        }

        public SocialChooserWindowEvent.Info.Type type;
        /// <summary>
        /// Bit mask of allowed channels, read by ApplyRestrictions; AllowAll is matched by equality
        /// and lets every channel through.
        /// </summary>
        public SocialService.Type restrictions;
        public byte[] photo;
        public string caption;
        public string text;
        public string link;
        public string pictureLink;
        public bool needApplicationInstalled;
        public string sharesCounterKey;
        /// <summary>
        /// Invite request: the text is the localized invite template filled with the user's invite
        /// code and the store link, with the default photo attached.
        /// </summary>
        public Info()
        {
            this.text = string.Format(Localization.Localize("Social.Internal.Invite.Text"), UserData.GetInviteCode(), "http://store.example/app");
            this.type = SocialChooserWindowEvent.Info.Type.Invite;
            this.photo = SocialService.GetDefaultPhoto();
        }

        public Info(byte[] photo, string caption)
        {
            this.text = string.Format(Localization.Localize("Social.Internal.Invite.Text"), UserData.GetInviteCode(), "http://store.example/app");
            this.type = SocialChooserWindowEvent.Info.Type.SharePhoto;
            // A null photo falls back to the default, so a SharePhoto request built here always
            // carries a photo unless GetDefaultPhoto itself returns null.
            this.photo = ((photo != null) ? photo : SocialService.GetDefaultPhoto());
            this.caption = caption;
        }

        public Info(string caption, string text, string link, string pictureLink)
        {
            // A null or empty text is replaced by the same localized invite text the other
            // constructors use.
            this.text = ((!string.IsNullOrEmpty(text)) ? text : string.Format(Localization.Localize("Social.Internal.Invite.Text"), UserData.GetInviteCode(), "http://store.example/app"));
            this.type = SocialChooserWindowEvent.Info.Type.ShareMessage;
            this.link = link;
            this.pictureLink = pictureLink;
            this.photo = SocialService.GetDefaultPhoto();
            this.caption = caption;
        }

        /// <summary>
        /// Decodes the photo bytes into a new texture on every call, or returns null when there are
        /// no bytes; the caller owns the texture it gets back.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (this.photo != null && this.photo.Length > 0)
            {
                // The 1x1 size is a placeholder, because LoadImage resizes the texture to the
                // decoded image.
                Texture2D texture2D = new Texture2D(1, 1);
                texture2D.LoadImage(this.photo);
                // No mipmaps are built, and the texture is made no longer readable, which frees
                // its CPU-side pixel copy.
                texture2D.Apply(false, true);
                return texture2D;
            }
            return null;
        }
    }

    public GameObject screenshotContainer;
    public UITexture screenshot;
    public UISprite screeshotBorder;
    public GameObject codeContainer;
    public GameObject noCodeContainer;
    public GameObject takePhotoContainer;
    public Grid grid;
    public GameObject emailContainer;
    public GameObject facebookInviteContainer;
    public GameObject smsContainer;
    public GameObject facebookShareContainer;
    public GameObject twitterShareContainer;
    public GameObject instagramShareContainer;
    public GameObject photoAlbumContainer;
    public GameObject photoCameraContainer;
    public UILabel code;
    /// <summary>
    /// Set by Hide once a channel is picked, and read by OnHideStart to tell a pick apart from a
    /// cancel.
    /// </summary>
    private bool choosed;

    public override void OnInit(object fromObject)
    {
        var info = fromObject as SocialChooserWindowEvent.Info;

        // Any init data that is not an Info closes the window right away, with no panels set up.
        if (info == null)
        {
            GetWindow().Close();
            return;
        }

        ApplyRestrictions(info.type, info.needApplicationInstalled, info.sharesCounterKey, info.restrictions);

        codeContainer.SetActive(info.type == SocialChooserWindowEvent.Info.Type.Invite);
        takePhotoContainer.SetActive(false);
        // A SharePhoto request with a null photo goes to the else branch, so it shows the no-code
        // panel instead of an empty screenshot.
        if (info.type == SocialChooserWindowEvent.Info.Type.SharePhoto && info.photo != null)
        {
            screenshotContainer.SetActive(true);
            noCodeContainer.SetActive(false);
            // The screenshot border takes the color chosen for the current car, or white when
            // Colors has no entry for it.
            var colorInfo = Colors.GetItem(UserData.GetColorSelected(UserData.GetCurrentCar()));
            Color color = Color.white;
            if (colorInfo != null)
            {
                color = colorInfo.color;
            }
            screeshotBorder.color = color;
            UITexture.SetTexture(screenshot, info.GetTexture());
        }
        else
        {
            screenshotContainer.SetActive(false);
            // The no-code panel shows for every type except Invite; a TakePhoto request hides it
            // again just below.
            noCodeContainer.SetActive(!(info.type == SocialChooserWindowEvent.Info.Type.Invite));
        }
        if (info.type == SocialChooserWindowEvent.Info.Type.TakePhoto)
        {
            takePhotoContainer.SetActive(true);
            noCodeContainer.SetActive(false);
        }
        // Items are laid out three per line unless exactly four are active, which puts them all on
        // one line; for example, five items give rows of 3 and 2.
        grid.maxPerLine = 3;
        if (grid.GetActiveCount() == 4)
        {
            grid.maxPerLine = 4;
        }
        grid.UpdateGrid();
        code.text = UserData.GetInviteCode();
        // Cleared on each init, so a pick made during an earlier showing cannot stop the cancel
        // event this time.
        choosed = false;
    }

    /// <summary>
    /// Each channel container is shown only when the mask is AllowAll or holds that channel's bit,
    /// and SocialService.IsValid also accepts the channel for this post type, install requirement
    /// and shares counter key.
    /// </summary>
    private void ApplyRestrictions(SocialChooserWindowEvent.Info.Type postType, bool needApplicationInstalled, string sharesCounterKey, SocialService.Type restrictions)
    {
        bool isAllowAll = (restrictions == SocialService.Type.AllowAll);

        facebookShareContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.FacebookShare) == SocialService.Type.FacebookShare) && SocialService.IsValid(SocialService.Type.FacebookShare, postType, needApplicationInstalled, sharesCounterKey));
        facebookInviteContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.FacebookInvite) == SocialService.Type.FacebookInvite) && SocialService.IsValid(SocialService.Type.FacebookInvite, postType, needApplicationInstalled, sharesCounterKey));
        twitterShareContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.Twitter) == SocialService.Type.Twitter) && SocialService.IsValid(SocialService.Type.Twitter, postType, needApplicationInstalled, sharesCounterKey));
        instagramShareContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.Instagram) == SocialService.Type.Instagram) && SocialService.IsValid(SocialService.Type.Instagram, postType, needApplicationInstalled, sharesCounterKey));

        smsContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.SMS) == SocialService.Type.SMS) && SocialService.IsValid(SocialService.Type.SMS, postType, needApplicationInstalled, sharesCounterKey));
        emailContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.Email) == SocialService.Type.Email) && SocialService.IsValid(SocialService.Type.Email, postType, needApplicationInstalled, sharesCounterKey));

        photoAlbumContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.PhotoAlbum) == SocialService.Type.PhotoAlbum) && SocialService.IsValid(SocialService.Type.PhotoAlbum, postType, needApplicationInstalled, sharesCounterKey));
        photoCameraContainer.SetActive((isAllowAll || (restrictions & SocialService.Type.DeviceCamera) == SocialService.Type.DeviceCamera) && SocialService.IsValid(SocialService.Type.DeviceCamera, postType, needApplicationInstalled, sharesCounterKey));
    }

    /// <summary>
    /// Hiding without a pick raises "OnCancel" with 0, so the caller hears back whether or not a
    /// channel was chosen.
    /// </summary>
    public override void OnHideStart(Window window)
    {
        if (!choosed)
        {
            var ev = window.GetEvent("OnCancel");
            if (ev != null)
            {
                ev.Raise(0);
            }
        }
    }

    public void OnCopy()
    {
        // Copies the invite code shown in the label, trimmed of surrounding whitespace.
        ClipboardHelper.clipBoard = code.text.Trim();
    }

    /// <summary>
    /// Like the other Select methods, this raises "OnChoose" only if the window defines that event,
    /// but marks the pick either way.
    /// </summary>
    public void SelectChoosePhotoFromAlbum()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.PhotoAlbum);
        }
        Hide();
    }

    public void SelectTakePhotoFromCamera()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.DeviceCamera);
        }
        Hide();
    }

    public void SelectFacebookInvite()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.FacebookInvite);
        }
        Hide();
    }

    public void SelectFacebookShare()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.FacebookShare);
        }
        Hide();
    }

    public void SelectTwitter()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.Twitter);
        }
        Hide();
    }

    public void SelectInstagram()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.Instagram);
        }
        Hide();
    }

    public void SelectSMS()
    {
        // On tablets the SMS button does nothing: no event is raised and choosed stays false, so a
        // later hide still counts as a cancel.
        if (!NaturalOrientation.IsTablet())
        {
            Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
            if (ev != null)
            {
                ev.Raise((int)SocialService.Type.SMS);
            }
            Hide();
        }
    }

    public void SelectEmail()
    {
        Window.ManualEvent ev = GetWindow().GetEvent("OnChoose");
        if (ev != null)
        {
            ev.Raise((int)SocialService.Type.Email);
        }
        Hide();
    }

    /// <summary>
    /// Only sets the flag that OnHideStart checks; it does not start hiding the window.
    /// </summary>
    private void Hide()
    {
        choosed = true;
    }
}
