using System;
using ME.Network;

// The multiplayer session: the map and opponent chosen in the race menu, the room raced, its result
public static class Multiplayer
{
    public enum MultiplayerState
    {
        None,
        Matching,
        MeReadyPressed,
        InGame
    }

    public static MapItemInfo mapInfo;
    public static MultiplayerController.Type type = MultiplayerController.Type.All;
    public static ServerCommon.RoomItem roomInfo;
    public static ServerCommon.PlayerInfo tempMatchingOpponent;

    public static Action<ServerCommon.RoomItem> onRoomCompleted;

    private static MultiplayerState state = MultiplayerState.None;

    public static MultiplayerState GetMultiplayerState()
    {
        return state;
    }

    public static void SetMultiplayerState(MultiplayerState state)
    {
        Multiplayer.state = state;
    }

    public static void RegisterStartRace()
    {
        roomInfo = new ServerCommon.RoomItem(UserData.GetPlayerInfo(), tempMatchingOpponent);
        roomInfo.mapId = mapInfo.id;
        roomInfo.roomType = (int)type;
    }

    public static void RegisterEndRace(RaceResult raceResults)
    {
        ServerCommon.RoomItem room = roomInfo;
        if (room == null) return;

        room.my.points = raceResults.points;
        room.my.isFinished = true;
        raceResults.cash = room.my.GetCashFromPoints();
        UserData.AddCash(raceResults.cash);
        if (string.IsNullOrEmpty(room.roomId)) return;

        ServerCommon.Rooms.SendMultiplayerResults(mapInfo, room, type, true);
        MENetworkRaceResults.RegisterMyRoomResult(mapInfo, type, room);
        if (room.opponent.isFinished)
        {
            MENetworkRaceResults.RegisterOponentRoomResult(room.opponent.points);
            room.completed = true;
        }
    }

    // A room both players finished: the winner takes the award
    public static void RegisterRoomResult(ServerCommon.RoomItem room)
    {
        if (room.IsMeWon(false))
        {
            MapItemInfo map = Maps.GetMapInfo(room.mapId);
            if (map != null) UserData.AddAward(map.GetMultiplayerWonAward());
        }

        if (onRoomCompleted != null) onRoomCompleted(room);
    }

    public static void CloseCurrentSession()
    {
        state = MultiplayerState.None;
        tempMatchingOpponent = null;
        ServerCommon.StopMatching();
    }
}
