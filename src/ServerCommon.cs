using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CustomDataTypes;
using ME.Network;

// The game-server client: account, invites, friends, news, contacts and the multiplayer rooms, over NSController
public static class ServerCommon
{
    public class PlayerInfo
    {
        public string uid = string.Empty;
        public string username = string.Empty;
        public Texture2D avatar;
        public int carId;
        public int vinylId;
        public int colorId;
        public int wheelId;
        public int neonId;
        public int points;
        public bool vipStatus;
        public int victoryCounter;
        public int defeatCounter;
        public bool isFinished;

        public Action<float> onMultiplayerCarInput;
        public Action<Vector3, Quaternion, float, float> onMultiplayerCarSync;
        public Action<int, float> onMultiplayerUpdatePoints;
        public Action onMultiplayerFinish;

        public PlayerInfo(string username, Texture2D avatar, int carId, int vinylId, int colorId, int wheelId, int neonId,
            int points, bool vipStatus, int victoryCounter = 0, int defeatCounter = 0)
        {
            this.username = username;
            this.avatar = avatar;
            this.carId = carId;
            this.vinylId = vinylId;
            this.colorId = colorId;
            this.wheelId = wheelId;
            this.neonId = neonId;
            this.points = points;
            this.vipStatus = vipStatus;
            this.victoryCounter = victoryCounter;
            this.defeatCounter = defeatCounter;
        }

        public PlayerInfo(string json) : this(Parse(json))
        {
        }

        public PlayerInfo(JSON data)
        {
            uid = data.ToString("uid");
            username = data.ToString("name");
            avatar = DecodeAvatar(data.ToString("avatar"));
            carId = data.ToInt("car");
            vinylId = data.ToInt("vinyl");
            colorId = data.ToInt("color");
            wheelId = data.ToInt("wheel");
            neonId = data.ToInt("neon");
            points = data.ToInt("points");
            vipStatus = data.ToBoolean("vip");
            victoryCounter = data.ToInt("wins");
            defeatCounter = data.ToInt("losses");
            isFinished = data.ToBoolean("finished");
        }

        public int GetCashFromPoints()
        {
            return RSFormulas.GetCashFromPoints(points);
        }

        public JSON ToJSON()
        {
            var data = new JSON();
            data["uid"] = uid;
            data["name"] = username;
            data["avatar"] = EncodeAvatar(avatar);
            data["car"] = carId;
            data["vinyl"] = vinylId;
            data["color"] = colorId;
            data["wheel"] = wheelId;
            data["neon"] = neonId;
            data["points"] = points;
            data["vip"] = vipStatus;
            data["wins"] = victoryCounter;
            data["losses"] = defeatCounter;
            data["finished"] = isFinished;
            return data;
        }

        public override string ToString()
        {
            return ToJSON().serialized;
        }
    }

    public class FriendInfo
    {
        public enum Type
        {
            InGame = 0,
            FacebookInGame = 1,
            FacebookOther = 2
        }

        public string id = string.Empty;
        public Type type = Type.InGame;
        public PlayerInfo info;

        public FriendInfo()
        {
        }

        public FriendInfo(PlayerInfo info)
        {
            this.info = info;
            id = info.uid;
        }

        public FriendInfo(JSON data)
        {
            info = new PlayerInfo(data);
            id = data.fields.ContainsKey("id") ? data.ToString("id") : info.uid;
            type = (Type)data.ToInt("type");
        }

        public JSON ToJSON()
        {
            JSON data = info != null ? info.ToJSON() : new JSON();
            data["id"] = id;
            data["type"] = (int)type;
            return data;
        }
    }

    public class RoomItem
    {
        public string roomId = string.Empty;
        public int mapId;
        public int roomType;
        public bool completed;
        public PlayerInfo my;
        public PlayerInfo opponent;

        public RoomItem(PlayerInfo my, PlayerInfo opponent)
        {
            this.my = my;
            this.opponent = opponent;
        }

        public RoomItem(string json)
        {
            JSON data = Parse(json);
            roomId = data.ToString("id");
            mapId = data.ToInt("map");
            roomType = data.ToInt("type");
            completed = data.ToBoolean("completed");
            my = new PlayerInfo(data.ToJSON("my"));
            opponent = new PlayerInfo(data.ToJSON("opponent"));
        }

        public bool IsMeWon(bool drawIsWin)
        {
            return my.points > opponent.points || (drawIsWin && my.points == opponent.points);
        }

        public override string ToString()
        {
            var data = new JSON();
            data["id"] = roomId;
            data["map"] = mapId;
            data["type"] = roomType;
            data["completed"] = completed;
            data["my"] = my.ToJSON();
            data["opponent"] = opponent.ToJSON();
            return data.serialized;
        }
    }

    public static class Rooms
    {
        private const float SEND_INTERVAL = 2f;

        private static float nextSend;
        private static bool sending;

        public static void RegisterRoom(RaceController.RaceType raceType, MapItemInfo mapInfo, RoomItem room, MultiplayerController.Type type)
        {
            switch (raceType)
            {
                case RaceController.RaceType.FreeRide:
                    UserData.RegisterFreeRideGame(mapInfo.id, room);
                    break;
                case RaceController.RaceType.Multiplayer:
                    MENetworkRaceResults.RegisterRoom(room.roomId);
                    break;
            }
        }

        // Posts my points (throttled unless forced) and takes the opponent's from the answer
        public static void SendMultiplayerResults(MapItemInfo mapInfo, RoomItem room, MultiplayerController.Type type, bool forced)
        {
            if (room == null || string.IsNullOrEmpty(room.roomId)) return;
            if (!forced && (sending || Time.realtimeSinceStartup < nextSend)) return;

            sending = true;
            nextSend = Time.realtimeSinceStartup + SEND_INTERVAL;
            if (!room.my.isFinished && RaceController.IsStarted())
            {
                room.my.points = RaceController.GetPoints();
            }

            Post(mapInfo, room, type, data => {
                sending = false;
                OnOpponentState(room, data.ToJSON("opponent"));
            }, () => sending = false, forced);
        }

        public static void Post(MapItemInfo mapInfo, RoomItem room, MultiplayerController.Type type, Action<JSON> onSuccess, Action onFail, bool forced)
        {
            Dictionary<string, string> args = RoomArgs(mapInfo, type);
            args.Add("roomId", room.roomId);
            args.Add("points", room.my.points.ToString());
            args.Add("finished", room.my.isFinished ? "true" : "false");
            Send(NSController.Methods.PostResults, args, onSuccess, onFail, forced);
        }

        private static void OnOpponentState(RoomItem room, JSON opponent)
        {
            if (room != Multiplayer.roomInfo || room.opponent.isFinished || opponent.fields.Count == 0) return;

            int points = opponent.ToInt("points");
            room.opponent.points = points;
            if (room.opponent.onMultiplayerUpdatePoints != null) room.opponent.onMultiplayerUpdatePoints(points, SEND_INTERVAL);

            if (!opponent.ToBoolean("finished")) return;

            room.opponent.isFinished = true;
            if (room.my.isFinished)
            {
                MENetworkRaceResults.RegisterOponentRoomResult(points);
                room.completed = true;
            }
            if (room.opponent.onMultiplayerFinish != null) room.opponent.onMultiplayerFinish();
        }
    }

    public static Action onConnectionSuccess;
    public static Action onConnectionError;

    public static bool facebookFriendsInProgress;

    private const string FRIENDS_KEY = "ServerCommon.Friends.";

    private static bool contactsAvailable;
    private static int matchingSession;
    private static string matchedRoomId;
    private static Dictionary<FriendInfo.Type, FriendInfo[]> socialFriends = new Dictionary<FriendInfo.Type, FriendInfo[]>();

    public static void SetData(UserData.Data data)
    {
        NSController.SetUserData(data);
        UserData.onLoaded -= OnUserDataLoaded;
        UserData.onLoaded += OnUserDataLoaded;
    }

    // After the first registration: offer the server's save, or start syncing this one
    private static void OnUserDataLoaded()
    {
        UserData.onLoaded -= OnUserDataLoaded;
        if (NSController.instance != null) NSController.CheckForSync();
    }

    // Server awards granted since registration, and the apps it offers to install
    public static void CheckForUpdates(Action onDone)
    {
        Send(NSController.Methods.CheckAwards, null, data => {
            foreach (JSON award in data.ToArray("awards"))
            {
                switch (award.ToInt("atype"))
                {
                    case 0: ServerAward.GetAwardCash(award.ToInt("value")); break;
                    case 1: ServerAward.GetAwardGold(award.ToInt("value")); break;
                    case 2: ServerAward.GetAwardCar(award.ToInt("value")); break;
                }
            }
            Offers.Apply(data.ToArray("offers"));
            if (onDone != null) onDone();
        }, onDone);
    }

    public static void GetInviteCode(Action<string> onCode, Action onFail)
    {
        Send(NSController.Methods.GetInviteCode, null, data => {
            string code = data.ToString("invite").Trim().ToUpper();
            if (string.IsNullOrEmpty(code))
            {
                if (onFail != null) onFail();
                return;
            }
            if (onCode != null) onCode(code);
        }, onFail);
    }

    public static void ApplyInviteCode(string code, Action<FriendInfo> onSuccess, Action onFail, bool newUser)
    {
        code = (code ?? string.Empty).Trim().ToUpper();
        if (code.Length == 0 || code == UserData.GetInviteCode())
        {
            if (onFail != null) onFail();
            return;
        }

        var args = new Dictionary<string, string>();
        args.Add("code", code);
        args.Add("newuser", newUser ? "true" : "false");
        Send(NSController.Methods.JoinFriend, args, data => {
            JSON friend = data.ToJSON("friend");
            if (friend.fields.Count == 0)
            {
                if (onFail != null) onFail();
                return;
            }
            if (onSuccess != null) onSuccess(new FriendInfo(friend));
        }, onFail);
    }

    public static void GetFriends(Action<FriendInfo[], FriendInfo[], FriendInfo[]> onSuccess, Action onFail)
    {
        if (NSController.instance == null)
        {
            if (onFail != null) onFail();
            return;
        }
        NSController.instance.StartCoroutine(GetFriends_INTERNAL(onSuccess, onFail));
    }

    // The Facebook lists are merged in once SocialService has registered them
    private static IEnumerator GetFriends_INTERNAL(Action<FriendInfo[], FriendInfo[], FriendInfo[]> onSuccess, Action onFail)
    {
        while (facebookFriendsInProgress)
        {
            yield return null;
        }
        NSController.instance.GetFriends((inGame, social) => {
            if (onSuccess != null) onSuccess(inGame, LoadFriends(FriendInfo.Type.FacebookInGame), LoadFriends(FriendInfo.Type.FacebookOther));
        }, onFail, GetSocialQuery());
    }

    public static void GetFriendsSocial(Action<FriendInfo[]> onSuccess, Action onFail)
    {
        var args = new Dictionary<string, string>();
        args.Add("sn", GetSocialQuery());
        Send(NSController.Methods.GetSocialFriends, args, data => {
            if (onSuccess != null) onSuccess(ParseFriends(data.ToArray("friends")));
        }, onFail);
    }

    public static void RegisterSocialFriends(List<FriendInfo> friends, FriendInfo.Type type)
    {
        socialFriends[type] = friends.ToArray();

        var items = new string[friends.Count];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = friends[i].ToJSON().serialized;
        }
        PlayerPrefs.SetString(FRIENDS_KEY + (int)type, JSONBuilder.MakeArray(false, items));
    }

    public static FriendInfo[] LoadFriends(FriendInfo.Type type)
    {
        FriendInfo[] friends;
        if (socialFriends.TryGetValue(type, out friends)) return friends;

        friends = ParseFriends(Parse("{\"friends\": " + PlayerPrefs.GetString(FRIENDS_KEY + (int)type, "[]") + "}").ToArray("friends"));
        socialFriends[type] = friends;
        return friends;
    }

    private static FriendInfo[] ParseFriends(JSON[] items)
    {
        var friends = new FriendInfo[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            friends[i] = new FriendInfo(items[i]);
        }
        return friends;
    }

    // {"sn1": [ids]}: my friends on this build's social network
    private static string GetSocialQuery()
    {
        FriendInfo[] friends = LoadFriends(SceneController.CurrentSocialNet);
        var ids = new string[friends.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = friends[i].id;
        }
        return "{\"sn" + (int)SceneController.CurrentSocialNet + "\": " + JSONBuilder.MakeArray(true, ids) + "}";
    }

    public static void GetNews(Action<NewsInfo[]> onSuccess)
    {
        Send(NSController.Methods.GetNews, null, data => {
            JSON[] items = data.ToArray("news");
            var news = new NewsInfo[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                news[i] = new NewsInfo(items[i]);
            }
            if (onSuccess != null) onSuccess(news);
        }, null);
    }

    public static void SetContactsAvailable()
    {
        contactsAvailable = true;
    }

    // Until the server holds my contacts, the name and e-mail must be given
    public static void GetContactsRequiredFields(out bool name, out bool email, out bool phone)
    {
        name = !contactsAvailable;
        email = !contactsAvailable;
        phone = false;
    }

    public static void SendContactMyInfo(MEPhoneContacts.ContactInfo info)
    {
        var args = new Dictionary<string, string>();
        args.Add("my", ContactJSON(info));
        Send(NSController.Methods.SendContactInfo, args, data => SetContactsAvailable(), null, true);
    }

    public static void SendContactMyFriends(string email1, string email2, string email3)
    {
        SendContactMyFriends(new MEPhoneContacts.ContactInfo(string.Empty, string.Empty, email1),
            new MEPhoneContacts.ContactInfo(string.Empty, string.Empty, email2), new MEPhoneContacts.ContactInfo(string.Empty, string.Empty, email3));
    }

    public static void SendContactMyFriends(MEPhoneContacts.ContactInfo contact1, MEPhoneContacts.ContactInfo contact2, MEPhoneContacts.ContactInfo contact3)
    {
        var items = new List<string>();
        foreach (MEPhoneContacts.ContactInfo contact in new[] { contact1, contact2, contact3 })
        {
            if (contact != null && !(string.IsNullOrEmpty(contact.email) && string.IsNullOrEmpty(contact.phone))) items.Add(ContactJSON(contact));
        }
        if (items.Count == 0) return;

        var args = new Dictionary<string, string>();
        args.Add("friends", JSONBuilder.MakeArray(false, items.ToArray()));
        Send(NSController.Methods.SendContactInfo, args, null, null, true);
    }

    private static string ContactJSON(MEPhoneContacts.ContactInfo info)
    {
        var data = new JSON();
        data["name"] = info.name ?? string.Empty;
        data["phone"] = info.phone ?? string.Empty;
        data["email"] = info.email ?? string.Empty;
        return data.serialized;
    }

    // The multiplayer tab's link to the server; its loss ends a starting or running multiplayer race
    public static void Connect()
    {
        MENetworkService.Connect(
            () => {
                if (onConnectionSuccess != null) onConnectionSuccess();
            },
            () => {
                if (onConnectionError != null) onConnectionError();

                Multiplayer.MultiplayerState state = Multiplayer.GetMultiplayerState();
                if (state == Multiplayer.MultiplayerState.MeReadyPressed || state == Multiplayer.MultiplayerState.InGame)
                {
                    GameEventsController.Disconnect();
                }
            });
    }

    public static void DropConnection()
    {
        StopMatching();
        MENetworkService.Disconnect();
        if (Multiplayer.GetMultiplayerState() == Multiplayer.MultiplayerState.Matching)
        {
            Multiplayer.SetMultiplayerState(Multiplayer.MultiplayerState.None);
        }
    }

    public static void GetPlayersOnline(MultiplayerController.Type type, MapItemInfo mapInfo, Action<int> onSuccess, Action onFail)
    {
        GetCount(NSController.Methods.GetPlayersOnline, type, mapInfo, onSuccess, onFail);
    }

    public static void GetGamesOnline(MultiplayerController.Type type, MapItemInfo mapInfo, Action<int> onSuccess, Action onFail)
    {
        GetCount(NSController.Methods.GetGamesOnline, type, mapInfo, onSuccess, onFail);
    }

    private static void GetCount(NSController.Methods method, MultiplayerController.Type type, MapItemInfo mapInfo, Action<int> onSuccess, Action onFail)
    {
        Send(method, RoomArgs(mapInfo, type), data => {
            if (onSuccess != null) onSuccess(data.ToInt("count"));
        }, onFail);
    }

    // Asks for an opponent on Multiplayer.mapInfo; an answer to a stopped matching is dropped
    public static void StartMatching(MultiplayerController.Type type, Action<PlayerInfo> onFound, Action onFail, Action onOpponentReady)
    {
        int session = ++matchingSession;
        matchedRoomId = null;

        Dictionary<string, string> args = RoomArgs(Multiplayer.mapInfo, type);
        args.Add("player", UserData.GetPlayerInfo().ToString());
        Send(NSController.Methods.Match, args, data => {
            if (session != matchingSession) return;

            JSON opponent = data.ToJSON("opponent");
            if (opponent.fields.Count == 0 || string.IsNullOrEmpty(data.ToString("roomId")))
            {
                if (onFail != null) onFail();
                return;
            }
            matchedRoomId = data.ToString("roomId");
            if (onFound != null) onFound(new PlayerInfo(opponent));
            if (data.ToBoolean("ready") && onOpponentReady != null) onOpponentReady();
        }, () => {
            if (session == matchingSession && onFail != null) onFail();
        });
    }

    public static void StopMatching()
    {
        matchingSession++;
    }

    // Opens the matched room on the server: the race starts once it is there
    public static void StartRace(Action onSuccess, Action onFail)
    {
        RoomItem room = Multiplayer.roomInfo;
        if (room == null || string.IsNullOrEmpty(matchedRoomId))
        {
            if (onFail != null) onFail();
            return;
        }

        room.roomId = matchedRoomId;
        matchedRoomId = null;
        Rooms.Post(Multiplayer.mapInfo, room, Multiplayer.type, data => {
            Rooms.RegisterRoom(RaceController.RaceType.Multiplayer, Multiplayer.mapInfo, room, Multiplayer.type);
            Multiplayer.SetMultiplayerState(Multiplayer.MultiplayerState.InGame);
            if (onSuccess != null) onSuccess();
        }, onFail, false);
    }

    public static RoomItem[] GetLastGames(MapItemInfo mapInfo, RaceController.RaceType raceType,
        MultiplayerController.Type type = MultiplayerController.Type.All)
    {
        if (mapInfo == null) return new RoomItem[0];

        switch (raceType)
        {
            case RaceController.RaceType.FreeRide:
                return UserData.GetFreeRideGames(mapInfo.id);
            case RaceController.RaceType.Multiplayer:
                return MENetworkRaceResults.GetRoomResults(mapInfo, type);
        }
        return new RoomItem[0];
    }

    public static void GetLastGames(MapItemInfo mapInfo, RaceController.RaceType raceType, MultiplayerController.Type type,
        Action<RoomItem[]> onSuccess, Action onFail)
    {
        if (mapInfo == null)
        {
            if (onFail != null) onFail();
            return;
        }
        if (onSuccess != null) onSuccess(GetLastGames(mapInfo, raceType, type));
    }

    private static Dictionary<string, string> RoomArgs(MapItemInfo mapInfo, MultiplayerController.Type type)
    {
        var args = new Dictionary<string, string>();
        args.Add("MP", ME.Network.Common.NetworkConstants.Common.GetMultiplayerServerKey());
        args.Add("map", mapInfo != null ? mapInfo.id.ToString() : "0");
        args.Add("type", ((int)type).ToString());
        return args;
    }

    // A command to the data server with my uid; a forced one that fails is kept to be sent again
    private static void Send(NSController.Methods method, Dictionary<string, string> args, Action<JSON> onSuccess, Action onFail, bool forced = false)
    {
        if (NSController.instance == null)
        {
            if (onFail != null) onFail();
            return;
        }

        if (args == null) args = new Dictionary<string, string>();
        if (!args.ContainsKey("uid")) args.Add("uid", UserInfo.GetDeviceID());

        NSController.instance.GetMethod(method, onSuccess, err => {
            if (forced) SendagainManager.Add(err);
            if (onFail != null) onFail();
        }, args, forced);
    }

    private static JSON Parse(string json)
    {
        var data = new JSON();
        data.serialized = json;
        return data;
    }

    private static string EncodeAvatar(Texture2D avatar)
    {
        if (avatar == null) return string.Empty;
        try
        {
            return Convert.ToBase64String(avatar.EncodeToPNG());
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static Texture2D DecodeAvatar(string data)
    {
        if (string.IsNullOrEmpty(data)) return null;
        try
        {
            var avatar = new Texture2D(1, 1);
            avatar.LoadImage(Convert.FromBase64String(data));
            return avatar;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
