/*
 * Describes a character that is either the player or a fixed NPC. When isUser is set, the name and
 * both avatars come from UserData. Otherwise they come from the localized username and from
 * textures fetched through the CharacterInfo cache. The path and name fields go unused for the
 * player character.
 */
using UnityEngine;

public class CharacterInfo : ScriptableObject
{
    // VARIABLES

    public string avatarSmallPath;

    public string avatarLargePath;

    [SerializeField] string username;

    [SerializeField] bool isUser;
    
    // PUBLIC METHODS

    public string GetName()
    {
        if (isUser)
            return UserData.GetUserName();
        else
            return Localization.Localize(username);
    }

    public Texture2D GetAvatarSmall()
    {
        if (isUser)
            return UserData.GetUserAvatar();
        else
            return ME.Utilities.GetFromCache<Texture2D>(avatarSmallPath, ME.Utilities.CacheType.CharacterInfo);
    }
    
    public Texture2D GetAvatarLarge()
    {
        if (isUser)
            return UserData.GetUserAvatarLarge();
        else
            return ME.Utilities.GetFromCache<Texture2D>(avatarLargePath, ME.Utilities.CacheType.CharacterInfo);
    }
};
