// Stand-in for Road Smash's game server: what it keeps between requests (accounts, saved data, tops, rooms, news).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer;

public class Account
{
    public string id;
    public List<string> uids = new List<string>();
    public Dictionary<string, string> social = new Dictionary<string, string>();
    public DateTime registered;
    public string invite;
    public string invitedBy;
    public List<string> referrals = new List<string>();
    public List<string> newFriends = new List<string>();
    public List<JsonObject> awards = new List<JsonObject>();
    public bool cheater;
    public bool collected;
    public List<string> contacts = new List<string>();
    public Dictionary<string, int> intKeys = new Dictionary<string, int>();
    public Dictionary<string, string> strKeys = new Dictionary<string, string>();
    public string player;
}

public class TopEntry
{
    public string account;
    public string uid;
    public int league = 10;
    public int[] points = new int[3];
    public string[] stamps = new string[3];
    public int wins;
    public int losses;
    public int[] prevPlace = new int[3];
    public DateTime time;
}

public class Room
{
    public string id;
    public string pool;
    public DateTime created;
    public List<RoomPlayer> players = new List<RoomPlayer>();
}

public class RoomPlayer
{
    public string uid;
    public string player;
    public bool offered;
    public bool posted;
    public int points;
    public bool finished;
}

public class State
{
    public int nextId;
    public List<Account> accounts = new List<Account>();
    public List<JsonObject> news = new List<JsonObject>();
    public List<JsonObject> offers = new List<JsonObject>();
    public Dictionary<string, List<TopEntry>> tops = new Dictionary<string, List<TopEntry>>();
    public List<Room> rooms = new List<Room>();

    public Account ByUid(string uid)
    {
        return accounts.Find(a => a.uids.Contains(uid));
    }

    public Account ById(string id)
    {
        return accounts.Find(a => a.id == id);
    }

    public Account Create(string uid, DateTime now)
    {
        var acc = new Account { id = (++nextId).ToString(), registered = now };
        acc.uids.Add(uid);
        acc.invite = MakeInvite(uid);
        accounts.Add(acc);
        return acc;
    }

    // Six letters and digits from the uid, unique among the codes given
    private string MakeInvite(string uid)
    {
        const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        for (int salt = 0; ; salt++)
        {
            string hash = Server.Md5(uid + "." + salt);
            var code = new char[6];
            for (int i = 0; i < 6; i++) code[i] = letters[Convert.ToInt32(hash.Substring(i * 2, 2), 16) % letters.Length];
            string s = new string(code);
            if (!accounts.Exists(a => a.invite == s)) return s;
        }
    }

    // Period 0 all time, 1 today, 2 this week: the points of the entry count while its stamp is the period's
    public static string Stamp(int period, DateTime now)
    {
        if (period == 1) return now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        return period == 2 ? ISOWeek.GetYear(now) + "-W" + ISOWeek.GetWeekOfYear(now) : string.Empty;
    }

    // The ranking of a top: league 10 holds everyone, another league its own players; best points first
    public List<TopEntry> Rank(string key, int period, int league, DateTime now)
    {
        List<TopEntry> all;
        if (!tops.TryGetValue(key, out all)) return new List<TopEntry>();
        List<TopEntry> list = all.FindAll(e => (league == 10 || e.league == league) && e.stamps[period] == Stamp(period, now));
        list.Sort((a, b) => a.points[period] != b.points[period] ? b.points[period].CompareTo(a.points[period]) : a.time.CompareTo(b.time));
        return list;
    }
}
