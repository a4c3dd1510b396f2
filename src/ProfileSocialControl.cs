/*
 * Profile buttons that forward to social, leaderboard, achievement, replay and support-mail
 * services; Init hides the iOS container and re-lays out the grid.
 */
using UnityEngine;

public class ProfileSocialControl : MonoBehaviourExt {

    public Grid grid;
    public GameObject iosContainer;
    public GameObject androidContainer;
    public GameObject achievementsContainer;

    public void Init() {
        this.iosContainer.SetActive(false);
        this.grid.UpdateGrid();
    }

    public void ShowEveryplay() {
        EveryplayController.Show();
    }

    public void ShowLeaderboard() {
        ME.SocialService.ShowLeaderboards();
    }

    public void ShowAchievements() {
        ME.SocialService.ShowAchievements();
    }

    public void WriteToDevelopers() {
        ME.MailService.SendSupport();
    }

    public void ShowFacebook() {
        var service = ME.SocialService.GetService(ME.SocialService.Type.FacebookInvite);
        // With no invite service nothing happens; after successful authentication the friends
        // window opens, and failure is ignored.
        if (service != null) service.Authenticate(() => {
            WindowsExt.ShowFriends();
        }, () => {

        });
    }

}
