// Stand-in for Road Smash's game server: tops and leagues, and the multiplayer rooms (players matching at the same time, or a lone one against a past race).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer;

public static partial class Server
{
    // Best points of all time, today and this week; the player's league is the one he last posted in
    private static JsonNode PostTopResults(Account acc, string uid, JsonObject req, DateTime now)
    {
        string key = Text(req["key"]);
        if (key.Length == 0) return null;
        int league = League(Text(req["league"]));
        int points = Int(req["points"]);

        List<TopEntry> all;
        if (!state.tops.TryGetValue(key, out all)) state.tops[key] = all = new List<TopEntry>();
        TopEntry e = all.Find(x => x.account == acc.id);
        if (e == null)
        {
            all.Add(e = new TopEntry { account = acc.id, time = now });
        }
        else
        {
            for (int period = 0; period < 3; period++) e.prevPlace[period] = state.Rank(key, period, league, now).IndexOf(e) + 1;
        }

        e.uid = uid;
        e.league = league;
        if (points > e.points[0]) e.time = now;
        for (int period = 0; period < 3; period++)
        {
            string stamp = State.Stamp(period, now);
            e.points[period] = e.stamps[period] == stamp ? Math.Max(e.points[period], points) : points;
            e.stamps[period] = stamp;
        }
        if (Bool(req["win"])) e.wins++;
        else e.losses++;

        return new JsonObject { ["result"] = true, ["place"] = state.Rank(key, 0, league, now).IndexOf(e) + 1 };
    }

    private static JsonObject MyPlace(Account acc, JsonObject req, DateTime now)
    {
        string key = Text(req["key"]);
        int period = Math.Clamp(Int(req["period"]), 0, 2);
        List<TopEntry> rank = state.Rank(key, period, League(Text(req["league"])), now);
        int index = rank.FindIndex(x => x.account == acc.id);
        int place = index >= 0 ? index + 1 : rank.Count + 1;
        int pplace = index >= 0 && rank[index].prevPlace[period] > 0 ? rank[index].prevPlace[period] : place;
        return new JsonObject { ["place"] = place, ["points"] = index >= 0 ? rank[index].points[period] : 0, ["pplace"] = pplace };
    }

    // A top among friends: those of the invite codes, the social ids asked for (sns) and the player himself
    private static JsonNode GetLeaderboard(Account acc, JsonObject req, DateTime now)
    {
        var friends = new HashSet<string> { acc.id };
        friends.UnionWith(acc.referrals);
        if (acc.invitedBy != null) friends.Add(acc.invitedBy);
        foreach (var s in SocialAccounts(req["sns"])) friends.Add(s.acc.id);

        int period = Math.Clamp(Int(req["period"]), 0, 2);
        int limit = Int(req["fcount"]);
        var leaders = new JsonArray();
        foreach (TopEntry e in state.Rank(Text(req["key"]), period, League(Text(req["league"])), now))
        {
            if (!friends.Contains(e.account) || (limit > 0 && leaders.Count >= limit)) continue;
            leaders.Add(Leader(e, period));
        }
        return new JsonObject { ["my"] = MyPlace(acc, req, now), ["leaders"] = leaders };
    }

    private static JsonNode CacheTops(string key, int period, int league)
    {
        List<TopEntry> rank = state.Rank(key, period, league, Clock());
        var leaders = new JsonArray();
        foreach (TopEntry e in rank.GetRange(0, Math.Min(100, rank.Count))) leaders.Add(Leader(e, period));
        return leaders;
    }

    private static JsonObject Leader(TopEntry e, int period)
    {
        JsonObject p = Player(state.ById(e.account), e.uid);
        p["points"] = e.points[period];
        p["wins"] = e.wins;
        p["losses"] = e.losses;
        p["pplace"] = e.prevPlace[period];
        return p;
    }

    private static string Pool(JsonObject req)
    {
        return Text(req["MP"]) + "/" + Text(req["map"]) + "/" + Text(req["type"]);
    }

    // Those matching in the pool, and those racing in its rooms of the last ten minutes
    private static int PlayersOnline(string pool, DateTime now)
    {
        var uids = new HashSet<string>();
        foreach (var w in waiting)
        {
            if (w.Value.pool == pool && (now - w.Value.last).TotalSeconds < ONLINE_SECONDS) uids.Add(w.Key);
        }
        foreach (Room r in Rooms(pool, now)) foreach (RoomPlayer p in r.players) if (!p.finished) uids.Add(p.uid);
        return uids.Count;
    }

    private static List<Room> Rooms(string pool, DateTime now)
    {
        return state.rooms.FindAll(r => r.pool == pool && (now - r.created).TotalMinutes < 10);
    }

    // The room another player's match made with me, else one with a player matching in the pool now, else, after five
    // asks alone, one who finished this map before (raced against his posted points), else no opponent (the client
    // asks again a second later); matching again drops the room offered and not raced
    private static JsonNode Match(Account acc, string uid, JsonObject req, DateTime now)
    {
        string pool = Pool(req);
        if (req["player"] is JsonObject profile) acc.player = profile.ToJsonString();
        state.rooms.RemoveAll(r => r.pool == pool && r.players.Exists(p => p.uid == uid && p.offered && !p.posted));

        Room room = state.rooms.Find(r => r.pool == pool && r.players.Exists(p => p.uid == uid && !p.offered));
        if (room == null)
        {
            bool searching = waiting.TryGetValue(uid, out var was) && was.pool == pool && (now - was.last).TotalSeconds <= 5;
            waiting[uid] = (pool, searching ? was.asks + 1 : 1, now);
            string other = null;
            foreach (var w in waiting)
            {
                if (w.Key != uid && w.Value.pool == pool && (now - w.Value.last).TotalSeconds <= 5) other = w.Key;
            }
            RoomPlayer past = null;
            if (other == null && waiting[uid].asks > 5)
            {
                foreach (Room r in state.rooms) foreach (RoomPlayer p in r.players) if (r.pool == pool && p.finished && state.ByUid(p.uid) != acc) past = p;
            }
            if (other == null && past == null) return new JsonObject();

            waiting.Remove(uid);
            if (other != null) waiting.Remove(other);
            room = new Room { id = Guid.NewGuid().ToString("N"), pool = pool, created = now };
            room.players.Add(new RoomPlayer { uid = uid, player = acc.player });
            room.players.Add(past != null ? new RoomPlayer { uid = past.uid, player = past.player, offered = true, posted = true, points = past.points, finished = true }
                : new RoomPlayer { uid = other, player = state.ByUid(other)?.player });
            state.rooms.Add(room);
            if (state.rooms.Count > 500) state.rooms.RemoveAt(0);
        }

        RoomPlayer mine = room.players.Find(p => p.uid == uid);
        RoomPlayer opponent = room.players.Find(p => p != mine);
        mine.offered = true;
        JsonObject info = Parse(opponent.player) ?? new JsonObject { ["name"] = "Player" };
        info["uid"] = opponent.uid;
        info["points"] = 0;
        info["finished"] = false;
        return new JsonObject { ["roomId"] = room.id, ["opponent"] = info, ["ready"] = opponent.posted };
    }

    // My points in the room; the answer is the opponent's last post
    private static JsonNode PostResults(string uid, JsonObject req)
    {
        string id = Text(req["roomId"]);
        Room room = state.rooms.Find(r => r.id == id);
        RoomPlayer me = room != null ? room.players.Find(p => p.uid == uid) : null;
        if (me == null) return null;

        if (!me.finished)
        {
            me.points = Int(req["points"]);
            me.finished = Bool(req["finished"]);
        }
        me.posted = true;
        return new JsonObject { ["opponent"] = Result(room.players.Find(p => p != me)) };
    }

    private static JsonNode GetResults(JsonObject req)
    {
        var successed = new JsonArray();
        foreach (JsonNode id in req["roomIds"] as JsonArray ?? new JsonArray())
        {
            Room room = state.rooms.Find(r => r.id == Text(id).Trim());
            if (room == null) continue;
            var players = new JsonArray();
            foreach (RoomPlayer p in room.players) players.Add(new JsonObject { ["uid"] = p.uid, ["finished"] = p.finished, ["data"] = Result(p) });
            successed.Add(new JsonObject { ["id"] = room.id, ["playersData"] = players });
        }
        return new JsonObject { ["successed"] = successed };
    }

    private static JsonObject Result(RoomPlayer p)
    {
        return new JsonObject { ["uid"] = p.uid, ["points"] = p.points, ["finished"] = p.finished };
    }
}
