// Stand-in for Road Smash's game server: the commands of the envelope, each answered from what was sent before.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public static partial class Server
{
    private const double ONLINE_SECONDS = 60;

    private static readonly Dictionary<string, DateTime> seen = new Dictionary<string, DateTime>();
    private static readonly Dictionary<string, (string pool, int asks, DateTime last)> waiting = new Dictionary<string, (string pool, int asks, DateTime last)>();

    private static JsonNode Command(string cmd, JsonObject req)
    {
        lastCommand = cmd;
        DateTime now = Clock();
        string uid = Text(req["uid"]).Trim();
        if (uid.Length == 0) return null;
        // uidonline asks about the uid it names
        if (cmd == "uidonline") return new JsonObject { ["state"] = seen.TryGetValue(uid, out DateTime last) && (now - last).TotalSeconds < ONLINE_SECONDS };
        seen[uid] = now;

        Account acc = cmd == "register" ? null : state.ByUid(uid) ?? state.Create(uid, now);
        switch (cmd)
        {
            case "register":
                return Register(uid, req, now);
            case "saveuserdata":
                return SaveUserData(acc, req);
            case "getinvitecode":
                return new JsonObject { ["invite"] = acc.invite };
            case "joinfriend":
                return JoinFriend(acc, Text(req["code"]));
            case "getreferrals":
                return new JsonObject { ["friends"] = Friends(acc.referrals) };
            case "checkawards":
                return new JsonObject { ["awards"] = Take(acc.awards), ["offers"] = Copy(state.offers) };
            case "getnews":
                return new JsonObject { ["news"] = Copy(state.news) };
            case "getfriends":
                return GetFriends(acc, req);
            case "getsocialfriends":
                var found = new JsonArray();
                foreach (var s in SocialAccounts(req["sn"])) found.Add(Friend(s.acc, 1, s.id));
                return new JsonObject { ["friends"] = found };
            case "sendcontactinfo":
                acc.collected |= req["my"] != null;
                if (req["my"] != null) acc.contacts.Add(Text(req["my"]));
                if (req["friends"] is JsonArray contacts) foreach (JsonNode c in contacts) acc.contacts.Add(Text(c));
                return new JsonObject { ["result"] = true };
            case "checktrans":
                return new JsonObject { ["result"] = Paid };
            case "getplayersonline":
                return new JsonObject { ["count"] = PlayersOnline(Pool(req), now) };
            case "getgamesonline":
                return new JsonObject { ["count"] = Rooms(Pool(req), now).FindAll(r => !r.players.TrueForAll(p => p.finished)).Count };
            case "match":
                return Match(acc, uid, req, now);
            case "postresults":
                return PostResults(uid, req);
            case "getresults":
                return GetResults(req);
            case "posttopresults":
                return PostTopResults(acc, uid, req, now);
            case "getmyplace":
                return new JsonObject { ["my"] = MyPlace(acc, req, now) };
            case "getleaderboard":
                return GetLeaderboard(acc, req, now);
        }
        return null;
    }

    // The account of this device, or of the social id it now signs in with; the payload signed with the response salt
    private static JsonNode Register(string uid, JsonObject req, DateTime now)
    {
        Account acc = state.ByUid(uid);
        var setter = req["setter"] as JsonObject ?? new JsonObject();
        bool joined = false;
        foreach (KeyValuePair<string, JsonNode> sn in setter)
        {
            string id = Text(sn.Value);
            Account owner = state.accounts.Find(a => a.social.TryGetValue(sn.Key, out string s) && s == id);
            if (id.Length == 0 || owner == null || owner == acc) continue;
            if (acc != null) acc.uids.Remove(uid);
            owner.uids.Add(uid);
            acc = owner;
            joined = true;
        }
        if (acc == null) acc = state.Create(uid, now);
        foreach (KeyValuePair<string, JsonNode> sn in setter)
        {
            if (Text(sn.Value).Length > 0) acc.social[sn.Key] = Text(sn.Value);
        }

        var data = new JsonObject { ["registered"] = acc.registered.ToString("yyyy-MM-ddTHH:mm:ss"), ["UserCheater"] = acc.cheater };
        data["userId"] = acc.id;
        data["invite"] = acc.invite;
        data["collected"] = acc.collected;
        // A device that has never synced (dsync), or has just signed in to this account, is offered what it saved
        if ((Text(req["dsync"]) == "1" || joined) && acc.intKeys.Count + acc.strKeys.Count > 0)
        {
            var ints = new JsonObject();
            foreach (KeyValuePair<string, int> kv in acc.intKeys) ints[kv.Key] = kv.Value;
            var strs = new JsonObject();
            foreach (KeyValuePair<string, string> kv in acc.strKeys) strs[kv.Key] = kv.Value;
            data["userData"] = new JsonObject { ["intKeys"] = ints, ["strKeys"] = strs };
        }
        if (acc.newFriends.Count > 0)
        {
            data["nFriends"] = Friends(acc.newFriends);
            acc.newFriends.Clear();
        }
        if (acc.awards.Count > 0) data["awards"] = Take(acc.awards);

        string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(data.ToJsonString(output)));
        return new JsonObject { ["data"] = b64, ["hash"] = Md5(b64 + "RESPONSE_HASH_SALT") };
    }

    // Changed keys merged into the saved data; nomerge replaces it
    private static JsonNode SaveUserData(Account acc, JsonObject req)
    {
        var userData = req["userData"] as JsonObject;
        if (userData == null) return null;
        if (Bool(req["nomerge"]))
        {
            acc.intKeys.Clear();
            acc.strKeys.Clear();
        }
        foreach (KeyValuePair<string, JsonNode> kv in userData["intKeys"] as JsonObject ?? new JsonObject()) acc.intKeys[kv.Key] = Int(kv.Value);
        foreach (KeyValuePair<string, JsonNode> kv in userData["strKeys"] as JsonObject ?? new JsonObject()) acc.strKeys[kv.Key] = Text(kv.Value);
        return new JsonObject { ["result"] = true, ["iteration"] = Int(req["iteration"]) };
    }

    // Another player's code, once; a wrong one (unknown, one's own, a second) is answered without a friend
    private static JsonNode JoinFriend(Account acc, string code)
    {
        code = code.Trim().ToUpperInvariant();
        Account inviter = state.accounts.Find(a => a.invite == code);
        if (inviter == null || inviter == acc || acc.invitedBy != null) return new JsonObject { ["error"] = "wrong code" };
        acc.invitedBy = inviter.id;
        inviter.referrals.Add(acc.id);
        inviter.newFriends.Add(acc.id);
        return new JsonObject { ["friend"] = Friend(inviter, 0, null) };
    }

    private static JsonNode GetFriends(Account acc, JsonObject req)
    {
        var ids = new List<string>(acc.referrals);
        if (acc.invitedBy != null) ids.Insert(0, acc.invitedBy);
        var sfriends = new JsonObject();
        foreach (var s in SocialAccounts(req["sn"]))
        {
            if (!(sfriends[s.sn] is JsonArray list)) sfriends[s.sn] = list = new JsonArray();
            list.Add(Friend(s.acc, 1, s.id));
        }
        return new JsonObject { ["friends"] = Friends(ids), ["sfriends"] = sfriends };
    }

    private static JsonArray Copy(List<JsonObject> items)
    {
        var list = new JsonArray();
        foreach (JsonObject item in items) list.Add(item.DeepClone());
        return list;
    }

    private static JsonArray Take(List<JsonObject> items)
    {
        JsonArray list = Copy(items);
        items.Clear();
        return list;
    }

    // A player as the client reads him (ServerCommon.PlayerInfo): from his saved data, else the profile he sent to match
    private static JsonObject Player(Account acc, string uid)
    {
        JsonObject p = acc.intKeys.Count > 0 ? null : Parse(acc.player);
        if (p == null)
        {
            // UserData keeps the name in base64
            string name = Saved(acc.strKeys, "UserData#user#name") ?? string.Empty;
            try
            {
                name = Encoding.UTF8.GetString(Convert.FromBase64String(name));
            }
            catch (FormatException)
            {
            }
            int car = Saved(acc.intKeys, "UserData#currentCar");
            p = new JsonObject { ["name"] = name.Length > 0 ? name : "Player", ["avatar"] = string.Empty, ["car"] = car };
            foreach (string part in new[] { "vinyl", "color", "wheel", "neon" }) p[part] = Saved(acc.intKeys, "Car#" + car + "#" + part + "s#current");
            p["vip"] = Saved(acc.intKeys, "VIP#Status") == 1;
            p["wins"] = Saved(acc.intKeys, "Statistic#VictoryCounter");
            p["losses"] = Saved(acc.intKeys, "Statistic#DefeatCounter");
        }
        p["uid"] = uid ?? acc.uids[acc.uids.Count - 1];
        p["points"] = 0;
        p["finished"] = false;
        return p;
    }

    private static JsonObject Friend(Account acc, int type, string id)
    {
        JsonObject p = Player(acc, null);
        p["id"] = id ?? Text(p["uid"]);
        p["type"] = type;
        return p;
    }

    private static JsonArray Friends(List<string> ids)
    {
        var list = new JsonArray();
        foreach (string id in ids)
        {
            Account acc = state.ById(id);
            // an account whose devices all moved to another has no player left
            if (acc != null && acc.uids.Count > 0) list.Add(Friend(acc, 0, null));
        }
        return list;
    }

    // Saved keys may carry the device id in front ("<id>#UserData#cash")
    private static T Saved<T>(Dictionary<string, T> keys, string key)
    {
        foreach (KeyValuePair<string, T> kv in keys)
        {
            if (kv.Key == key || kv.Key.EndsWith("#" + key)) return kv.Value;
        }
        return default(T);
    }

    // Accounts named by a social query: {"sn1": [ids]} or [{"sn1": {"$in": [ids]}}]
    private static List<(string sn, string id, Account acc)> SocialAccounts(JsonNode query)
    {
        var result = new List<(string sn, string id, Account acc)>();
        var parts = new List<JsonNode>(query is JsonArray a ? a : new JsonArray());
        if (query is JsonObject o) parts.Add(o);
        foreach (JsonObject part in parts.FindAll(n => n is JsonObject))
        {
            foreach (KeyValuePair<string, JsonNode> sn in part)
            {
                JsonNode ids = sn.Value is JsonObject q ? q["$in"] : sn.Value;
                foreach (JsonNode idNode in ids as JsonArray ?? new JsonArray())
                {
                    string id = Text(idNode);
                    Account acc = state.accounts.Find(x => x.social.TryGetValue(sn.Key, out string s) && s == id);
                    if (acc != null && acc.uids.Count > 0) result.Add((sn.Key, id, acc));
                }
            }
        }
        return result;
    }
}
