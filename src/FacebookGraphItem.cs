using System;
using UnityEngine;

public class FacebookGraphItem : MonoBehaviourExt
{
    public ME.Tweener tweener;
    public UITexture avatar;
    public UILabel username;
    public GameObject invitedContainer;

    ServerCommon.FriendInfo info;
    bool isMe;

    public void Init(ServerCommon.FriendInfo info, Vector2 position, WUIDraggablePanel dragPanel, bool isMe)
    {
        UpdateInfo(info, position, dragPanel, isMe, true);

        if (isMe) UITexture.SetTexture(avatar, info.info.avatar);
    }

    public void UpdateInfo(ServerCommon.FriendInfo info, Vector2 position, WUIDraggablePanel dragPanel, bool isMe, bool immediately)
    {
        this.info = info;
        this.isMe = isMe;

        if (username != null) username.text = info.info.username;
        if (invitedContainer != null)
        {
            var key = "ME.SocialService.FacebookInvite." + Convert.ToBase64String(Strings.GetBytes(info.info.username));
            invitedContainer.SetActive(info.type == ServerCommon.FriendInfo.Type.FacebookOther && PlayerPrefs.GetInt(key, 0) == 1);
        }

        var target = new Vector3(position.x, position.y, 0f);
        tweener.removeTweens(transform);
        if (immediately)
        {
            transform.localPosition = target;
        }
        else
        {
            var from = transform.localPosition;
            tweener.addTween(transform, 0.3f, 0f, 1f).tag(transform).onUpdate((Transform obj, float value) => {
                if (obj != null) obj.localPosition = Vector3.Lerp(from, target, value);
            });
        }
    }

    public void SetIcon(Material material, Rect rect, ServerCommon.FriendInfo info)
    {
        // the atlas rect needs UITexture.uvRect, which the NGUI here lacks: the friend's own avatar is the same picture
        UITexture.SetTexture(avatar, info.info.avatar);
    }

    public void SetInvite()
    {
        if (invitedContainer != null) invitedContainer.SetActive(true);
    }

    public void Show(bool animated)
    {
        gameObject.SetActive(true);

        tweener.removeTweens(this);
        if (animated)
        {
            tweener.addTweenScaleXY(transform, 0.4f, new Vector3(0f, 0f, 1f), Vector3.one).tag(this).ease(ME.Ease.OutBounce);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    public void Hide()
    {
        Hide(false);
    }

    public void Hide(bool animated)
    {
        tweener.removeTweens(this);
        if (animated && gameObject.activeInHierarchy)
        {
            tweener.addTweenScaleXY(transform, 0.2f, transform.localScale, new Vector3(0f, 0f, 1f)).tag(this).onComplete(_ => {
                if (this != null) gameObject.SetActive(false);
            });
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        if (info == null || isMe) return;

        Windows.Show(Windows.Type.FacebookGraphUserInfo, info.info);
    }
}
