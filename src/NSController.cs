/*
 * Connects the game to its backend. Requests are queued from the main thread and run one at a time
 * on a background worker using blocking HttpWebRequest calls. Each outcome is handed back through
 * a single static callback slot that Update invokes on the main thread. Startup first asks a
 * splitter URL for the data server address (InitMain), then registers the device (Init_INTERNAL)
 * and keeps the raw response so CheckForSync can offer to load a server-side save. Local save data
 * is uploaded in numbered blocks: StartBlock opens an iteration and repeated EndBlock calls drive
 * Synchronize until the server confirms it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

using PublicKeyConvert;
using ME.Network;
using ME.Network.Common;
using ME.Network.Models;
using ME.Network.Common.Extensions;

/// <summary>
/// Used as a singleton through instance; the static helpers below dereference instance, so they
/// need Awake to have run first.
/// </summary>
public class NSController : MonoBehaviour
{
    /// <summary>
    /// Each value is sent as the cmd field, lower-cased, by GetMethod; for example GetInviteCode
    /// becomes "getinvitecode".
    /// </summary>
    public enum Methods
    {
        Register,
        GetInviteCode,
        GetReferrals,
        GetFriends,
        CheckAwards,
        JoinFriend,
        SaveUserData,
        GetNews,
        GetGamesOnline,
        GetPlayersOnline,
        PostResults,
        Match,
        GetResults,
        CheckTrans,
        SendContactInfo,
        GetLeaderboard,
        GetMyPlace,
        PostTopResults,
        UIDOnline,
        GetSocialFriends
    }

    /// <summary>
    /// Raw Register response stored by Init_INTERNAL; CheckForSync verifies and decodes it again
    /// later, and null means no Register reply has arrived.
    /// </summary>
    private static CustomDataTypes.JSON remoteData = null;

    /// <summary>
    /// Seconds between the periodic checks in Update that restart the worker thread, retry init and
    /// poll unclosed rooms.
    /// </summary>
    private float maxTryInit = 5f;
    /// <summary>
    /// True while no sync block is open; StartBlock clears it and EndBlock sets it once Synchronize
    /// reports the current iteration as confirmed.
    /// </summary>
    private bool blockClosed = true;
    /// <summary>
    /// Serialized user data of the upload in progress; while it is non-empty Synchronize will not
    /// take a new snapshot, and the success handler of SendSyncData clears it.
    /// </summary>
    private string sentData = string.Empty;
    /// <summary>
    /// Set by the second branch of CheckForSync's dialog; the next upload then carries nomerge=1
    /// and the flag is cleared.
    /// </summary>
    private bool resetFlag = false;

    /// <summary>
    /// Arguments of the last upload, kept so that a failed upload can be resent unchanged by
    /// Synchronize.
    /// </summary>
    private Dictionary<string, string> sendKeys = new Dictionary<string,string>();

    /// <summary>
    /// Receives the server-side int and string keys in the first branch of CheckForSync's dialog.
    /// </summary>
    private static Action<Dictionary<string, int>, Dictionary<string, string>> onSetUserData = null;

    /// <summary>
    /// Accumulates Time.deltaTime and is reset to zero each time it reaches maxTryInit.
    /// </summary>
    private float delta = 0f;

    /// <summary>
    /// completedIteration counts uploads the server accepted and iteration counts opened blocks;
    /// StartBlock only opens a new block once completedIteration has caught up.
    /// </summary>
    private int completedIteration = 0;
    private int iteration = 0;
    /// <summary>
    /// Index into SPLITTER_URLS used by InitMain; SwitchSplitter advances it after a failed init
    /// request.
    /// </summary>
    private int currentSplitterIndex = 0;

    /// <summary>
    /// Set when an upload failed with any error other than NonJSONResponse; the next Synchronize
    /// resends sendKeys and clears it.
    /// </summary>
    private bool failed = false;

    /// <summary>
    /// Set once CheckForSync has handled the Register response; Synchronize uploads nothing before
    /// that.
    /// </summary>
    private bool isRegistered = false;
    /// <summary>
    /// Set after a Register call made without a callback; Update then runs CheckForSync as soon as
    /// no race is in progress.
    /// </summary>
    private bool isSyncRequired = false;

    public string invite = string.Empty;
    /// <summary>
    /// Guard for CheckForUnclosedRooms: it is false while a GetResults request is outstanding, so
    /// only one such request is in flight at a time.
    /// </summary>
    private static bool unclosedResponded = true;

    /// <summary>
    /// Last instance whose Awake ran; the static methods of this class go through it.
    /// </summary>
    public static NSController instance = null;

    /// <summary>
    /// isInited is true after InitMain obtained a data server URL; tryingToInit is true while
    /// InitMain's request is pending and blocks overlapping attempts.
    /// </summary>
    private bool isInited = false;
    private bool tryingToInit = false;
	
	/// <summary>
	/// Local save data registered by SetUserData; Synchronize serializes it, and SendSyncData
	/// clears its backup after an upload is accepted.
	/// </summary>
	private static UserData.Data data = null;

    private void Awake()
	{
		instance = this;
	}
	
	private void Start()
    {
        blockClosed = true;

        // Starts the background worker that runs queued requests; wThread keeps looping only while
        // webThread still refers to that thread.
        webThread = new Thread(new ThreadStart(wThread));
        webThread.Start();
	}
	
	private void Update()
    {
        // Deferred until no race is running, because CheckForSync may show a dialog, close all
        // windows and open the car shop.
        if(isSyncRequired && !RaceController.IsStarted())
        {
            CheckForSync();
            isSyncRequired = false;
        }

        // Delivers the one result the worker left for the main thread; clearing the slot in
        // finally lets the worker run its next request even if the callback throws.
        if (requestCallback != null)
        {
            try
            {
                requestCallback();
            }
            finally
            {
                requestCallback = null;
            }
        }

        MENetworkService.Update();

        delta += Time.deltaTime;
        
        // While a multiplayer game is in progress, this call is made on every frame.
        if(Multiplayer.GetMultiplayerState() == Multiplayer.MultiplayerState.InGame)
        {
            ServerCommon.Rooms.SendMultiplayerResults( Multiplayer.mapInfo, Multiplayer.roomInfo, Multiplayer.type, false);
        }
        
        
        // Every maxTryInit seconds the worker is recreated if it is missing or has stopped, init
        // is retried in the background, and unclosed rooms are polled.
        if(delta >= maxTryInit)
        {
            if(webThread == null)
            {
                webThread = new Thread(new ThreadStart(wThread));
                webThread.Start();
            }
            else if(!webThread.IsAlive)
            {
                webThread = new Thread(new ThreadStart(wThread));
                webThread.Start();
            }

            delta = 0f;
            
            if(!isInited && !tryingToInit && !RaceController.IsStarted())
            {
                // Background retry with no user callback: on success Init_INTERNAL sets
                // isSyncRequired so Update runs CheckForSync; its error handler only resets the
                // init flags, so the next period retries the whole init.
                InitMain(
                    delegate ()
                    {
                        Init_INTERNAL(null, null, delegate ()
                        {
                            isInited = false;
                            tryingToInit = false;
                        });
                    }, null);
            }
            
            if(!RaceController.IsStarted())
            {
                CheckForUnclosedRooms();
            }
        }

        // Takes at most one stored failed request per frame and sends it again; a success discards
        // the reply, and a new failure is added back to SendagainManager with false as the second
        // argument.
        SendagainManager.HttpArguments query = SendagainManager.GetNextQuery();
        if(query != null)
        {
            SendWWW(query,
                delegate(string data)
                {
                },
                delegate(SendagainManager.HttpArguments err)
                {
                    SendagainManager.Add(err, false);
                }
            );
        }
	}

    /// <summary>
    /// JSON variant: an empty reply counts as a failure; otherwise the trimmed text becomes the
    /// serialized JSON passed to onSuccess.
    /// </summary>
    public void SendWwwIE(string url, Action<CustomDataTypes.JSON> onSuccess, Action onFailed, string postData = null)
    {
        SendWwwIE(url,
            delegate (string res) {
                if (string.IsNullOrEmpty(res))
                {
                    if(onFailed != null) onFailed();
                    return;
                }

                CustomDataTypes.JSON d = new CustomDataTypes.JSON();
                d.serialized = res.Trim();

                if (onSuccess != null) onSuccess(d);
            },
            onFailed,
            postData
        );
    }

    public void SendWwwIE(string url, Action<string> onSuccess, Action onFailed, string postData = null)
    {
        // Unlike SendWWW, this uses Unity's WWW inside a coroutine, so it bypasses the worker
        // queue and its callbacks already run on the main thread.
        StartCoroutine(SendWWWRaw(url, onSuccess, onFailed, postData));
    }

    IEnumerator SendWWWRaw(string url, Action<string> onSuccess, Action onFailed, string postData = null)
    {
        WWW www;

        // Null or empty postData produces a GET; otherwise the body is posted, encoded with
        // Encoding.Default.
        if (string.IsNullOrEmpty(postData))
        {
            www = new WWW(url);
        }
        else
        {
            byte[] bytes = Encoding.Default.GetBytes(postData);
            www = new WWW(url, bytes);
        }

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            if (onSuccess != null) onSuccess(www.text.Trim());
        }
        else
        {
            if (onFailed != null) onFailed();
        }
    }
    
    /// <summary>
    /// Offline receipt check. The receipt JSON must name the same productId, and the RSA signature
    /// over the raw ASCII bytes of signedData must verify with SHA1 against the embedded public
    /// key. Any exception, such as malformed Base64, leaves the result false.
    /// </summary>
    public bool LocalCheckTransaction(string id, string signedData, string signature)
    {
        const string publicKey = "YOUR_BASE64_PUBLIC_KEY";
        bool isVerified = false;

        CustomDataTypes.JSON receipt = new CustomDataTypes.JSON();
        receipt.serialized = signedData.Trim();
        
        if (receipt.ToString("productId") != id) return false;
        
        try
        {
            byte[] signedBytes = System.Text.Encoding.ASCII.GetBytes(signedData);
            // Removing backslashes first turns JSON-escaped "\/" back into "/", so the Base64 text
            // can be decoded.
            byte[] signatureBytes = System.Convert.FromBase64String(signature.Replace("\\", string.Empty));
            var rsa = PEMKeyLoader.CryptoServiceProviderFromPublicKeyInfo(publicKey);
            try
            {
                isVerified = rsa.VerifyData(signedBytes, "SHA1", signatureBytes);
            }
            finally
            {
                if (rsa != null) (rsa as IDisposable).Dispose();
            }
        }
        catch (Exception)
        {
            
        }

        return isVerified;
    }
    
    /// <summary>
    /// Asks the data server to validate the receipt, which must carry json and signature fields. On
    /// any error, including an empty reply reported as NonJSONResponse, the local signature check
    /// decides the result instead.
    /// </summary>
    public void CheckTransaction(string id, string receipt, System.Action<string, bool> callback)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();

        CustomDataTypes.JSON receiptData = new CustomDataTypes.JSON();
        receiptData.serialized = receipt;

        string signedData = receiptData.ToString("json");
        string signature = receiptData.ToString("signature");
        
        args.Add("id", id);
        args.Add("signedData", signedData);
        args.Add("signature", signature);
        args.Add("platform", "android");
        args.Add("uid", UserInfo.GetDeviceID());

        GetMethod(NetworkConstants.Common.DATA_SERVER_URL, Methods.CheckTrans,
            delegate (CustomDataTypes.JSON data)
            {
                if(callback != null) callback.Invoke(id, data.ToBoolean("result"));
            },
            delegate (SendagainManager.HttpArguments err)
            {
                if(callback != null) callback.Invoke(id, LocalCheckTransaction(id, signedData, signature));
            },
            args,
            true
        );
    }

    /// <summary>
    /// Any failure is reported as offline, that is, false.
    /// </summary>
    public void GetOnlineState(string uid, Action<bool> onState)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("uid", uid);

        instance.GetMethod(Methods.UIDOnline,
            delegate (CustomDataTypes.JSON data)
            {
                if (onState != null) onState(data.ToBoolean("state"));
            },
            delegate (SendagainManager.HttpArguments data)
            {
                if (onState != null) onState(false);
            },
            args
        );
    }

    /// <summary>
    /// Both lists default to empty arrays, so when the reply lacks friends or sfriends the callback
    /// still receives empty lists for them.
    /// </summary>
    public void GetFriends(Action<ServerCommon.FriendInfo[], ServerCommon.FriendInfo[]> onSuccess, Action onFail, string socialQuery)
    {
        Dictionary<string, string> _args = new Dictionary<string, string>();
        _args.Add("uid", UserInfo.GetDeviceID());
        _args.Add("sn", socialQuery);

        instance.GetMethod(Methods.GetFriends,
            delegate (CustomDataTypes.JSON data)
            {
                ServerCommon.FriendInfo[] friendList = new ServerCommon.FriendInfo[0];
                ServerCommon.FriendInfo[] socialFriendList = new ServerCommon.FriendInfo[0];

                if(data.fields.ContainsKey("friends"))
                {
                    CustomDataTypes.JSON[] friends = data.ToArray<CustomDataTypes.JSON>("friends");
                    friendList = new ServerCommon.FriendInfo[friends.Length];
                    for (int i = 0, limiter = friends.Length; i < limiter; i++)
                    {
                        friendList[i] = new ServerCommon.FriendInfo(friends[i]);
                    }
                }
                
                if (data.fields.ContainsKey("sfriends"))
                {
                    CustomDataTypes.JSON sfriends = data.ToJSON("sfriends");
                    // sfriends is read as a list only when, viewed as an object, it has an sn1 or
                    // sn2 key; otherwise the social list stays empty.
                    if (sfriends.fields.ContainsKey("sn1") || sfriends.fields.ContainsKey("sn2"))
                    {
                        CustomDataTypes.JSON[] sfriendsArray = data.ToArray<CustomDataTypes.JSON>("sfriends");
                        socialFriendList = new ServerCommon.FriendInfo[sfriendsArray.Length];
                        for (int i = 0, limiter = sfriendsArray.Length; i < limiter; i++)
                        {
                            socialFriendList[i] = new ServerCommon.FriendInfo(sfriendsArray[i]);
                        }
                    }
                }
                
                if (onSuccess != null) onSuccess(friendList, socialFriendList);
            },
            delegate(SendagainManager.HttpArguments data)
            {
                if (onFail != null) onFail();
            }, _args
        );
    }
    
    private void CheckForUnclosedRooms()
    {
        // Skips while an earlier GetResults request is still unanswered.
        if(!unclosedResponded) return;
        
        string[] keys = MENetworkRaceResults.GetUnclosedRoomKeys();
        if(keys != null && keys.Length > 0)
        {
            unclosedResponded = false;

            // Builds a JSON array literal; for example the keys " a" and "b" give ["a", "b"].
            // Because it starts with [, GetStringFromArgs inserts it without quotes.
            string roomIds = "[";
            for(int i = 0, limiter = keys.Length; i < limiter; i++)
            {
                if(i != limiter - 1) roomIds += "\"" + keys[i].Trim() + "\", ";
                else roomIds += "\"" + keys[i].Trim() + "\"";
            }
            roomIds += "]";

            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("uid", UserInfo.GetDeviceID().Trim());
            args.Add("roomIds", roomIds);

            args.Add("MP", NetworkConstants.Common.GetMultiplayerServerKey());

            instance.GetMethod(NetworkConstants.Common.DATA_SERVER_URL, Methods.GetResults,
                delegate(CustomDataTypes.JSON data)
                {
                    CustomDataTypes.JSON[] successed = data.ToArray<CustomDataTypes.JSON>("successed");
                    // For each room, only the first player whose uid differs from this device is
                    // examined; if that player finished, the room is recorded as completed with
                    // their points.
                    foreach(CustomDataTypes.JSON s in successed)
                    {
                        string roomKey = s.ToString("id");
                        CustomDataTypes.JSON[] playersData = s.ToArray<CustomDataTypes.JSON>("playersData");
                        if(playersData != null)
                        {
                            foreach(CustomDataTypes.JSON player in playersData)
                            {
                                if(player.ToString("uid") == UserInfo.GetDeviceID()) continue;

                                int points = player.ToJSON("data").ToInt("points");
                                if(player.ToBoolean("finished"))
                                {
                                    MENetworkRaceResults.SetCompletedRoom(roomKey, points);
                                }
                                break;
                            }
                        }
                    }

                    // Both callbacks reopen the guard, so the next periodic check can poll again.
                    unclosedResponded = true;
                },
                delegate(SendagainManager.HttpArguments request)
                {
                    unclosedResponded = true;
                },
                args
            );
        }
    }
    
    /// <summary>
    /// Cycles through SPLITTER_URLS; with three URLs the index goes 0, 1, 2, 0.
    /// </summary>
    private void SwitchSplitter()
    {
        currentSplitterIndex ++;
        if(currentSplitterIndex == NetworkConstants.Common.SPLITTER_URLS.Length)
        {
            currentSplitterIndex = 0;
        }
    }
    
    public bool IsBlockClosed()
    {
        return blockClosed;
    }

    /// <summary>
    /// Closes the block only when Synchronize returns true, meaning the server confirmed the
    /// current iteration; otherwise Synchronize may start or resend the upload, and the caller has
    /// to call again later.
    /// </summary>
    public void EndBlock()
    {
        if(iteration > 0)
            if(Synchronize())
                blockClosed = true;
    }

    /// <summary>
    /// Refuses to open a new block until the previous one is confirmed, so blocks are uploaded one
    /// after another.
    /// </summary>
    public void StartBlock()
    {
        if(completedIteration < iteration) return;

        iteration ++;

        blockClosed = false;
    }

    public int GetCurrentIteration()
    {
        return iteration;
    }
    
    /// <summary>
    /// Synchronize does nothing while this data is null, so this must be called before any sync.
    /// </summary>
    public static void SetUserData(UserData.Data data)
    {
		NSController.data = data;
    }
    
    /// <summary>
    /// Uploads sendKeys as SaveUserData. A success, or a NonJSONResponse error (empty reply),
    /// counts the iteration as completed and clears the local backup; any other error sets failed
    /// so a later Synchronize resends the upload.
    /// </summary>
    private void SendSyncData()
    {
        GetMethod(Methods.SaveUserData,
            delegate(CustomDataTypes.JSON data)
            {
                sentData = string.Empty;
                completedIteration ++;

				NSController.data.ClearBackup();
                
                failed = false;
                
                // dsync marks that this device has synced once; CorrectMethodArgs adds dsync=1 to
                // Register only while this key is missing.
                if(!PlayerPrefs.HasKey("dsync"))
                {
                    PlayerPrefs.SetInt("dsync", 1);
                }
            },
            delegate(SendagainManager.HttpArguments request)
            {
                if(request.errorCode == SendagainManager.ServerErrorCodes.NonJSONResponse)
                {
					NSController.data.ClearBackup();
                    
                    completedIteration ++;
                    failed = false;
                }
                else
                {
                    failed = true;
                }
            },
            sendKeys
        );
    }

	/// <summary>
	/// Returns true only when the current iteration is confirmed. Example: iteration 1,
	/// completedIteration 0 and sentData empty, so the data is serialized, dirty flags are cleared,
	/// the upload starts and false is returned. After the server accepts it, completedIteration
	/// becomes 1 and the next call returns true.
	/// </summary>
	private bool Synchronize()
    {
        if(RaceController.IsStarted()) return false;
        
		if(data == null) return false;

        if(!instance.isRegistered) return false;
        if(instance.isSyncRequired) return false;
        if(!instance.isInited) return false;
        
        if(completedIteration == iteration)
        {
            return true;
        }

        // A failed upload is resent with the same sendKeys, so the server receives the same
        // iteration number again.
        if(failed)
        {
            failed = false;
            SendSyncData();
            return false;
        }
        
        // A new upload may start only when exactly one iteration is pending and no snapshot is
        // already waiting.
        if(completedIteration != iteration - 1
            || !string.IsNullOrEmpty(sentData)) return false;

		sentData = data.Serialize();
        
        if(string.IsNullOrEmpty(sentData)) return false;
        
		// Dirty flags are cleared as soon as the snapshot is taken, so changes made afterwards
		// belong to the next block.
		data.ClearAllDirty();

        sendKeys.Clear();

        // One-off flag set by the second branch of CheckForSync's dialog.
        if(resetFlag)
        {
            sendKeys.Add("nomerge", "1");
            resetFlag = false;
        }

        sendKeys.Add("userData", sentData);
        sendKeys.Add("iteration", iteration.ToString());

        SendSyncData();

        return false;
    }

    /// <summary>
    /// Asks the current splitter URL for the data server address (DURL) and stores it as both the
    /// data server URL and the file server URL. A transport failure rotates to the next splitter;
    /// an empty reply or a reply without DURL only reports the error and keeps the same splitter.
    /// </summary>
    public void InitMain(Action onSuccess, Action onError)
    {
        if(tryingToInit) return;
        
        tryingToInit = true;

        // The body is a JSON object with uid, gameId and the build number v; SendWWW signs it
        // because noSign is passed as false.
        SendagainManager.HttpArguments req = new SendagainManager.HttpArguments(
            NetworkConstants.Common.SPLITTER_URLS[currentSplitterIndex],
            "{\"uid\": \"" + UserInfo.GetDeviceID() + "\", \"gameId\": \"roadsmash\", \"v\": " + NetworkConstants.Common.CURRENT_BUILD.ToString() + "}",
            true,
            true
        );

        SendWWW(req,
            delegate(string data)
            {
                if(string.IsNullOrEmpty(data.Trim()))
                {
                    isInited = false;
                    tryingToInit = false;

                    if(onError != null) onError();
                    return;
                }

                CustomDataTypes.JSON d = new CustomDataTypes.JSON();
                d.serialized = data.Trim();

                string dUrl = d.ToString("DURL");
                
                if(string.IsNullOrEmpty(dUrl))
                {
                    isInited = false;
                    tryingToInit = false;

                    if(onError != null) onError();
                    return;
                }

                // The new URL is stored before onSuccess runs, so the Register request started
                // from that callback goes to the data server just received.
                isInited = true;
                tryingToInit = false;
                    
                NetworkConstants.Common.DATA_SERVER_URL = dUrl;
                NetworkConstants.Common.FILE_SERVER_URL = dUrl;

                if (onSuccess != null) onSuccess();

                // The update check and shop initialisation run after every successful init,
                // including the background retries from Update.
                ServerCommon.CheckForUpdates(null);
                Shop.Init(null, null);
            },
            delegate (SendagainManager.HttpArguments data)
            {
                isInited = false;
                tryingToInit = false;

                SwitchSplitter();

                if (onError != null) onError();
            }, false
        );
    }
	
	public bool IsInited()
	{
		return isInited;
	}

    // METHODS

    public void SendWWW(SendagainManager.HttpArguments args, Action<string> callback, Action<SendagainManager.HttpArguments> onError, bool noSign = false)
    {
        // Queues the request for the worker thread instead of sending it. Every path inside the
        // delegate ends by storing exactly one delegate in requestCallback, which Update later
        // runs on the main thread.
        lock (requests) requests.Add(delegate () {

            string url = args.url;

            string encoded = string.Empty;
            string data = args.data;

            // The signed format has three lines: an MD5 of the Base64 payload plus a fixed salt,
            // then the build number, then the Base64 payload. For example, payload {} appears as
            // "e30=" on the third line.
            if(!noSign)
            {
                encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(args.data));
                data = Crypto.GetMd5(encoded + "REQUEST_SIGN_SALT") + "\n" + NetworkConstants.Common.CURRENT_BUILD + "\n" + encoded;
            }
            

            // For GET, the whole body is appended to the URL as a single path segment after a
            // slash.
            if (!args.isPost) url = args.url  + "/" + data;

            var requestUri = new Uri(url);
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(requestUri);
            request.ContentType = "application/x-www-form-urlencoded";
            // The 5000 ms timeout bounds the blocking calls below, which run on the worker thread
            // rather than the main thread.
            request.Timeout = 5000;
            
            if (args.isPost)
            {
                request.Method = "POST";
                byte[] postBytes = Encoding.UTF8.GetBytes(data);

                request.ContentLength = postBytes.Length;
                
                try
                {
                    System.IO.Stream requestStream = request.GetRequestStream();
                    requestStream.Write(postBytes, 0, postBytes.Length);
                    requestStream.Close();
                }
                catch(Exception)
                {
                    requestCallback = delegate ()
                    {
                        args.errorCode = SendagainManager.ServerErrorCodes.Other;
                        if(onError != null) onError(args);
                    };
                    return;
                }
            }
            else
            {
                request.Method = "GET";
            }

            System.Net.HttpWebResponse response;
            try
            {
                response = (System.Net.HttpWebResponse)request.GetResponse();
            }
            catch( Exception )
            {
                requestCallback = delegate ()
                {
                    args.errorCode = SendagainManager.ServerErrorCodes.Other;
                    if(onError != null) onError(args);
                };
                return;
            }

            try
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();
                reader.Close();

                // With a null callback, even a successful response is reported through onError
                // with the code Other.
                if(callback != null)
                {
                    requestCallback = delegate ()
                    {
                        callback(result);
                    };
                }
                else
                {
                    requestCallback = delegate ()
                    {
                        args.errorCode = SendagainManager.ServerErrorCodes.Other;
                        if(onError != null) onError(args);
                    };
                }
            }
            catch
            {
                requestCallback = delegate ()
                {
                    args.errorCode = SendagainManager.ServerErrorCodes.Other;
                    if(onError != null) onError(args);
                };
            }
        });
    }

    /// <summary>
    /// Shared first-in, first-out list of pending requests; SendWWW appends under the lock and
    /// wThread takes from the front.
    /// </summary>
    public static List<Action> requests = new List<Action>();
    
    /// <summary>
    /// Runs the oldest request only when no result is waiting in requestCallback, so results reach
    /// the main thread one at a time and in order. The request stays at index 0 while it runs and
    /// is removed afterwards; the loop ends once webThread no longer refers to this thread.
    /// </summary>
    private static void wThread()
    {
        while(webThread == Thread.CurrentThread)
        {
            if(requestCallback == null && requests.Count > 0)
            {
                Action request;
                lock (requests) request = requests[0];
                if(request != null) request();
                lock (requests) requests.RemoveAt(0);
            }
            // Polls every 100 ms, which also limits throughput to about ten requests per second.
            Thread.Sleep(100);
        }
    }


    #region Constructing methods


    
    /// <summary>
    /// Single handoff slot from the worker to the main thread; non-null means a result is waiting
    /// for Update.
    /// </summary>
    private static Action requestCallback = null;
    
    /// <summary>
    /// Builds a JSON object of social IDs keyed by "sn" plus the enum's numeric value; for example,
    /// ID 123 for value 1 gives {"sn1": 123}. Values are inserted unquoted, empty IDs are skipped,
    /// and an empty string is returned when no ID is set.
    /// </summary>
    private string GetSocialSetters()
    {
        Array sn = Enum.GetValues(typeof(ServerCommon.FriendInfo.Type));
        string argstr = string.Empty;
        foreach(int o in sn)
        {
            string value = UserInfo.GetSocialID((ServerCommon.FriendInfo.Type)o);
            if (!string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(argstr))
                    argstr += ", \"sn" + o + "\": " + value;
                else
                    argstr += "\"sn" + o + "\": " + value;
            }
        }
        
        if (!string.IsNullOrEmpty(argstr))
        {
            argstr = "{" + argstr + "}";
        }

        return argstr;
    }

    /// <summary>
    /// Fills in default arguments per method without overwriting keys the caller supplied, and
    /// every call gets the build number v. A null dictionary is replaced, which is why args is
    /// passed by ref.
    /// </summary>
    private void CorrectMethodArgs(Methods method, ref Dictionary<string, string> args)
    {
        if(args == null)
            args = new Dictionary<string, string>();

        switch(method)
        {
            case Methods.Register:
                {
                    if(!args.ContainsKey("setter"))
                    {
                        string setterValue = GetSocialSetters();
                        if(!string.IsNullOrEmpty(setterValue))
                            args.Add("setter", setterValue);
                    }

                    if(!args.ContainsKey("uid")) args.Add("uid", UserInfo.GetDeviceID());

                    // dsync=1 is sent only while this device has never completed a sync.
                    if(!PlayerPrefs.HasKey("dsync") && !args.ContainsKey("dsync"))
                        args.Add("dsync", "1");

                }
                break;
            case Methods.GetInviteCode:
                {
                        if(!args.ContainsKey("uid")) args.Add("uid", UserInfo.GetDeviceID());
                }
                break;
            case Methods.JoinFriend:
                {
                        if(!args.ContainsKey("uid")) args.Add("uid", UserInfo.GetDeviceID());
                }
                break;
            case Methods.SaveUserData:
                {
                    if(!args.ContainsKey("uid")) args.Add("uid", UserInfo.GetDeviceID());

                }
                break;
        }

        if(!args.ContainsKey("v")) args.Add("v", NetworkConstants.Common.CURRENT_BUILD.ToString());
    }
    
    public void GetFile(Action<string> callback, string file)
    {
        // The file path travels in the data field, and the request goes through the signing
        // SendWWW path with no error handler.
        SendagainManager.HttpArguments requestParameters = new SendagainManager.HttpArguments(NetworkConstants.Common.FILE_SERVER_URL, file, false, true);
        SendWWW(requestParameters, callback, null);
    }
    
    /// <summary>
    /// Renders args as the inside of a JSON object. Values that look like an object, an array, or
    /// true/false in any case are inserted raw, and others are quoted, so {uid: abc, ok: TRUE}
    /// gives "uid": "abc", "ok": TRUE. Entries with a null key or value are logged and skipped.
    /// </summary>
    public string GetStringFromArgs(Dictionary<string, string> args)
    {
        List<string> _args = new List<string>();

        if(args != null)
        {
            foreach(KeyValuePair<string, string> k in args)
            {
                if(k.Value == null || k.Key == null)
                {
                    Debug.Log("NULL STRING: " + k.Key + "; " + k.Value);
                    continue;
                }
                
                bool isObject = k.Value.StartsWith("{") && k.Value.EndsWith("}");
                bool isArray = k.Value.StartsWith("[") && k.Value.EndsWith("]");
                bool isBoolean = (k.Value.ToUpper() == "TRUE" || k.Value.ToUpper() == "FALSE");
                
                if(isObject || isArray || isBoolean)
                {
                    _args.Add("\"" + k.Key + "\": " + k.Value);
                }
                else
                {
                    _args.Add("\"" + k.Key + "\": \"" + k.Value + "\"");
                }
            }
        }
        
        string res = string.Join(", ", _args.ToArray());
        return string.IsNullOrEmpty(res) ? string.Empty : res;
    }
    
    public void GetMethod(Methods method, Action<CustomDataTypes.JSON> onSuccess, Action<SendagainManager.HttpArguments> onError,
        Dictionary<string, string> args = null, bool forced = false)
    {
        GetMethod(NetworkConstants.Common.DATA_SERVER_URL, method, onSuccess, onError, args, forced);
    }
    
    /// <summary>
    /// Builds {"cmd": "&lt;method&gt;", ...args} and sends it through the signed worker queue. An
    /// empty URL fails immediately; an empty reply is reported as NonJSONResponse, and transport
    /// errors keep the code set by SendWWW.
    /// </summary>
    public void GetMethod(string url, Methods method, Action<CustomDataTypes.JSON> onSuccess, Action<SendagainManager.HttpArguments> onError,
        Dictionary<string, string> args = null, bool forced = false)
    {
        CorrectMethodArgs(method, ref args);
        
        string argsStr = GetStringFromArgs(args);
        argsStr = string.IsNullOrEmpty(argsStr) ? string.Empty : (", " + argsStr);
        
        // Example: JoinFriend with no args is sent as {"cmd": "joinfriend", "uid": "...", "v":
        // "..."}, with v quoted because it is neither an object, an array nor a boolean.
        SendagainManager.HttpArguments httpArgs = new SendagainManager.HttpArguments(url, "{\"cmd\": \"" + method.ToString().ToLower() + "\"" + argsStr + "}", true, forced);
        
        if(string.IsNullOrEmpty(url))
        {
            if(onError != null) onError(httpArgs);
            return;
        }

        SendWWW(httpArgs,
            delegate(string res)
            {
                string resultedString = res.Trim();
                if(string.IsNullOrEmpty(resultedString))
                {
                    httpArgs.errorCode = SendagainManager.ServerErrorCodes.NonJSONResponse;
                    if(onError != null) onError(httpArgs);
                    return;
                }
                
                CustomDataTypes.JSON json = new CustomDataTypes.JSON();
                json.serialized = resultedString;
                
                if(onSuccess != null) onSuccess(json);
            },
            onError, false
        );
    }
    
    /// <summary>
    /// Server keys use '#' where the local store uses '.', so "car#speed" becomes "car.speed".
    /// </summary>
    private static UserData.Data CreateUserDataFromJSON(CustomDataTypes.JSON data)
	{
		UserData.Data d = new UserData.Data("TEMP");

		CustomDataTypes.JSON intKeys = data.ToJSON("intKeys");

		foreach(KeyValuePair<string, object> field in intKeys.fields)
		{
			d.SetValue(field.Key.Replace("#", "."), intKeys.ToInt(field.Key), true, false);
		}
		
		CustomDataTypes.JSON strKeys = data.ToJSON("strKeys");
		
		foreach(KeyValuePair<string, object> field in strKeys.fields)
		{
			d.SetValueString(field.Key.Replace("#", "."), strKeys.ToString(field.Key), false);
		}

		return d;
	}

    /// <summary>
    /// Public entry point. It stores onSetData, then registers immediately if init already
    /// succeeded, or runs InitMain first. If init fails, callback still runs but no Register is
    /// sent.
    /// </summary>
    public static void Init(Action callback, Action<Dictionary<string, int>, Dictionary<string, string>> onSetData)
    {
        if (onSetData != null) onSetUserData = onSetData;

        if (instance.isInited)
        {
            Init_INTERNAL(callback, onSetData);
            return;
        }

        instance.InitMain(
            delegate ()
            {
                Init_INTERNAL(callback, onSetData);
            },
            delegate ()
            {
                if (callback != null) callback();
            });
    }

    /// <summary>
    /// Verifies the server envelope: the MD5 of the data field plus a fixed salt must equal hash,
    /// and data is then Base64-decoded into a JSON. A null input, a hash mismatch or a missing data
    /// field all give an empty JSON, which CheckForSync treats as having no data.
    /// </summary>
    private static CustomDataTypes.JSON GetCheckedUserData(CustomDataTypes.JSON data, bool noCheck = false)
    {
        CustomDataTypes.JSON result = new CustomDataTypes.JSON();
        if (data == null) return result;

        if (noCheck || Crypto.GetMd5(data.ToString("data").Trim() + "RESPONSE_HASH_SALT") == data.ToString("hash").Trim())
        {
            if (data.fields.ContainsKey("data"))
            {
                result.serialized = Encoding.Default.GetString(Convert.FromBase64String(data.ToString("data")));
            }
        }

        return result;
    }
    
    /// <summary>
    /// Sends Register, applies account details from the verified payload and keeps the raw response
    /// in remoteData for CheckForSync. Without a callback it sets isSyncRequired so that Update
    /// runs CheckForSync; with a callback, that callback runs instead.
    /// </summary>
    private static void Init_INTERNAL(Action callback, Action<Dictionary<string, int>, Dictionary<string, string>> onSetData,
        Action onError = null)
    {
        instance.GetMethod(Methods.Register,
            delegate (CustomDataTypes.JSON _data)
            {
                remoteData = _data;
                
                CustomDataTypes.JSON ops = GetCheckedUserData(_data);

                // Keeps the part before 'T', which is the date portion of an ISO-style timestamp.
                string[] registrationDate = ops.ToString("registered").Split(new char[] { 'T' });
                if (registrationDate.Length > 0)
                {
                    GoogleAnalytics.SetInstallDate(registrationDate[0]);
                }

                UserData.SetCheater(ops.ToBoolean("UserCheater"));

                if (ops.fields.ContainsKey("userId"))
                {
                    UserData.SetUserId(ops.ToString("userId"));
                }

                if (ops.fields.ContainsKey("invite"))
                {
                    UserData.SetInviteCode(ops.ToString("invite").ToUpper());
                }

                if (ops.fields.ContainsKey("collected") && ops.ToBoolean("collected"))
                {
                    ServerCommon.SetContactsAvailable();
                }
                
                if (ops.fields.ContainsKey("userData"))
                {
                    if (onSetData != null) onSetUserData = onSetData;
                }

                if (callback == null) instance.isSyncRequired = true;

                if (callback != null) callback();
            },
            delegate (SendagainManager.HttpArguments err)
            {
                // When onError is given, only onError runs; otherwise callback runs even on
                // failure.
                if (callback != null && onError == null) callback();

                if (onError != null) onError();
            },
            null
        );
    }

    /// <summary>
    /// atype 0, 1 and 2 grant cash, gold or a car with the given value; other types and entries
    /// without atype are ignored.
    /// </summary>
    private static void ApplyAwards(CustomDataTypes.JSON[] awards)
    {
        foreach (CustomDataTypes.JSON o in awards)
        {
            if (o.fields.ContainsKey("atype"))
            {
                int type = o.ToInt("atype");
                switch (type)
                {
                    case 0: ServerAward.GetAwardCash(o.ToInt("value")); break;
                    case 1: ServerAward.GetAwardGold(o.ToInt("value")); break;
                    case 2: ServerAward.GetAwardCar(o.ToInt("value")); break;
                }
            }
        }
    }

    /// <summary>
    /// Converts each entry and registers them with InviteFriends as one batch; a null array does
    /// nothing.
    /// </summary>
    private static void ApplyFriends(CustomDataTypes.JSON[] friends)
    {
        if (friends != null)
        {
            int limiter = friends.Length;

            ServerCommon.PlayerInfo[] registered = new ServerCommon.PlayerInfo[limiter];
            for (int i = 0; i < limiter; i++)
            {
                registered[i] = new ServerCommon.PlayerInfo(friends[i]);
            }

            InviteFriends.RegisterToCurrentStack(registered);
        }
    }
    
    /// <summary>
    /// Unlike CreateUserDataFromJSON, this keeps the '#' characters in keys.
    /// </summary>
    private static Dictionary<string, int> GetIntKeysFromData(CustomDataTypes.JSON data)
    {
        Dictionary<string, int> res = new Dictionary<string, int>();
        
        CustomDataTypes.JSON intKeys = data.ToJSON("intKeys");

        foreach (KeyValuePair<string, object> field in intKeys.fields)
        {
            res.Add(field.Key, intKeys.ToInt(field.Key));
        }

        return res;
    }

    private static Dictionary<string, string> GetStrKeysFromData(CustomDataTypes.JSON data)
    {
        Dictionary<string, string> res = new Dictionary<string, string>();

        CustomDataTypes.JSON strKeys = data.ToJSON("strKeys");

        foreach (KeyValuePair<string, object> field in strKeys.fields)
        {
            res.Add(field.Key, strKeys.ToString(field.Key));
        }

        return res;
    }

    /// <summary>
    /// Handles the stored Register response. Without verified data, or without userData, it only
    /// applies pending friends and awards. With a server save it shows that save's level, cash,
    /// gold and bought-car count, then branches on the dialog's two outcomes. isRegistered is set
    /// on every path (after the dialog when one is shown), which allows Synchronize to start
    /// uploading.
    /// </summary>
    public static void CheckForSync()
    {
        if(remoteData == null)
        {
            instance.isRegistered = true;
            return;
        }

        CustomDataTypes.JSON data = GetCheckedUserData(remoteData);
        if(data.fields.Count == 0)
        {
            instance.isRegistered = true;
            return;
        }

        if (!data.fields.ContainsKey("userData"))
        {
            if (data.fields.ContainsKey("nFriends"))
            {
                ApplyFriends(data.ToArray<CustomDataTypes.JSON>("nFriends"));
            }

            if (data.fields.ContainsKey("awards"))
            {
                ApplyAwards(data.ToArray<CustomDataTypes.JSON>("awards"));
            }

            instance.isRegistered = true;

            return;
        }

        UserData.Data d = CreateUserDataFromJSON(data.ToJSON("userData"));

        // Counts how many of the known cars the server copy has bought, for display in the dialog.
        int bought = 0;

        CarsInfo.Item[] items = Cars.GetItems();
        foreach (CarsInfo.Item i in items)
        {
            if (d.IsCarBought(i.id)) bought++;
        }

        WindowsExt.ShowLoadProgress(d.level, d.cash, d.gold, bought,
            delegate ()
            {
                // First branch loads the server copy: its keys go to onSetUserData, purchases are
                // rebuilt, tutorials are reset and the car shop is opened.
                CustomDataTypes.JSON checkedData = GetCheckedUserData(remoteData);

                CustomDataTypes.JSON user = checkedData.ToJSON("userData");
                if (onSetUserData != null && user.fields.Count > 0)
                {
                    Dictionary<string, int> intKeys = GetIntKeysFromData(user);
                    Dictionary<string, string> strKeys = GetStrKeysFromData(user);
                    onSetUserData(intKeys, strKeys);
                }

                PlayerPrefs.SetInt("dsync", 1);
                PlayerPrefs.Save();

                Cars.BuildCarPurchaseMap();

                Tutorials.ResetAll();

                Windows.CloseAllWindows(false);
                Windows.Show(Windows.Type.CarShop);

                if (checkedData.fields.ContainsKey("nFriends"))
                {
                    ApplyFriends(data.ToArray<CustomDataTypes.JSON>("nFriends"));
                }

                if (checkedData.fields.ContainsKey("awards"))
                {
                    ApplyAwards(data.ToArray<CustomDataTypes.JSON>("awards"));
                }

                instance.isRegistered = true;
                instance.isSyncRequired = false;
            },
            delegate ()
            {
                // Second branch keeps local data: pending retries are dropped, any unfinished
                // upload snapshot is forgotten, and resetFlag makes the next upload carry
                // nomerge=1.
                PlayerPrefs.SetInt("dsync", 1);
                PlayerPrefs.Save();

                SendagainManager.Reset();

                instance.sentData = string.Empty;
                instance.resetFlag = true;

                if (data.fields.ContainsKey("nFriends")) ApplyFriends(data.ToArray<CustomDataTypes.JSON>("nFriends"));
                if (data.fields.ContainsKey("awards")) ApplyAwards(data.ToArray<CustomDataTypes.JSON>("awards"));

                instance.isRegistered = true;
                instance.isSyncRequired = false;
            }
        );
    }
    #endregion

    private void OnDestroy()
    {
        // Stops the worker the same way when the object is destroyed.
        OnApplicationQuit();
    }

    private void OnApplicationQuit()
    {
        // .NET has no Thread.Abort: the worker ends after the request it is sending, once it is no longer the current one
        Thread worker = webThread;
        // Clearing the field first makes the worker's loop condition false; Join then blocks the
        // calling thread until the loop notices this and exits.
        webThread = null;
        if (worker != null)
            worker.Join();
    }

    /// <summary>
    /// Static, so the loop in the static wThread can compare itself against it; null means no
    /// worker should run.
    /// </summary>
    private static Thread webThread = null;
}
