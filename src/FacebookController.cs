/*
 * Shows the Facebook login window on the second and tenth app start, but only when a Facebook
 * invite service exists and is not yet authenticated.
 */
using UnityEngine;

public class FacebookController : MonoBehaviourExt
{
    public static void Check()
    {
        if (UserData.GetStartCount() == 2 || UserData.GetStartCount() == 10)
        {
            var fb = ME.SocialService.GetService(ME.SocialService.Type.FacebookInvite);
            if (fb != null && !fb.IsAuthenticated())
            {
                Windows.Show(Windows.Type.FacebookLogin);
            }
        }
    }
}
