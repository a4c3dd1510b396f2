/*
 * Keeps a per-map, per-mode history of multiplayer rooms in PlayerPrefs. Keys "mapId.type.i" hold
 * room ids, with slot 0 as the current room, and each room id key holds that RoomItem serialized.
 * "UnclosedRooms" holds a JSON object of incomplete room ids with tick stamps. RegisterRoom shifts
 * the slots and puts the new room in slot 0. The result methods load a room, merge finished flags
 * and points, call Multiplayer.RegisterRoomResult when the room turns completed, and save it.
 * GetRoomResults and GetUnclosedRoomKeys read the history back.
 */
using System;
using ServerActions;
using CustomDataTypes;
using UnityEngine;
namespace ME.Network{ 
	public static class MENetworkRaceResults {
		/// <summary>
		/// GetRoomResults reads slots 0 to 4, while rotation and removal also touch slot index 5,
		/// so up to six slot keys exist per map and mode.
		/// </summary>
		public static readonly int MaxRoomLegth = 5;
		public static void RegisterRoom(string roomId){
			if ( Multiplayer.roomInfo != null){
				string mapId = Multiplayer.mapInfo.id.ToString ();
				string mapType = ((int)Multiplayer.type).ToString ();

				// Rotation runs before slot 0 is written, so the previous current room moves to
				// slot 1.
				RotateRooomResults( mapId, mapType);
				string key = mapId +"."+mapType +".0";
				PlayerPrefs.SetString (key,roomId);
				Multiplayer.roomInfo.roomId = roomId;
				UpdateUnclosedRoomKeys(roomId, Multiplayer.roomInfo.completed);
				SaveRoom(Multiplayer.roomInfo);
			}
		}
		/// <summary>
		/// Acts only on the room in slot 0 of the current map and mode.
		/// </summary>
		public static void RegisterOponentRoomResult(int points){
			string currentKey = PlayerPrefs.GetString(Multiplayer.mapInfo.id.ToString () + "." + ((int)Multiplayer.type).ToString () + ".0",string.Empty);
			if(string.IsNullOrEmpty (currentKey)){
				return;
			}
			
			ServerCommon.RoomItem roomItem = GetRoomById(currentKey);
			if( roomItem == null){
				return;
			}
			
			bool completed = Multiplayer.roomInfo.opponent.isFinished 
				&& roomItem.my.isFinished;
			// The room also counts as completed if the live room info says so.
			roomItem.completed = completed || Multiplayer.roomInfo.completed;
			roomItem.opponent.points = points;
			// The opponent's finished flag is copied only here, so the result is registered when
			// completion arrives together with the opponent finishing.
			if(roomItem.completed && !roomItem.opponent.isFinished && Multiplayer.roomInfo.opponent.isFinished){
				roomItem.opponent.isFinished = true;
				Multiplayer.RegisterRoomResult(roomItem);
			}
			SaveRoom(roomItem);
			UpdateUnclosedRoomKeys(roomItem.roomId, roomItem.completed);
		}
		public static void RegisterMyRoomResult(MapItemInfo mapInfo, MultiplayerController.Type gameType, ServerCommon.RoomItem roomInfo){
			string currentKey = PlayerPrefs.GetString(mapInfo.id.ToString () + "." + ((int)gameType).ToString () + ".0",string.Empty);
			
			if(string.IsNullOrEmpty (currentKey)){
				return;
			}
			
			ServerCommon.RoomItem roomItem = GetRoomById(currentKey);
			if( roomItem == null){
				return;
			}
			
			// True only when the local player changes from unfinished to finished, which limits
			// registration to that transition.
			bool sendPointsFlag = !roomItem.my.isFinished && roomInfo.my.isFinished;
			if(roomItem.my.isFinished && !roomInfo.my.isFinished){
				UnityEngine.Debug.LogError("WTF???");
			}
			roomItem.my = roomInfo.my;
			// If the opponent already finished and this room is the one in play, the opponent's
			// point update and finish callbacks fire, with 1f as the second argument.
			if(Multiplayer.roomInfo !=null && Multiplayer.roomInfo.opponent.isFinished){
				if(Multiplayer.GetMultiplayerState() == Multiplayer.MultiplayerState.InGame 
				   && Multiplayer.roomInfo.roomId == roomInfo.roomId){
				    if(Multiplayer.roomInfo.opponent.onMultiplayerUpdatePoints != null){
						Multiplayer.roomInfo.opponent.onMultiplayerUpdatePoints( Multiplayer.roomInfo.opponent.points, 1f );
					}
					if(Multiplayer.roomInfo.opponent.onMultiplayerFinish != null){
						Multiplayer.roomInfo.opponent.onMultiplayerFinish();
					}
				}
			}
			
			roomItem.completed = roomItem.opponent.isFinished 
				&& roomItem.my.isFinished;
			if(sendPointsFlag && roomItem.completed){
				Multiplayer.RegisterRoomResult(roomItem);
			}
			SaveRoom(roomItem);
			UpdateUnclosedRoomKeys(roomItem.roomId, roomItem.completed);
		}
		
		/// <summary>
		/// Marks the opponent finished from outside. The result is sent only if the opponent was
		/// not finished before and the local player has finished too. The unclosed entry is dropped
		/// only when the room is complete.
		/// </summary>
		public static void SetCompletedRoom(string roomId, int oponentPoints){
			ServerCommon.RoomItem roomItem = GetRoomById(roomId);
			
			if( roomItem != null){
				bool sendPoints = !roomItem.opponent.isFinished;
				roomItem.opponent.isFinished = true;
				roomItem.opponent.points = oponentPoints;
				roomItem.completed = roomItem.opponent.isFinished 
					&& roomItem.my.isFinished;
				if(sendPoints && roomItem.completed){
					Multiplayer.RegisterRoomResult(roomItem);
				}
				SaveRoom(roomItem);
			}
			if(roomItem != null && roomItem.completed){
				UpdateUnclosedRoomKeys(roomId, true);
			}
		}
		
		/// <summary>
		/// Slot collapse needs the loaded room, so if its JSON is already gone, the slot keys stay
		/// as they are.
		/// </summary>
		public static void RemoveRoomInfo(string roomId){
			ServerCommon.RoomItem roomItem = GetRoomById(roomId);
			if(roomItem != null){
				RemoveAndCollapseRoomSlots(roomItem.mapId.ToString(), roomItem.roomType.ToString(), roomId);
			}
			UpdateUnclosedRoomKeys(roomId, true);
			PlayerPrefs.DeleteKey (roomId);
		}
		
		/// <summary>
		/// Walks slots 0 to 5 and deletes the stored room JSON for each match; every later slot
		/// moves up by the number of matches. For slots a, b, c, removing b writes c into slot 1.
		/// </summary>
		private static void RemoveAndCollapseRoomSlots(string mapId, string mapType, string roomId){
			string storedId = string.Empty;
			int removedRoomIndex = -1;
			int removedRoomCounter = 0;
			
			for(int i = 0; i <= MaxRoomLegth; ++i){
				storedId = PlayerPrefs.GetString(mapId+"."+mapType+"."+i.ToString(),string.Empty);
				if( storedId == roomId ){
					removedRoomIndex = i;
					++removedRoomCounter;
					PlayerPrefs.DeleteKey(storedId);
					continue;
				}
				
				if(removedRoomIndex != i && removedRoomIndex != -1){
					PlayerPrefs.SetString(mapId+"."+mapType+"."+(i-removedRoomCounter).ToString(), storedId);
				}
			}
		}
		
		private static void SaveRoom(ServerCommon.RoomItem room){
			PlayerPrefs.SetString(room.roomId, room.ToString());
		}
		
		/// <summary>
		/// Returns null when nothing is stored for the id.
		/// </summary>
		private static ServerCommon.RoomItem GetRoomById(string roomId){
			string roomJSON = PlayerPrefs.GetString(roomId, string.Empty);
            if (string.IsNullOrEmpty(roomJSON)) {
                return null;
            }
			return new ServerCommon.RoomItem(roomJSON.Trim());
		}
		
		/// <summary>
		/// Incomplete rooms are added with the value false and a "room.expiration.&lt;id&gt;" tick
		/// stamp, and completed rooms are removed. The saved count is the number of JSON fields,
		/// stamps included, so one open room gives 2.
		/// </summary>
		private static void UpdateUnclosedRoomKeys(string roomId, bool completed){
			var storedString = PlayerPrefs.GetString("UnclosedRooms",string.Empty);
			// There is nothing to remove from an empty store.
			if(string.IsNullOrEmpty(storedString) && completed){
				return;
			}
		
			var data = new CustomDataTypes.JSON();
				
			if(!string.IsNullOrEmpty(storedString)){
				data.serialized = storedString;
			}
				
			if(completed && data.fields.ContainsKey(roomId)){
				data.fields.Remove(roomId);
			}
			if(!completed){
				data[roomId] = false;
				data["room.expiration."+roomId] = DateTime.Now.Ticks.ToString ();
		    }
		
			PlayerPrefs.SetString("UnclosedRooms", data.serialized);
			PlayerPrefs.SetInt("UnclosedRooms.Count", data.fields.Count);
		}
		
		/// <summary>
		/// Empty string when slot 0 is unset.
		/// </summary>
		public static string GetCurrentRoomId(MapItemInfo mapInfo , MultiplayerController.Type gameType){
			return PlayerPrefs.GetString(mapInfo.id.ToString () + "." + ((int)gameType).ToString () + ".0",string.Empty);
		}
		
		/// <summary>
		/// The room in the top slot falls off the end, so its JSON is deleted. Slots are copied
		/// upward from the top down, so none is overwritten before it is copied; slot 0 keeps its
		/// value until RegisterRoom overwrites it.
		/// </summary>
		private static void RotateRooomResults(string mapId , string mapType){
			//delete last item and collapse current rooms into new storage slots
			string roomId =  PlayerPrefs.GetString(mapId+"."+mapType+"."+MaxRoomLegth, string.Empty);
			if(!string.IsNullOrEmpty(roomId)){
				PlayerPrefs.DeleteKey(roomId);
			}
			for(int i = MaxRoomLegth-1; i >= 0; --i){
				PlayerPrefs.SetString(mapId+"."+mapType+"."+(i+1).ToString(), PlayerPrefs.GetString(mapId+"."+mapType+"."+i.ToString(),string.Empty));
			}
		}
		
		/// <summary>
		/// Returns null when the count or the store is empty. Otherwise returns ids whose stamp is
		/// under ten days old, skipping ids without a parseable stamp, and rewrites the count to
		/// that number.
		/// </summary>
		public static string[] GetUnclosedRoomKeys(){
			int counter = PlayerPrefs.GetInt("UnclosedRooms.Count",0);
			if(counter <= 0){
				return null;
			}
			string data = PlayerPrefs.GetString("UnclosedRooms",string.Empty);
			
			if(string.IsNullOrEmpty(data)){
				return null;
			}
			
			var json = new CustomDataTypes.JSON();
			json.serialized = data;
			System.Collections.Generic.List<string> keys = new System.Collections.Generic.List<string>();
			//выдергиваем только не просроченные
			foreach(var pair in json.fields){
				// Skips the stamp fields themselves.
				if(pair.Key.Contains("room.expiration.")) continue;
				long expireTicks = 0;
				if(long.TryParse(json.ToString("room.expiration."+pair.Key), out expireTicks)){
					if(DateTime.Now.Ticks - expireTicks < TimeSpan.TicksPerDay * 10){// срок жизни ключей 10 дней
						keys.Add(pair.Key);
					}
				}
			}
			PlayerPrefs.SetInt("UnclosedRooms.Count",keys.Count);
			
			return keys.ToArray();
		}
		
		/// <summary>
		/// Stops at the first empty slot and skips rooms that are missing or not completed.
		/// </summary>
		public static ServerCommon.RoomItem[] GetRoomResults(MapItemInfo mapInfo, MultiplayerController.Type type){
			System.Collections.Generic.List< ServerCommon.RoomItem > roomBuffer = new System.Collections.Generic.List<ServerCommon.RoomItem>();
			for(int i=0; i < MaxRoomLegth; ++i){
				string currentKey = PlayerPrefs.GetString(mapInfo.id.ToString () + "." + ((int)type).ToString () + "." + i.ToString(),string.Empty);
				if(string.IsNullOrEmpty (currentKey)){
					break;
				}
				ServerCommon.RoomItem roomItem = GetRoomById(currentKey);
				
				if( roomItem == null){ 
					continue;
				}
				
				if(!roomItem.completed) {
					continue;
				}
				
				roomBuffer.Add (roomItem);
			}
			return roomBuffer.ToArray();
		}
	}
}
