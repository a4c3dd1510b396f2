// Stands in for the Google Play Games plugin: once activated it is Unity's social platform, signing in a local player with no friends.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        readonly LocalUser user = new LocalUser();

        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser => user;

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public void Authenticate(ILocalUser localUser, Action<bool> callback)
        {
            user.authenticated = true;
            callback?.Invoke(true);
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
        }
    }
}
