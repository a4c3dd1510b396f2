// The social network of this build: its friends are "sn" + (int)CurrentSocialNet on the server
public static class SceneController
{
    public static ServerCommon.FriendInfo.Type CurrentSocialNet = ServerCommon.FriendInfo.Type.FacebookInGame;
}
