/*
 * Shows one player's free-ride score card with avatar, name, VIP badge and an animated score
 * count. OnInit fills the card from a PlayerInfo. While the card is enabled it listens to global
 * score, avatar and name events, but only a card marked as the local player reacts to them. Score
 * changes are tweened from the last shown value and written back into the stored PlayerInfo.
 */
using UnityEngine;

public class FreeRideUserScores : MonoBehaviourExt
{
  public ME.Tweener tweener;
  public UITexture VIP;
  public UILabel username;
  public UITexture avatar;
  public UILabel score;
  [HideInInspector]
  public ServerCommon.PlayerInfo playerInfo;
  /// <summary>
  /// Last value shown in the score label. It is the start of the next score tween, and Init resets
  /// it to 0.
  /// </summary>
  private int currentScore;
  private bool isMe;

  // Functions
  public virtual void OnEnable()
  {
    GameEventsController.onScoreChanged += OnScoreChanged;
    UserData.onUserAvatarChanged += OnAvatarChanged;
    UserData.onUserNameChanged += OnNameChanged;
    // Re-applies the stored player data each time the object is re-enabled, so the score counts up
    // again from 0.
    if (playerInfo != null)
    {
      OnInit(playerInfo, isMe);
    }
  }

  public virtual void OnDisable()
  {
    GameEventsController.onScoreChanged -= OnScoreChanged;
    UserData.onUserAvatarChanged -= OnAvatarChanged;
    UserData.onUserNameChanged -= OnNameChanged;
  }

  public virtual void OnInit(ServerCommon.PlayerInfo playerInfo, bool isMe)
  {
    Init(isMe);

    this.playerInfo = playerInfo;
    SetAvatar(playerInfo.avatar);
    SetName(playerInfo.username);
    SetScore(playerInfo.points);
    SetVIP(playerInfo.vipStatus);
  }

  public void Init(bool isMe)
  {
    this.isMe = isMe;
    currentScore = 0;
  }

  public void SetVIP(bool status)
  {
    VIP.gameObject.SetActive(status);
  }

  private void OnScoreChanged(int newScore, int delta)
  {
    if (!isMe)
    {
      return;
    }
    SetScore(newScore);
  }

  private void OnNameChanged(string username)
  {
    if (!isMe)
    {
      return;
    }
    SetName(username);
  }

  private void OnAvatarChanged(Texture2D avatar)
  {
    if (!isMe)
    {
      return;
    }
    SetAvatar(avatar);
  }

  public void SetAvatar(Texture2D avatar)
  {
    if (this.avatar == null)
    {
      return;
    }
    UITexture.SetTexture(this.avatar, avatar);
  }

  public void SetName(string username)
  {
    if (this.username == null)
    {
      return;
    }
    this.username.text = username;
  }

  public void SetScore(int newScore, float duration = 0.5f)
  {
    if (score == null)
    {
      return;
    }
    // Keeps the stored PlayerInfo in step, so a later re-enable re-initialises the card with the
    // latest points.
    if (playerInfo != null)
    {
      playerInfo.points = newScore;
    }
    // Cancels any running score tween tagged with this card, so the new tween starts from the
    // value the old one last reached and the two never both write the label.
    tweener.removeTweens(this);
    tweener.addTween(score, duration, currentScore, newScore).tag(this).onUpdate(
      (obj, value) =>
      {
        if (obj != null)
        {
          // Rounding keeps currentScore an integer; a tween value of 41.6 is shown and stored as
          // 42.
          currentScore = Mathf.RoundToInt(value);
          obj.text = Strings.FormatCost(currentScore);
        }
      });
  }
}
