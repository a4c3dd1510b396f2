/*
 * Routes sharing, inviting, photo fetching, leaderboard and achievement calls from static entry
 * points to per-network service objects held by one scene component. Awake stores that component
 * in a static field, and every static method and several nested services read it, so nothing here
 * works until the component has awoken. OnEnable and OnDisable call Init and Deinit on each
 * service; that is where the event-driven services attach and detach their plugin handlers. The
 * static Share and TakePhoto first check support, install state and the daily and count limits
 * kept in UserData. They then forward to the chosen service and, on success, log analytics and
 * bump the share counter; results come back through success and failure callbacks rather than
 * return values.
 */
using Facebook;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CustomDataTypes;

namespace ME
{
	public class SocialService : MonoBehaviourExt
	{
		#region Types
		
		/// <summary>
		/// Flag-style values with one bit per network, used by GetService and by the UserData share
		/// counters. AllowAll is zero and has no case in GetService, so asking for it yields null.
		/// </summary>
		public enum Type
		{
			AllowAll = 0,
			FacebookInvite = 1<<0,
			FacebookShare = 1<<1,
			Twitter = 1<<2,
			Instagram = 1<<3,
			SMS = 1<<4,
			Email = 1<<5,
			PhotoAlbum = 1<<6,
			DeviceCamera = 1<<7,
		}
		
		#endregion

		#region Fields

		/// <summary>
		/// Resources path that GetDefaultPhoto loads.
		/// </summary>
		public string					defaultPhotoPath;

		/// <summary>
		/// Both Facebook fields share one class. The one built with true accepts only Invite in
		/// IsSupported, skips FB.Init in Init and sends real app requests. The one built with false
		/// covers sharing and turns invites into a feed post.
		/// </summary>
		public FacebookSocialService	facebookInvite = new FacebookSocialService(true);
		public FacebookSocialService	facebook = new FacebookSocialService(false);
		public TwitterSocialService		twitter = new TwitterSocialService();
		public InstagramSocialService	instagram = new InstagramSocialService();
		public SMSSocialService			sms = new SMSSocialService();
		public EmailSocialService		email = new EmailSocialService();
		public GooglePlaySocialService	googlePlay = new GooglePlaySocialService();
		public GameCenterSocialService	gameCenter = new GameCenterSocialService();
		public DeviceCameraSocialService deviceCamera = new DeviceCameraSocialService();
		public PhotoAlbumSocialService	photoAlbum = new PhotoAlbumSocialService();

        /// <summary>
        /// Reads the static instance, so it needs Awake to have run first. It returns null when
        /// nothing loads at defaultPhotoPath, and otherwise the texture encoded as PNG bytes.
        /// </summary>
        public static byte[] GetDefaultPhoto()
        {
            Texture2D texture = Resources.Load<Texture2D>(instance.defaultPhotoPath);
            if (texture == null)
                return null;
            return texture.EncodeToPNG();
        }

		#endregion


        #region Getters

        /// <summary>
        /// Google Play is checked first and Game Center second, so Game Center would win if both
        /// reported installed. With the IsInstalled bodies in this class, Google Play always
        /// answers true and Game Center false, so the Google Play service is what comes back.
        /// </summary>
        public static ISocialAchievementService GetAchievementService()
        {
            ISocialAchievementService result = null;
            if (instance.googlePlay.IsInstalled())
                result = instance.googlePlay;
            if (instance.gameCenter.IsInstalled())
                result = instance.gameCenter;
            return result;
        }

		/// <summary>
		/// Maps one network flag to its service. Combined flags, AllowAll or any value without a
		/// case give null, so every caller null-checks. The game services are not reachable here;
		/// they come only from GetAchievementService.
		/// </summary>
		public static ISocialService GetService(Type type)
		{
			ISocialService result = null;
			switch (type)
			{
				case Type.FacebookInvite:
					result = instance.facebookInvite;
				break;
				case Type.FacebookShare:
					result = instance.facebook;
				break;
				case Type.Twitter:
					result = instance.twitter;
				break;
				case Type.Instagram:
					result = instance.instagram;
				break;
				case Type.SMS:
					result = instance.sms;
				break;
				case Type.Email:
					result = instance.email;
				break;
				case Type.DeviceCamera:
					result = instance.deviceCamera;
				break;
				case Type.PhotoAlbum:
					result = instance.photoAlbum;
				break;
			}
			return result;
		}

        #endregion

		#region Setup

		/// <summary>
		/// Set in Awake. Static helpers use it to reach the service fields, and nested services use
		/// it to run coroutines; if several components wake, the last one wins.
		/// </summary>
		private static SocialService instance;

		public void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// Runs on every enable, and OnDisable mirrors it, so handlers added in Init are removed
		/// again and are not stacked twice when the component is re-enabled.
		/// </summary>
		public void OnEnable()
		{
			twitter.Init();
			facebook.Init();
			facebookInvite.Init();
			sms.Init();
			email.Init();
			googlePlay.Init();
			gameCenter.Init();
			photoAlbum.Init();
			deviceCamera.Init();
			instagram.Init();
		}
		
		public void OnDisable()
		{
			twitter.Deinit();
			facebook.Deinit();
			facebookInvite.Deinit();
			sms.Deinit();
			email.Deinit();
			googlePlay.Deinit();
			gameCenter.Deinit();
			photoAlbum.Deinit();
			deviceCamera.Deinit();
			instagram.Deinit();
		}

		#endregion

		#region Achievements

		/// <summary>
		/// Does nothing when no achievement service is installed. The services open their UI only
		/// after a successful sign-in.
		/// </summary>
		public static void ShowLeaderboards()
		{
			ISocialAchievementService service = GetAchievementService();
			if (service != null)
				service.ShowLeaderboardUI();
		}

		public static void ShowAchievements()
		{
			ISocialAchievementService service = GetAchievementService();
			if (service != null)
				service.ShowAchievementsUI();
		}

		/// <summary>
		/// Returns silently when the map is unknown or has no leaderboard for this race type;
		/// otherwise it reports under that board id. The services drop the score if the user is not
		/// signed in.
		/// </summary>
		public static void SubmitScore(RaceController.RaceType raceType, int mapId, int score)
		{
			MapItemInfo mapInfo = Maps.GetMapInfo(mapId);
			if (mapInfo == null)
				return;
			string board = mapInfo.GetLeaderboardId(raceType);
			if (string.IsNullOrEmpty(board))
				return;
			ISocialAchievementService service = GetAchievementService();
			if (service != null)
				service.SubmitScore(board, score);
		}

		public static void SubmitScore(string board, int score)
		{
			ISocialAchievementService service = GetAchievementService();
			if (service != null)
				service.SubmitScore(board, score);
		}

		public static void SubmitAchievement(string achievementId, float progress)
		{
			ISocialAchievementService service = GetAchievementService();
			if (service != null)
				service.SubmitAchievement(achievementId, progress);
		}

		/// <summary>
		/// A coroutine, so it must be started with StartCoroutine. Waiting for end of frame lets
		/// rendering finish, so ReadPixels copies the completed frame into a screen-sized RGB
		/// texture with no alpha. The PNG bytes reach the callback before the texture is destroyed.
		/// </summary>
		public static IEnumerator TakeScreenshot(Action<byte[]> callback)
		{
			yield return new WaitForEndOfFrame();
			Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			texture.Apply(false, false);
			if (callback != null)
				callback(texture.EncodeToPNG());
			Destroy(texture);
		}

		#endregion

		#region Interfaces

		/// <summary>
		/// Ties a pair of callbacks to one login attempt. The constructor hands the pair to onInit,
		/// for example to add them to events, and then runs loginAction. Deinit passes the same
		/// pair to onDeinit to detach them and clears every field, so each helper serves a single
		/// attempt.
		/// </summary>
		public class LoginHelper<T1, T2>
		{
			private Action<T1, T2> onInit;
			private Action<T1, T2> onDeinit;
			private T1 onSuccess;
			private T2 onFailed;

			public LoginHelper(Action loginAction, Action<T1, T2> onInit, Action<T1, T2> onDeinit, T1 onSuccess, T2 onFailed)
			{
				this.onInit = onInit;
				this.onDeinit = onDeinit;
				this.onSuccess = onSuccess;
				this.onFailed = onFailed;
				// Hooking the callbacks before loginAction means a result raised during
				// loginAction still reaches them.
				this.onInit(this.onSuccess, this.onFailed);
				loginAction();
			}

			public void Deinit()
			{
				onDeinit(onSuccess, onFailed);
				onInit = null;
				onDeinit = null;
				onSuccess = default(T1);
				onFailed = default(T2);
			}
		}

		/// <summary>
		/// Common sign-in and lifecycle contract. SocialService.OnEnable and OnDisable drive Init
		/// and Deinit, and onFailed may be passed as null.
		/// </summary>
		public interface ISocialServiceBase
		{
			bool IsAuthenticated();
			void Authenticate(Action onSuccess, Action onFailed = null);
			bool IsInstalled();
			void Init();
			void Deinit();
		}

		/// <summary>
		/// Share comes in two forms: raw photo bytes plus text, or caption, text, picture link and
		/// link for a link-style post. TakePhoto hands back two PNG byte arrays, small first and
		/// large second; the services here build them with ResizeAndCrop at 64 and 256.
		/// </summary>
		public interface ISocialService : ISocialServiceBase
		{
			bool IsSupported(SocialChooserWindowEvent.Info.Type postType);
			void Share(byte[] photo, string text, Action onSuccess, Action onFailed);
			void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed);
			void Invite(string text, Action onSuccess, Action onFailed);
			void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed);
		}

		public interface ISocialAchievementService : ISocialServiceBase
		{
			void SubmitScore(string board, int score);
			void SubmitAchievement(string achievementId, float progress);
			void ShowLeaderboardUI();
			void ShowAchievementsUI();
		}

		/// <summary>
		/// IsInstalled answers false, so GetAchievementService never returns this service. The rest
		/// wraps Unity's Social API.
		/// </summary>
		public class GameCenterSocialService : ISocialServiceBase, ISocialAchievementService
		{
			public bool IsInstalled()
			{
				return false;
			}

			public void Init()
			{
			}
			
			public void Deinit()
			{
			}


			public bool IsAuthenticated()
			{
				return Social.localUser.authenticated;
			}

			/// <summary>
			/// Calls onSuccess at once when already signed in; otherwise it asks the active social
			/// platform to sign in the local user and reports the result through the callbacks.
			/// </summary>
			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (IsAuthenticated())
				{
					if (onSuccess != null)
						onSuccess();
				}
				else
				{
					Social.Active.Authenticate(Social.localUser, (success) =>
					{
						if (success)
						{
							if (onSuccess != null)
								onSuccess();
						}
						else
						{
							if (onFailed != null)
								onFailed();
						}
					});
				}

			}

			public void ShowLeaderboardUI()
			{
				// The UI opens only after a successful sign-in. No failure callback is passed, so
				// a failed sign-in shows nothing.
				Authenticate(() => { Social.ShowLeaderboardUI(); });

			}

			public void ShowAchievementsUI()
			{
				Authenticate(() => { Social.ShowAchievementsUI(); });
			}

			/// <summary>
			/// A score is dropped when the user is not signed in, and the report's result is
			/// ignored.
			/// </summary>
			public void SubmitScore(string board, int score)
			{
				if (!IsAuthenticated())
					return;
				Social.ReportScore(score, board, (success) => { });
			}

			public void SubmitAchievement(string achievementId, float progress)
			{
				if (!IsAuthenticated())
					return;

				// Progress is taken as a fraction and passed through Clamped(0, 1). ReportProgress
				// expects a percentage, so it is scaled by 100; for example 0.45 is reported as
				// 45.
				progress = progress.Clamped(0, 1);

				Social.ReportProgress(achievementId, progress * 100d, (success) => { });
			}
		}

		public class GooglePlaySocialService : ISocialServiceBase, ISocialAchievementService
		{
			public bool IsInstalled()
			{
				return true;
			}

			/// <summary>
			/// Activate makes Play Games the active Social implementation, so the Social calls in
			/// this class go to Google Play. Debug logging is switched off first.
			/// </summary>
			public void Init()
			{
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
				GooglePlayGames.PlayGamesPlatform.Activate();
			}

			public void Deinit()
			{
			}


			public bool IsAuthenticated()
			{
				// Reads Social.Active, which Init has pointed at Play Games.
				return Social.Active.localUser.authenticated;
			}

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (IsAuthenticated())
				{
					if (onSuccess != null)
						onSuccess();
				}
				else
				{
					// Same flow as the Game Center service: success comes at once when already
					// signed in, and otherwise the platform's sign-in result picks the callback.
					Social.Active.Authenticate(Social.Active.localUser, (success) =>
					{
						if (success)
						{
							if (onSuccess != null)
								onSuccess();
						}
						else
						{
							if (onFailed != null)
								onFailed();
						}
					});
				}
			}

			public void ShowLeaderboardUI()
			{
				Authenticate(() => { Social.ShowLeaderboardUI(); });
			}

			public void ShowAchievementsUI()
			{
				Authenticate(() => { Social.ShowAchievementsUI(); });
			}

			public void SubmitScore(string board, int score)
			{
				if (!IsAuthenticated())
					return;
				Social.ReportScore(score, board, (success) => { });
			}

			public void SubmitAchievement(string achievementId, float progress)
			{
				if (!IsAuthenticated())
					return;

				// Same scaling as the Game Center service: a 0..1 fraction becomes a 0..100
				// percentage, so 0.8 is reported as 80.
				progress = progress.Clamped(0, 1);

				Social.ReportProgress(achievementId, progress * 100d, (success) => { });
			}
		}

		/// <summary>
		/// IsSupported answers false for every post type, so the static IsValid checks reject
		/// Instagram before any Share or TakePhoto here runs through SocialService.Share or
		/// TakePhoto. Posting goes through MEInstagramService.
		/// </summary>
		public class InstagramSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.ShareMessage | SocialChooserWindowEvent.Info.Type.SharePhoto | SocialChooserWindowEvent.Info.Type.TakePhoto;
			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				return false;
			}

			public bool IsInstalled()
			{
				// Install check by Android package name.
				return ApplicationInstalled.CheckInstalledPackage("com.instagram.android");
			}

			public void Init()
			{
				MEInstagramService.Init();
			}

			public void Deinit()
			{
			}


			public bool IsAuthenticated()
			{
				return false;
			}

			/// <summary>
			/// Instagram has no sign-in step here; Authenticate always reports failure.
			/// </summary>
			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				MEInstagramService.PostImage(photo, text, onSuccess, onFailed);
			}

			/// <summary>
			/// The link form has no photo of its own, so it posts GetDefaultPhoto's bytes with the
			/// text. Caption and both links are not sent, and the photo is null when the default
			/// path loads nothing.
			/// </summary>
			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				var photo = SocialService.GetDefaultPhoto();
				MEInstagramService.PostImage(photo, text, onSuccess, onFailed);
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				Debug.LogWarning("Instagram service doesn't support invite");
				if (onFailed != null)
					onFailed();
			}

			/// <summary>
			/// Fetches the account avatar and returns small and large PNGs. A null texture and the
			/// fetch's own failure callback both end in onFailed.
			/// </summary>
			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				MEInstagramService.GetAvatar((originalTexture) =>
				{
					if (originalTexture == null)
					{
						if (onFailed != null)
							onFailed();
					}
					else
					{
						Texture2D small = originalTexture.ResizeAndCrop(64);
						Texture2D big = originalTexture.ResizeAndCrop(256);

						if (onSuccess != null)
							onSuccess(small.EncodeToPNG(), big.EncodeToPNG());						
					}
				}, () =>
				    {
				        if (onFailed != null)
				            onFailed();
				    });
			}
		}

		/// <summary>
		/// Turned off on tablets: IsSupported and IsInstalled both depend on
		/// NaturalOrientation.IsTablet. Every send path opens the Android SMS composer with the
		/// text only, so photos, captions and links are dropped, and after opening the composer
		/// none of these methods calls onSuccess.
		/// </summary>
		public class SMSSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.Invite | SocialChooserWindowEvent.Info.Type.ShareMessage | SocialChooserWindowEvent.Info.Type.SharePhoto;
			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				// A post type passes when all of its bits fall inside the supported mask and the
				// device is not a tablet. For example, Invite passes on a phone, while TakePhoto
				// never does.
				return ((supported & postType) == postType) && !NaturalOrientation.IsTablet();
			}

			public bool IsInstalled()
			{
				return !NaturalOrientation.IsTablet();
			}

			public void Init()
			{
			}

			public void Deinit()
			{
			}


			public bool IsAuthenticated()
			{
				return false;
			}

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					EtceteraAndroid.showSMSComposer(text);
				}
			}

			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					EtceteraAndroid.showSMSComposer(text);
				}
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					EtceteraAndroid.showSMSComposer(text);
				}
			}

			/// <summary>
			/// The SMS service cannot supply a photo.
			/// </summary>
			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}
		}
		/// <summary>
		/// Sends through MailService with an empty recipient. The photo-bytes Share and Invite use
		/// a localized header as the subject, the link form uses the caption, and the photo bytes
		/// are not attached. As with SMS, onSuccess is not called after the mail call.
		/// </summary>
		public class EmailSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.Invite | SocialChooserWindowEvent.Info.Type.ShareMessage | SocialChooserWindowEvent.Info.Type.SharePhoto;
			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				// Passes only when every bit of postType is in the mask: ShareMessage passes,
				// while TakePhoto does not.
				return (supported & postType) == postType;
			}

			public bool IsInstalled()
			{
				return true;
			}

			public void Init()
			{
			}

			public void Deinit()
			{
			}


			public bool IsAuthenticated()
			{
				return false;
			}

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					MailService.SendMail(string.Empty, "SocialService.Email.Share.Header".Localize(), text);
				}
			}

			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					MailService.SendMail(string.Empty, caption, text);
				}
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				if (!IsInstalled())
				{
					if (onFailed != null)
						onFailed();
				}
				else
				{
					MailService.SendMail(string.Empty, "SocialService.Email.Share.Header".Localize(), text);
				}
			}

			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}
		}

		/// <summary>
		/// Tracks one pending request at a time in shared fields. Share, Invite and TakePhoto store
		/// their callbacks, sign in if needed, then attach a handler to requestDidFinishEvent that
		/// runs the stored success callback and detaches itself. Because the fields are shared, a
		/// second request started before the first finishes replaces the first one's callbacks.
		/// </summary>
		public class TwitterSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.ShareMessage | SocialChooserWindowEvent.Info.Type.SharePhoto | SocialChooserWindowEvent.Info.Type.TakePhoto | SocialChooserWindowEvent.Info.Type.Invite;

			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				return (supported & postType) == postType;
			}

			public bool IsInstalled()
			{
				return ApplicationInstalled.CheckInstalledPackage("com.twitter.android");
			}

			public bool IsAuthenticated()
			{
				return TwitterAndroid.isLoggedIn();
			}

			/// <summary>
			/// Helper for a login in progress; its success and failure lambdas detach it and set
			/// this field back to null.
			/// </summary>
			private LoginHelper<Action<string>, Action<string>> login;
			private Action onSuccessTwitter, onLoginned;
			private Action<Texture2D> onSucessTwitterPhoto;
			private Action onFailedTwitter;

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (IsAuthenticated())
				{
					if (onSuccess != null)
						onSuccess();
				}
				else
				{
					// LoginHelper attaches the two lambdas below to the login events, then opens
					// the login dialog. Whichever event fires runs the caller's callback and
					// detaches both handlers.
					login = new LoginHelper<Action<string>, Action<string>>(() =>
					{
						TwitterAndroid.showLoginDialog();
					},
					(success, failed) =>
					{
						TwitterManager.loginSucceededEvent += success;
						TwitterManager.loginFailedEvent += failed;
					},
					(success, failed) =>
					{
						TwitterManager.loginSucceededEvent -= success;
						TwitterManager.loginFailedEvent -= failed;
					},
					(username) =>
					{
						if (onSuccess != null)
							onSuccess();
						if (login != null)
							login.Deinit();
						login = null;
					},
					(error) =>
					{
						if (onFailed != null)
							onFailed();
						if (login != null)
							login.Deinit();
						login = null;
					});
				}
			}

			public void Init()
			{
				// Adds long-lived handlers for login results and failed requests, then initialises
				// the Twitter plugin with the app's consumer credentials.
				TwitterManager.loginSucceededEvent += TwitterLoginDidSucceedEvent;
				TwitterManager.loginFailedEvent += TwitterLoginDidFailEvent;
				TwitterManager.requestDidFailEvent += TwitterRequestFailedEvent;
				TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
			}
			
			public void Deinit()
			{
				TwitterManager.loginSucceededEvent -= TwitterLoginDidSucceedEvent;
				TwitterManager.loginFailedEvent -= TwitterLoginDidFailEvent;
				TwitterManager.requestDidFailEvent -= TwitterRequestFailedEvent;
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				onSuccessTwitter = onSuccess;
				onFailedTwitter = onFailed;
				// Status text is cut to its first 140 characters; a 150-character text keeps
				// characters 0 to 139. A null text throws at the Length check.
				if (text.Length > 140)
					text = text.Substring(0, 140);
				// The finish handler is added only after sign-in succeeds, just before posting. On
				// sign-in failure onFailed runs directly, and the stored callbacks stay as they
				// are.
				Authenticate(() => { TwitterManager.requestDidFinishEvent += OnSuccessedPost; TwitterAndroid.postStatusUpdate(text, photo); }, () => { if (onFailed != null) onFailed(); });
			}

			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				onSuccessTwitter = onSuccess;
				onFailedTwitter = onFailed;
				if (text.Length > 140)
					text = text.Substring(0, 140);
				Authenticate(() => { TwitterManager.requestDidFinishEvent += OnSuccessedPost; TwitterAndroid.postStatusUpdate(text); }, () => { if (onFailed != null) onFailed(); });
			}

			/// <summary>
			/// Detaches itself and clears both stored callbacks after reporting, so a later
			/// request's completion is not reported to this caller.
			/// </summary>
			private void OnSuccessedPost(object response)
			{
				if (onSuccessTwitter != null)
					onSuccessTwitter();
				TwitterManager.requestDidFinishEvent -= OnSuccessedPost;
				onSuccessTwitter = null;
				onFailedTwitter = null;
			}

			/// <summary>
			/// Invite posts the text as a status update without the 140-character cut that Share
			/// applies.
			/// </summary>
			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				onSuccessTwitter = onSuccess;
				onFailedTwitter = onFailed;
				Authenticate(() => { TwitterManager.requestDidFinishEvent += OnSuccessedPost; TwitterAndroid.postStatusUpdate(text); }, () => { if (onFailed != null) onFailed(); });
			}

			/// <summary>
			/// Handles the verify_credentials response started by TakePhoto. The response is
			/// re-encoded to JSON text and parsed. When profile_image_url is present, the image is
			/// downloaded on the singleton's coroutine runner and handed to the stored photo
			/// callback; otherwise the stored failure runs and both callbacks are cleared.
			/// </summary>
			private void OnGotUserInfo(object response)
			{
				TwitterManager.requestDidFinishEvent -= OnGotUserInfo;
				JSON user = new JSON { serialized = Prime31.Json.encode(response).Trim() };
				if (user.fields.ContainsKey("profile_image_url"))
				{
					instance.StartCoroutine(Strings.GetTextureFromUrl(user.ToString("profile_image_url"), onSucessTwitterPhoto, onFailedTwitter));
				}
				else
				{
					if (onFailedTwitter != null)
						onFailedTwitter();
					onFailedTwitter = null;
					onSucessTwitterPhoto = null;
				}
			}

			/// <summary>
			/// The photo callback is built before the request so that OnGotUserInfo can find it.
			/// After sign-in, TakePhoto asks for the signed-in account's own credentials, which
			/// carry the profile image URL.
			/// </summary>
			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				onSucessTwitterPhoto = (Texture2D originalTexture) =>
				{
					if (originalTexture == null)
					{
						if (onFailed != null)
							onFailed();
					}
					else
					{
						Texture2D small = originalTexture.ResizeAndCrop(64);
						Texture2D big = originalTexture.ResizeAndCrop(256);
						
						if (onSuccess != null)
							onSuccess(small.EncodeToPNG(), big.EncodeToPNG());

						onSucessTwitterPhoto = null;
						onFailedTwitter = null;
					}
				};
				onFailedTwitter = onFailed;
				Authenticate(() => { TwitterManager.requestDidFinishEvent += OnGotUserInfo; TwitterAndroid.performRequest("GET", "/1.1/account/verify_credentials.json", null); }, () => { if (onFailed != null) onFailed(); });
			}

			/// <summary>
			/// Runs and clears onLoginned once per successful login event.
			/// </summary>
			private void TwitterLoginDidSucceedEvent(string username)
			{
				if (onLoginned != null)
					onLoginned();
				onLoginned = null;
			}

			/// <summary>
			/// Only clears the stored failure callback; the caller hears about a login failure
			/// through the LoginHelper handlers.
			/// </summary>
			private void TwitterLoginDidFailEvent(string error)
			{
				onFailedTwitter = null;
			}

			/// <summary>
			/// A failed request reports to whichever failure callback is stored, then clears both
			/// stored callbacks.
			/// </summary>
			private void TwitterRequestFailedEvent(string error)
			{
				if (onFailedTwitter != null)
					onFailedTwitter();
				onSuccessTwitter = null;
				onFailedTwitter = null;
			}
		}

		/// <summary>
		/// Wraps the Facebook SDK through FB. On the sharing instance, a fresh login by default
		/// also starts a friend sync that registers friends with ServerCommon. The invite flag
		/// chosen at construction decides how IsSupported, Init and Invite behave.
		/// </summary>
		public class FacebookSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supportedInvite = SocialChooserWindowEvent.Info.Type.Invite;
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.SharePhoto | SocialChooserWindowEvent.Info.Type.TakePhoto | SocialChooserWindowEvent.Info.Type.ShareMessage | SocialChooserWindowEvent.Info.Type.Invite;

			private bool invite = false;

			public FacebookSocialService(bool invite)
			{
				this.invite = invite;
			}

			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				// The invite instance accepts only the exact Invite flag; the sharing instance
				// accepts any post type whose bits all fall inside the supported mask.
				if (invite)
					return (SocialChooserWindowEvent.Info.Type.Invite & postType) == postType;
				return (supported & postType) == postType;
			}

			public bool IsInstalled()
			{
				return ApplicationInstalled.CheckInstalledPackage("com.facebook.katana");
			}

			public bool IsAuthenticated()
			{
				return FB.IsLoggedIn;
			}

			/// <summary>
			/// Clears the in-progress flag after five seconds whatever state the sync is in, so the
			/// flag does not stay set if no callback ever arrives.
			/// </summary>
			private IEnumerator StopFriendsProgress()
			{
				yield return new WaitForSeconds(5);
				ServerCommon.facebookFriendsInProgress = false;
			}

			/// <summary>
			/// Needs FB to be initialised. It marks a sync in progress, then checks whether
			/// user_friends is granted. After sign-in it loads in-game friends, then invitable
			/// friends excluding those names, registers each list with ServerCommon, and stores the
			/// user id as the social id for both friend types. Each failure path clears the
			/// in-progress flag.
			/// </summary>
			private void GetFriends_INTERNAL()
			{
				if (!FB.IsInitialized)
					return;
				ServerCommon.facebookFriendsInProgress = true;
				instance.StartCoroutine(StopFriendsProgress());
				FB.API("me/permissions", HttpMethod.GET, result =>
				{
					if (!string.IsNullOrEmpty(result.Error))
					{
						ServerCommon.facebookFriendsInProgress = false;
						return;
					}
					JSON jresult = new JSON { serialized = result.Text.Trim() };
					JSON[] permissions = jresult.ToArray<JSON>("data");
					string permission = "user_friends";
					string permissionStatus = "granted";
					bool garanted = false;
					foreach (var perm in permissions)
					{
						if (perm.ToString("permission") == permission && perm.ToString("status") == permissionStatus)
						{
							garanted = true;
							break;
						}
					}
					// Logging out makes the Authenticate below run a fresh login, which asks for
					// user_friends again.
					if (!garanted)
						FB.Logout();
					// getFriends is false so this login does not start a second sync from inside
					// the first.
					Authenticate(() =>
					{
						GetFriends(friends =>
						{
							ServerCommon.RegisterSocialFriends(friends, ServerCommon.FriendInfo.Type.FacebookInGame);
							GetFriends(friendsOther =>
							{
								ServerCommon.RegisterSocialFriends(friendsOther, ServerCommon.FriendInfo.Type.FacebookOther);
								ServerCommon.facebookFriendsInProgress = false;
							}, () =>
							{
								ServerCommon.facebookFriendsInProgress = false;
							}, false, friends);
						}, () =>
						{
							ServerCommon.facebookFriendsInProgress = false;
						}, true);
						// The social ids are stored as soon as the friend requests start, without
						// waiting for their results.
						UserInfo.SetSocialID(ServerCommon.FriendInfo.Type.FacebookInGame, FB.UserId);
						UserInfo.SetSocialID(ServerCommon.FriendInfo.Type.FacebookOther, FB.UserId);
					},
				                () =>
				                {
				                    ServerCommon.facebookFriendsInProgress = false;
				                },	false);
				});
			}

			/// <summary>
			/// The interface form always asks for the friend sync after a fresh login.
			/// </summary>
			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				Authenticate(onSuccess, onFailed, true);
			}

			public void Authenticate(Action onSuccess, Action onFailed, bool getFriends)
			{
				if (IsAuthenticated())
				{
					if (onSuccess != null)
						onSuccess();
				}
				else
				{
					// When not signed in, it initialises the SDK and logs in asking for email,
					// publish and friends permissions. Success needs both no error and a non-empty
					// user id. The PlayerPrefs flag records a successful login; OnInit reads it on
					// later starts to sign in again.
					FB.Init(() =>
					{
						FB.Login("email, publish_actions, user_friends", (result) =>
						{
							if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(FB.UserId))
							{
								if (onFailed != null)
									onFailed();
							}
							else
							{
								PlayerPrefs.SetInt("ME.SocialService.Facebook.Auth", 1);
								if (getFriends)
									GetFriends_INTERNAL();
								if (onSuccess != null)
									onSuccess();
							}
						});
					}, "YOUR_FACEBOOK_APP_ID", true, true, true, false, true);
				}
			}

			/// <summary>
			/// Fetches one page of up to 100 friends, either those with the app (appInstalled true,
			/// with the installed field) or invitable ones with a square picture. Each kept entry
			/// becomes a FriendInfo with a random bot avatar and car. onSuccess fires once with the
			/// list after every entry has been counted, skipped entries and finished or failed
			/// picture loads included.
			/// </summary>
			public void GetFriends(Action<List<ServerCommon.FriendInfo>> onSuccess, Action onFailed, bool appInstalled = false, List<ServerCommon.FriendInfo> exclude = null)
			{
				if (!IsAuthenticated())
				{
					if (onFailed != null)
						onFailed();
					return;
				}
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				if (appInstalled)
					dictionary.Add("fields", "id,name,installed");
				else
					dictionary.Add("fields", "id,name,picture.type(square)");
				dictionary.Add("limit", "100");
				dictionary.Add("offset", "0");
				FB.API(appInstalled ? "/me/friends" : "/me/invitable_friends", HttpMethod.GET, (result) =>
				{
					if (!string.IsNullOrEmpty(result.Error))
					{
						if (onFailed != null)
							onFailed();
						return;
					}
					JSON jresult = new JSON { serialized = result.Text.Trim() };
					if (!jresult.fields.ContainsKey("data"))
					{
						if (onFailed != null)
							onFailed();
						return;
					}
					JSON[] friends = jresult.ToArray<JSON>("data");
					int count = friends.Length;
					int counter = 0;
					var sent = false;
					var fResult = new List<ServerCommon.FriendInfo>();
					// Counts one finished entry and, when the count reaches the entry total,
					// delivers the list once, guarded by sent. Example: with 3 entries, one
					// excluded and two pictures loaded, the counter goes 1, 2, 3 and delivery
					// happens on the third.
					Action increaseAndCheck = () =>
					{
						++counter;
						if (counter == count || count == 0)
						{
							if (!sent)
							{
								sent = true;
								onSuccess(fResult);
							}
						}
					};
					// With no entries the loop never runs, so the empty list is delivered here.
					if (count == 0)
						increaseAndCheck();
					for (int i = 0; i < count; ++i)
					{
						string name = friends[i].ToString("name");
						var excluded = false;
						if (exclude != null)
						{
							foreach (var exc in exclude)
							{
								// Exclusion matches on display name, not on id.
								if (name == exc.info.username)
									excluded = true;
							}
						}
						if (excluded)
						{
							increaseAndCheck();
							continue;
						}
						// In installed mode, entries whose installed field is false are skipped.
						if (appInstalled && appInstalled != friends[i].ToBoolean("installed"))
						{
							increaseAndCheck();
							continue;
						}
						string id = friends[i].ToString("id");
						JSON picture = friends[i].ToJSON("picture");
						string photoUrl = string.Empty;
						if (!appInstalled)
						{
							JSON data = picture.ToJSON("data");
							if (data != null)
								photoUrl = data.ToString("url");
						}
						// The random bot avatar and car give each friend a look before its picture
						// loads; a successful load replaces the avatar.
						var item = Bots.GetRandomItem();
						var botAvatar = item.GetAvatarSmall();
						var playerInfo = new ServerCommon.PlayerInfo(name, botAvatar, Cars.GetRandomId(), 0, 0, 0, 0, 0, false);
						var friend = new ServerCommon.FriendInfo();
						friend.info = playerInfo;
						friend.type = appInstalled ? ServerCommon.FriendInfo.Type.FacebookInGame : ServerCommon.FriendInfo.Type.FacebookOther;
						friend.id = id;
						// The friend is added before the id check, so an entry with no id is still
						// returned, only without a picture.
						fResult.Add(friend);
						if (string.IsNullOrEmpty(id))
						{
							increaseAndCheck();
							continue;
						}
						if (appInstalled)
						{
							Action<string, ServerCommon.FriendInfo> getPhoto = (userId, info) =>
							{
								// Installed friends get their picture through TakePhoto with
								// successOnDefault true, so a default silhouette still counts.
								// Only the small PNG is decoded into the avatar.
								TakePhoto((small, large) =>
								{
									var avatar = new Texture2D(1, 1);
									avatar.LoadImage(small);
									info.info.avatar = avatar;
									increaseAndCheck();
								}, () =>
								{
									increaseAndCheck();
								}, userId, true);
							};
							getPhoto(id, friend);
						}
						else
						{
							Action<string, ServerCommon.FriendInfo> getPhoto = (url, info) =>
							{
								// Invitable friends: the picture URL from the listing is
								// downloaded and cut to the small size. A failed or null download
								// still counts the entry.
								instance.StartCoroutine(Strings.GetTextureFromUrl(url, (originalTexture) =>
								{
									if (originalTexture == null)
									{
										increaseAndCheck();
									}
									else
									{
										Texture2D small = originalTexture.ResizeAndCrop(64);
										info.info.avatar = small;
										increaseAndCheck();
									}
								}, () =>
								{
									increaseAndCheck();
								}));
							};
							getPhoto(photoUrl, friend);
						}
					}
				}, dictionary);
			}

			/// <summary>
			/// Only the sharing instance initialises the SDK; OnInit then restores an earlier
			/// login.
			/// </summary>
			public void Init()
			{
				if (!invite)
					FB.Init(OnInit, "YOUR_FACEBOOK_APP_ID", true, true, true, false, true);
			}

			private void OnInit()
			{
				// Signs in again only if a login has succeeded before on this device, then runs
				// the friend sync. When a new login is needed, Authenticate itself also starts a
				// sync before this callback runs.
				if (PlayerPrefs.GetInt("ME.SocialService.Facebook.Auth", 0) == 1)
				{
					Authenticate(() =>
					{
						GetFriends_INTERNAL();
					});
				}
			}

			public void Deinit()
			{
			}

			/// <summary>
			/// Reads the name field of the signed-in user's profile once sign-in succeeds.
			/// </summary>
			public void GetUserName(Action<string> onSuccess, Action onFailed)
			{
				Authenticate(() =>
				             {
					FB.API("me", HttpMethod.GET, (result) =>
					{
						if (!string.IsNullOrEmpty(result.Error))
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						var jresult = new JSON { serialized = result.Text.Trim() };
						if (onSuccess != null)
							onSuccess(jresult.ToString("name"));
					});
				             }, () =>
				             {
					if (onFailed != null)
						onFailed();
				             });
			}

			/// <summary>
			/// Uploads the photo bytes to the user's photos as a multipart form, with the text as
			/// the message.
			/// </summary>
			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				Authenticate(() => 
				             {
					WWWForm form = new WWWForm();
					form.AddBinaryData("image", photo, "TempScreenshot.png");
					form.AddField("message", text);
					FB.API("me/photos", HttpMethod.POST, (result) => 
					{
						if (!string.IsNullOrEmpty(result.Error))
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						if (onSuccess != null)
							onSuccess();
					}, form);
				             }, () =>
				             {
					if (onFailed != null)
						onFailed();
				             });
			}

			/// <summary>
			/// Link-style post through the feed dialog. Caption, text, picture link and link fill
			/// their matching arguments, and the rest are empty.
			/// </summary>
			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				Authenticate(() => 
				          {
					FB.Feed(string.Empty, link, caption, string.Empty, text, pictureLink, string.Empty, string.Empty, string.Empty, string.Empty, new Dictionary<string, string[]>(), (result) =>
					{
						if (!string.IsNullOrEmpty(result.Error))
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						if (onSuccess != null)
							onSuccess();
					});
				}, 
				                        () =>
				{
					if (onFailed != null)
						onFailed();
				});
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				Invite(text, onSuccess, onFailed, new string[0]);
			}

			public void Invite(string text, Action onSuccess, Action onFailed, string to)
			{
				Invite(text, onSuccess, onFailed, new string[] { to });
			}

			/// <summary>
			/// The sharing instance turns an invite into a feed post, formatting a localized header
			/// with the invite link. The invite instance sends an app request, and an empty
			/// recipient list is passed as null. Success requires the response to list at least one
			/// recipient under to; otherwise onFailed runs.
			/// </summary>
			public void Invite(string text, Action onSuccess, Action onFailed, string[] to)
			{
				if (!invite)
				{
					Share(string.Format("Social.Share.Message.Header".Localize(), "http://share.example/invite"), text, "http://studio.example/rs/sharepicture.png", "http://share.example/invite", onSuccess, onFailed);
					return;
				}
				Authenticate(() => 
				          {
					FB.AppRequest(text, (to != null && to.Length > 0) ? to : null, null, null, null, "{}", string.Empty, (result) =>
					{
						if (!string.IsNullOrEmpty(result.Error))
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						var jresult = new JSON { serialized = result.Text.Trim() };
						if (jresult != null)
						{
							string[] tos = jresult.ToArray<string>("to");
							if (tos != null && tos.Length > 0)
							{
								if (onSuccess != null)
									onSuccess();
								return;
							}
						}
						if (onFailed != null)
							onFailed();
					});
				}, 
				                        () =>
				{
					if (onFailed != null)
						onFailed();
				});
			}

			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				TakePhoto(onSuccess, onFailed, string.Empty, false);
			}
			
			/// <summary>
			/// Asks for the user's large picture as JSON rather than a redirect, so the url and
			/// is_silhouette fields can be read; an empty userId means the signed-in user. A
			/// default silhouette counts as failure unless successOnDefault is set. The download
			/// becomes small and large PNGs.
			/// </summary>
			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed, string userId, bool successOnDefault)
			{
				Authenticate(() => 
				          {
					if (string.IsNullOrEmpty(userId))
						userId = FB.UserId;
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("type", "large");
					dictionary.Add("redirect", "false");
					FB.API("/" + userId + "/picture", HttpMethod.GET, (result) => 
					{
						if (!string.IsNullOrEmpty(result.Error))
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						var jresult = new JSON { serialized = result.Text.Trim() };
						var data = jresult.ToJSON("data");
						bool isSilhouette = data.ToBoolean("is_silhouette");
						if (!isSilhouette || successOnDefault)
						{
							string url = data.ToString("url");
							instance.StartCoroutine(Strings.GetTextureFromUrl(url, (originalTexture) =>
							{
								if (originalTexture == null)
								{
									if (onFailed != null)
										onFailed();
								}
								else
								{
									Texture2D small = originalTexture.ResizeAndCrop(64);
									Texture2D big = originalTexture.ResizeAndCrop(256);
									
									if (onSuccess != null)
										onSuccess(small.EncodeToPNG(), big.EncodeToPNG());						
								}
							}, () =>
							{
								if (onFailed != null)
									onFailed();
							}));
						}
						else if (onFailed != null)
						{
							onFailed();
						}
					}, dictionary);
				}, () =>
				{
					if (onFailed != null)
						onFailed();
				});
			}
		}

		/// <summary>
		/// Only TakePhoto does real work here: it stores the callbacks and opens the camera prompt.
		/// The result comes back through the photo chooser events attached in Init, so Init must
		/// have run; every other method fails at once.
		/// </summary>
		public class DeviceCameraSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.TakePhoto;

			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				return (supported & postType) == postType;
			}

			private Action<byte[], byte[]> onSuccess;
			private Action onFailed;

			public void Init()
			{
				EtceteraAndroidManager.photoChooserSucceededEvent += OnSuccess;
				EtceteraAndroidManager.photoChooserCancelledEvent += OnFailed;
			}
			
			public void Deinit()
			{
				EtceteraAndroidManager.photoChooserSucceededEvent -= OnSuccess;
				EtceteraAndroidManager.photoChooserCancelledEvent -= OnFailed;
			}

			public bool IsInstalled()
			{
				return true;
			}

			public bool IsAuthenticated()
			{
				return false;
			}

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}

			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				this.onSuccess = onSuccess;
				this.onFailed = onFailed;
				EtceteraAndroid.promptToTakePhoto("tempCameraPicture.jpg");
			}

			/// <summary>
			/// Loads the image from the path the event supplies and returns small and large PNGs. A
			/// missing texture or a null resize result ends in onFailed, and the stored callbacks
			/// are kept after use.
			/// </summary>
			private void OnSuccess(string path)
			{
				Action<Texture2D> after = (originalTexture) =>
				{
					if (originalTexture == null)
					{
						if (onFailed != null)
							onFailed();
					}
					else
					{
						Texture2D small = originalTexture.ResizeAndCrop(64);
						Texture2D big = originalTexture.ResizeAndCrop(256);
						
						if (small == null || big == null)
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						if (onSuccess != null)
							onSuccess(small.EncodeToPNG(), big.EncodeToPNG());
					}
				};
				after(EtceteraAndroid.textureFromFileAtPath(path));
			}

			/// <summary>
			/// Cancelling the chooser reports to the stored failure callback.
			/// </summary>
			private void OnFailed()
			{
				if (onFailed != null)
					onFailed();
			}
		}
		/// <summary>
		/// Works like the camera service but through the album picker events. Share saves photo
		/// bytes to the gallery with the text, and null bytes fail at once.
		/// </summary>
		public class PhotoAlbumSocialService : ISocialServiceBase, ISocialService
		{
			public const SocialChooserWindowEvent.Info.Type supported = SocialChooserWindowEvent.Info.Type.SharePhoto | SocialChooserWindowEvent.Info.Type.TakePhoto;
			public bool IsSupported(SocialChooserWindowEvent.Info.Type postType)
			{
				return (supported & postType) == postType;
			}

			private Action<byte[], byte[]> onSuccess;
			private Action onFailed;
			
			public void Init()
			{
				EtceteraAndroidManager.albumChooserSucceededEvent += OnSuccess;
				EtceteraAndroidManager.albumChooserCancelledEvent += OnFailed;
			}
			
			public void Deinit()
			{
				EtceteraAndroidManager.albumChooserSucceededEvent -= OnSuccess;
				EtceteraAndroidManager.albumChooserCancelledEvent -= OnFailed;
			}

			public bool IsInstalled()
			{
				return true;
			}

			public bool IsAuthenticated()
			{
				return false;
			}

			public void Authenticate(Action onSuccess, Action onFailed = null)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Share(byte[] photo, string text, Action onSuccess, Action onFailed)
			{
				if (photo != null)
					photo.SaveToGallery(text, () =>
					{
						if (onSuccess != null)
							onSuccess();
					}, () =>
					{
						if (onFailed != null)
							onFailed();
					});
				else if (onFailed != null)
					onFailed();
			}

			public void Share(string caption, string text, string pictureLink, string link, Action onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}

			public void Invite(string text, Action onSuccess, Action onFailed)
			{
				if (onFailed != null)
					onFailed();
			}

			public void TakePhoto(Action<byte[], byte[]> onSuccess, Action onFailed)
			{
				this.onSuccess = null;
				this.onFailed = null;
				this.onSuccess = onSuccess;
				this.onFailed = onFailed;
				EtceteraAndroid.promptForPictureFromAlbum("tempAlbumPicture.jpg");
			}
			

			/// <summary>
			/// Same conversion as the camera service: the picked file becomes small and large PNGs,
			/// with onFailed for a missing or unresizable image.
			/// </summary>
			private void OnSuccess(string path)
			{
				Action<Texture2D> after = (originalTexture) =>
				{
					if (originalTexture == null)
					{
						if (onFailed != null)
							onFailed();
					}
					else
					{
						Texture2D small = originalTexture.ResizeAndCrop(64);
						Texture2D big = originalTexture.ResizeAndCrop(256);
						
						if (small == null || big == null)
						{
							if (onFailed != null)
								onFailed();
							return;
						}
						if (onSuccess != null)
							onSuccess(small.EncodeToPNG(), big.EncodeToPNG());
					}
				};
				after(EtceteraAndroid.textureFromFileAtPath(path));
			}

			private void OnFailed()
			{
				if (onFailed != null)
					onFailed();
			}
		}
		#endregion

		#region Static call
		/// <summary>
		/// The invite and social-day checks below pass straight through to UserData.
		/// </summary>
		public static bool WasAnyInvite()
		{
			return UserData.WasAnyInvite();
		}

		public static bool WasAnyInviteDaysAgo(int days)
		{
			return UserData.WasAnyInviteDaysAgo(days);
		}

		public static bool WasAnySocialToday(string sharesCounterKey = "")
		{
			return UserData.WasSocialToday(sharesCounterKey);
		}

		/// <summary>
		/// True when Facebook share, Twitter or Instagram passes CanShareTo, checked in that order
		/// and stopping at the first that passes.
		/// </summary>
		public static bool CanShare(bool needApplicationInstalled = false, string sharesCounterKey = "")
		{
			if (CanShareTo(SocialService.Type.FacebookShare, needApplicationInstalled, sharesCounterKey))
				return true;
			if (CanShareTo(SocialService.Type.Twitter, needApplicationInstalled, sharesCounterKey))
				return true;
			if (CanShareTo(SocialService.Type.Instagram, needApplicationInstalled, sharesCounterKey))
				return true;
			return false;
		}

		/// <summary>
		/// Refuses when the app is required but missing, when this type already shared today under
		/// the key, or when its counter is above 5. A counter of exactly 5 still passes, and 6
		/// fails.
		/// </summary>
		public static bool CanShareTo(SocialService.Type type, bool needApplicationInstalled = false, string sharesCounterKey = "")
		{
			if (needApplicationInstalled && !IsInstalled(type))
				return false;
			if (UserData.WasSocialToday(type, sharesCounterKey))
				return false;
			if (UserData.GetSocialCounter(type, sharesCounterKey) > 5)
				return false;
			return true;
		}
		
		/// <summary>
		/// Like CanShare, but each service must also support the post type, and the Facebook invite
		/// service is tried first.
		/// </summary>
		public static bool IsValid(SocialChooserWindowEvent.Info.Type postType, bool needApplicationInstalled = false, string sharesCounterKey = "")
		{
			if (IsValid(SocialService.Type.FacebookInvite, postType, needApplicationInstalled, sharesCounterKey))
				return true;
			if (IsValid(SocialService.Type.FacebookShare, postType, needApplicationInstalled, sharesCounterKey))
				return true;
			if (IsValid(SocialService.Type.Twitter, postType, needApplicationInstalled, sharesCounterKey))
				return true;
			if (IsValid(SocialService.Type.Instagram, postType, needApplicationInstalled, sharesCounterKey))
				return true;
			return false;
		}

		/// <summary>
		/// Checks run in order: a known service, a supported post type, the installed app when
		/// required, then the daily and count limits. Example: Twitter with ShareMessage and a
		/// counter of 6 fails only at the last check.
		/// </summary>
		public static bool IsValid(SocialService.Type type, SocialChooserWindowEvent.Info.Type postType, bool needApplicationInstalled = false, string sharesCounterKey = "")
		{
			ISocialService service = GetService(type);
			if (service == null)
				return false;
			if (!service.IsSupported(postType))
				return false;
			if (needApplicationInstalled && !IsInstalled(type))
				return false;
			if (UserData.WasSocialToday(type, sharesCounterKey))
				return false;
			if (UserData.GetSocialCounter(type, sharesCounterKey) > 5)
				return false;
			return true;
		}

		public static bool IsInstalled(SocialService.Type type)
		{
			ISocialService service = GetService(type);
			if (service != null)
				return service.IsInstalled();
			return false;
		}

		/// <summary>
		/// Validates before asking for a photo. The wrapping lambdas null-check the caller's
		/// callbacks, so services can call them directly.
		/// </summary>
		public static void TakePhoto(SocialChooserWindowEvent.Info info, SocialService.Type type, Action<byte[], byte[]> onSuccess, Action onFailed)
		{
			bool needApplicationInstalled = info.needApplicationInstalled;
			string sharesCounterKey = info.sharesCounterKey;
			if (!IsValid(type, info.type, needApplicationInstalled, sharesCounterKey))
			{
				if (onFailed != null)
					onFailed();
				return;
			}
			ISocialService service = GetService(type);
			if (service != null)
				service.TakePhoto((small, large) => { if (onSuccess != null) onSuccess(small, large); },
                    () => { if (onFailed != null) onFailed(); });
		}

		public static void Share(SocialChooserWindowEvent.Info info, SocialService.Type type, Action onSuccess, Action onFailed)
		{
			bool needApplicationInstalled = info.needApplicationInstalled;
			string sharesCounterKey = info.sharesCounterKey;
			if (!IsValid(type, info.type, needApplicationInstalled, sharesCounterKey))
			{
				if (onFailed != null)
					onFailed();
				return;
			}
			ISocialService service = GetService(type);
			if (service != null)
			{
				// Unused assets are unloaded and a garbage collection is forced before the service
				// is called.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				// An Invite on Twitter is sent as a status post with the photo; other networks use
				// their own Invite. Each success logs an invite event and adds one to the counter
				// that the limit checks read.
				if (info.type == SocialChooserWindowEvent.Info.Type.Invite)
				{
					if (type == SocialService.Type.Twitter)
					{
                        service.Share(info.photo, info.text, () =>
                        {
							GoogleAnalytics.SocialEvents.OnSendInvite(type);
							UserData.AddSocialCounter(type, sharesCounterKey, 1, info.type);
                            if (onSuccess != null)
                                onSuccess();
                        }, () =>
                            {
                                if (onFailed != null)
                                    onFailed();
                            });
					}
					else
					{
                        service.Invite(info.text, () =>
                                {
							GoogleAnalytics.SocialEvents.OnSendInvite(type);
							UserData.AddSocialCounter(type, sharesCounterKey, 1, info.type);
                                    if (onSuccess != null)
                                        onSuccess();
                            }, () =>
                            {
                                if (onFailed != null)
                                    onFailed();
                            });
					}
				}
				else if (info.type == SocialChooserWindowEvent.Info.Type.ShareMessage)
				{
					// On Twitter a ShareMessage also goes through the photo form, so info.photo is
					// attached; other networks use the link form with caption, picture link and
					// link.
					if (type == SocialService.Type.Twitter)
					{
						service.Share(info.photo, info.text, () =>
						{
							GoogleAnalytics.SocialEvents.OnShareMessage(type);
							UserData.AddSocialCounter(type, sharesCounterKey, 1, info.type);
                            if (onSuccess != null)
                                onSuccess();
                        }, () =>
						{
							if (onFailed != null)
								onFailed();
						});
					}
					else
					{
						service.Share(info.caption, info.text, info.pictureLink, info.link, () =>
						{
							GoogleAnalytics.SocialEvents.OnShareMessage(type);
							UserData.AddSocialCounter(type, sharesCounterKey, 1, info.type);
                            if (onSuccess != null)
                                onSuccess();
                        }, () =>
						{
							if (onFailed != null)
								onFailed();
						});
					}
				}
				else if (info.type == SocialChooserWindowEvent.Info.Type.SharePhoto)
				{
					// SharePhoto passes info.caption as the text argument, not info.text. Post
					// types other than these three, such as TakePhoto, call neither callback here.
					service.Share(info.photo, info.caption, () =>
					{
						GoogleAnalytics.SocialEvents.OnSharePhoto(type);
						UserData.AddSocialCounter(type, sharesCounterKey, 1, info.type);
                        if (onSuccess != null)
                            onSuccess();
                    }, () =>
					{
						if (onFailed != null)
							onFailed();
					});
				}
			}
			else if (onFailed != null)
				onFailed();
		}
		#endregion
	}
}
