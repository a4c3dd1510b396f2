/*
 * Shows the player's friends as a radial graph of avatars around the player's own item. Once the
 * window has finished showing, RequestFriends waits a second and asks the server for three friend
 * lists. It then either reveals the action buttons and builds the graph, or shows a no-connection
 * prompt. GenerateItems packs every avatar into one shared atlas and lays the items out in rings.
 * Its rects follow the same merged order as the layout loop. Items are cached per FriendInfo, so
 * rebuilds after a filter toggle or a found friend move existing objects instead of creating new
 * ones. The initialized flag is set in OnInit and cleared when hiding starts, which lets late
 * server callbacks do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ME;
using static ME.SocialService;
using static ServerCommon;

public class FacebookGraphWindowEvent : WindowEvent
{
	//
	// Variables
	//

	[Flags]
	public enum Filters
	{
		None					= 0,

		InGame					= 0x01,
		FacebookInGame			= 0x02,
		FacebookOther			= 0x04
	}
	
	/// <summary>
	/// Highest index GetItemMaterial accepts; above it the item receives a null material and an
	/// empty rect.
	/// </summary>
	private const int MAX_LENGTH = 400;
	
	public Shader iconShader;
	public UIPanel filtersPanel;
	public Transform root;
	public Transform rootConnections;
	public WUIDraggablePanel dragPanel;
	public WUISize size;
	public InviteFriendsGrid grid;
	public FacebookGraphItem invite;
	public FacebookGraphItem find;
	public FacebookGraphItem facebookLogin;
	public FacebookGraphItem inviteAll;
	public FacebookGraphItem needInternetConnection;
	public FacebookGraphItem loading;
	public FacebookGraphItem inGameSource;
	/// <summary>
	/// Prototypes cloned by GenerateItem; the FacebookOther group is created without any connector.
	/// </summary>
	public FacebookGraphConnector inGameConnectorSource;
	public FacebookGraphItem facebookInGameSource;
	public FacebookGraphConnector facebookInGameConnectorSource;
	public FacebookGraphItem facebookSource;
	public FacebookGraphConnector facebookConnectorSource;
	
	public Camera backCamera;
	public FacebookGraphItem me;

	/// <summary>
	/// Cleared in OnHideStart so that server callbacks arriving after the window starts hiding
	/// return early.
	/// </summary>
	private bool initialized 							= false;
	private Filters filters								= Filters.InGame | Filters.FacebookInGame;
	/// <summary>
	/// Only ever expanded, by each generated item's position and by the no-connection item;
	/// UpdatePanel compares its size with the screen.
	/// </summary>
	private Bounds bounds 								= new Bounds();
	private ISocialService facebookService				= null;
	private Texture2D atlas								= null;
	/// <summary>
	/// UV rects from PackTextures, one per avatar in merged order (inGame, then facebookInGame,
	/// then facebookOther), so index i in the layout loop selects that friend's avatar.
	/// </summary>
	private Rect[] atlasRects							= null;
	private Material atlasMaterial						= null;
	/// <summary>
	/// Each friend gets one item, created the first time it is laid out and reused by every later
	/// rebuild.
	/// </summary>
	private Dictionary<FriendInfo, FacebookGraphItem> instances = new Dictionary<FriendInfo, FacebookGraphItem>();
	public GameObject filterInGameSelected;
	public GameObject filterInGameNotSelected;
	public GameObject filterFacebookInGameSelected;
	public GameObject filterFacebookInGameNotSelected;
	public GameObject filterFacebookOtherSelected;
	public GameObject filterFacebookOtherNotSelected;
	/// <summary>
	/// Current lists as stored by GenerateItems and extended by AddNew; RebuildTree and MakeAtlas
	/// read them from here.
	/// </summary>
	private FriendInfo[] inGame							= null;
	private FriendInfo[] facebookInGame					= null;
	private FriendInfo[] facebookOther					= null;

	//
	// Methods
	//
	public override void OnInit()
	{
		this.initialized = true;
		this.facebookService = SocialService.GetService(SocialService.Type.FacebookInvite);
		// Restores the filter mask saved by the toggles, defaulting to both in-game groups.
		this.filters = (Filters)PlayerPrefs.GetInt("FacebookGraph.Filters.Value", (int)Filters.InGame | (int)Filters.FacebookInGame);
		
		// A slightly lower depth makes this camera render before the window camera, so it draws
		// behind the window.
		this.backCamera.depth = this.GetWindow().camera.depth - 0.1f;
		
		this.grid.OnInit();
		InviteFriends.UpdateAward();
		
		// The player's own item sits at the origin; every connector links a friend item to it.
		this.me.Init(new FriendInfo(UserData.GetPlayerInfo()), Vector2.zero, this.dragPanel, true);
		
		this.UpdateFilters();
	}

	public override void OnHideStart(Window window)
	{
		this.initialized = false;
		
		TweenerGlobal.instance.removeTweens(this.filtersPanel);
		// Any running fade on the panel is removed first, then the filters fade out over half the
		// window's hide duration.
		TweenerGlobal.instance.addTween(this.filtersPanel, window.settings.hideSpeed * 0.5f, 1f, 0f).
			tag(this.filtersPanel).
				onUpdate((UIPanel obj, float value) => {
					if (obj != null) obj.alpha = value;
				});
	}

	public override void OnShowEnd(Window window)
	{
		// Friends are requested only after the show animation ends, and again from TryAgain and
		// after a successful login.
		this.StartCoroutine(this.RequestFriends());
	}

	private IEnumerator RequestFriends()
	{
		// Filters are hidden and the four buttons collapsed to zero scale until the server
		// answers.
		this.filtersPanel.alpha = 0f;
		
		this.loading.Show(false);
		this.HideNeedInternetConnection();
		
		this.invite.transform.localScale = new Vector3(0f, 0f, 1f);
		this.find.transform.localScale = new Vector3(0f, 0f, 1f);
		this.facebookLogin.transform.localScale = new Vector3(0f, 0f, 1f);
		this.inviteAll.transform.localScale = new Vector3(0f, 0f, 1f);
		
		yield return this.StartCoroutine(this.WaitForSecondsFixed(1f));
		ServerCommon.GetFriends((FriendInfo[] inGame, FriendInfo[] facebookInGame, FriendInfo[] facebookOther) => {
			
			// Unity's overloaded null check catches a destroyed component; together with
			// initialized this stops work on a closed window.
			if (this == null) return;
			if (this.gameObject == null) return;
			
			if (this.initialized == false) return;
			
			TweenerGlobal.instance.removeTweens(this.filtersPanel);
			TweenerGlobal.instance.addTween(this.filtersPanel, 1f, 0f, 1f).
				tag(this.filtersPanel).
					onUpdate((UIPanel obj, float value) => {
						if (obj != null) obj.alpha = value;
					});
			this.invite.Show(true);
			this.find.Show(true);
			// Not authenticated: show login and hide invite-all. A null service falls to the else
			// branch, which hides both buttons.
			if (this.facebookService != null && this.facebookService.IsAuthenticated() == false) {
				this.facebookLogin.Show(true);
				this.inviteAll.Hide();
			} else {
				if (this.facebookService != null && this.facebookService.IsAuthenticated() == true && facebookOther.Length > 0) {
					var hasToInvite = false;
					foreach (var friend in facebookOther) {
						// A nonzero PlayerPrefs value under this key, built from the Base64 of the
						// username, marks that friend as already invited. One unmarked friend is
						// enough to offer invite-all.
						if (PlayerPrefs.GetInt("ME.SocialService.FacebookInvite." + Convert.ToBase64String(Strings.GetBytes(friend.info.username)), 0) == 0) {
							hasToInvite = true;
							break;
						}
					}
					if (hasToInvite == true) {
						this.inviteAll.Show(true);
					} else {
						this.inviteAll.Hide();
					}
				} else {
					this.inviteAll.Hide();
				}
				this.facebookLogin.Hide();
			}
			
			this.loading.Hide();
			this.HideNeedInternetConnection();
			
			this.GenerateItems(this.filters, inGame, facebookInGame, facebookOther);
			
		}, () => {
			
			if (this == null) return;
			if (this.gameObject == null) return;
			
			if (this.initialized == false) return;

			// Failure path: hide the actions and show the retry prompt, which also widens the
			// bounds.
			this.invite.Hide(true);
			this.find.Hide(true);
			
			this.loading.Hide();
			this.ShowNeedInternetConnection();
			
		});
	}
	
	/// <summary>
	/// Collects avatars in the same group order as GenerateItems_INTERNAL, so rect i matches merged
	/// index i. The previous atlas and material are destroyed before the new ones replace them.
	/// PackTextures uses no padding and a 1024 maximum size, and marks the result no longer
	/// readable.
	/// </summary>
	private void MakeAtlas(FriendInfo[] inGame, FriendInfo[] facebookInGame, FriendInfo[] facebookOther)
	{
		var length = inGame.Length + facebookInGame.Length + facebookOther.Length;
		var textures = new Texture2D[length];
		var index = 0;

		foreach (var friend in inGame) {

			textures[index] = friend.info.avatar;
			index++;

		}
		
		foreach (var friend in facebookInGame) {

			textures[index] = friend.info.avatar;
			index++;

		}
		
		foreach (var friend in facebookOther) {

			textures[index] = friend.info.avatar;
			index++;

		}

		Destroy(this.atlas);
		Destroy(this.atlasMaterial);
		this.atlas = new Texture2D(1024, 1024);
		this.atlasRects = this.atlas.PackTextures(textures, 0, 1024, true);
		
		this.atlasMaterial = new Material(this.iconShader);
		this.atlasMaterial.mainTexture = this.atlas;
	}
	
	/// <summary>
	/// All items share one material. Each gets its own UV rect, e.g. index 3 returns atlasRects[3].
	/// </summary>
	public Material GetItemMaterial(int index, out Rect rect)
	{
		rect = new Rect();
		if (index > FacebookGraphWindowEvent.MAX_LENGTH) return null;
		
		rect = this.atlasRects[index];
		return this.atlasMaterial;
	}
	
	private void HideNeedInternetConnection()
	{
		this.needInternetConnection.Hide();
	}
	
	private void ShowNeedInternetConnection()
	{
		this.needInternetConnection.Show(false);
		var position = this.needInternetConnection.transform.localPosition;
		// The prompt's position is folded into the bounds, so the panel sizing takes it into
		// account.
		this.bounds.min = Vector3.Min(this.bounds.min, new Vector3(position.x, position.y, 0f));
		this.bounds.max = Vector3.Max(this.bounds.max, new Vector3(position.x, position.y, 0f));
		this.UpdatePanel();
	}
	
	public void FindAction()
	{
		// A friend found by invite code is appended to its group. The atlas is then rebuilt to
		// include the new avatar, and the tree is relaid without reshuffling.
		InviteCode.ShowInviteCodeInput(false, (FriendInfo friendInfo) => {
			
			if (friendInfo != null) {
				
				this.AddNew(friendInfo);
				this.MakeAtlas(this.inGame, this.facebookInGame, this.facebookOther);
				this.RebuildTree();
				
			}
			
		});
	}
	
	public void ToggleFilterInGame()
	{
		// XOR flips the bit. If that clears every bit, the same bit is set again. Example: filters
		// == InGame, so toggling gives None and the value returns to InGame.
		this.filters ^= Filters.InGame;
		if (this.filters == Filters.None) this.filters = Filters.InGame;
		PlayerPrefs.SetInt("FacebookGraph.Filters.Value", (int)this.filters);
		this.UpdateFilters();
		this.RebuildTree();
	}
	
	public void ToggleFilterFacebookInGame()
	{
		this.filters ^= Filters.FacebookInGame;
		if (this.filters == Filters.None) this.filters = Filters.FacebookInGame;
		PlayerPrefs.SetInt("FacebookGraph.Filters.Value", (int)this.filters);
		this.UpdateFilters();
		this.RebuildTree();
	}
	
	public void ToggleFilterFacebookOther()
	{
		this.filters ^= Filters.FacebookOther;
		if (this.filters == Filters.None) this.filters = Filters.FacebookOther;
		PlayerPrefs.SetInt("FacebookGraph.Filters.Value", (int)this.filters);
		this.UpdateFilters();
		this.RebuildTree();
	}
	
	public void InviteAction()
	{
		WindowsExt.ShowInviteFriends(() => {}, () => {}, false, string.Empty);
	}
	
	public void InviteAllAction()
	{
		// Only the concrete FacebookSocialService can invite; any other service makes this a
		// no-op.
		var facebook = this.facebookService as FacebookSocialService;
		if (facebook == null) return;

		var counter = 0;
		// At most 40 not-yet-invited friends are sent in one invite, taken in the current list
		// order.
		var maxCount = 40;
		var ids = new List<string>();
		foreach (var friend in this.facebookOther) {

			if (PlayerPrefs.GetInt("ME.SocialService.FacebookInvite." + Convert.ToBase64String(Strings.GetBytes(friend.info.username)), 0) == 0) {

				ids.Add(friend.id);

				counter++;
				if (counter >= maxCount) break;

			}

		}

		facebook.Invite(string.Format(Localization.Localize("Social.Internal.Invite.Text"), UserData.GetInviteCode(), "http://goo.gl/P2ihDF"), () => {

			WindowsExt.ShowTimedMessage(Localization.Localize("Share.Internal.InviteFriends.Successed"));
			// On success, only FacebookOther items whose id was sent switch to the invited state.
			foreach (var instance in this.instances) {

				if (instance.Key.type != FriendInfo.Type.FacebookOther) continue;
				if (ids.Contains(instance.Key.id) == false) continue;
				instance.Value.SetInvite();

			}
			this.inviteAll.Hide();

		}, () => {
		}, ids.ToArray());
	}
	
	public void LoginToFacebook()
	{
		if (this.facebookService != null) {
			this.facebookService.Authenticate(() => {
				// After login the whole request runs again, so the graph and buttons reflect the
				// authenticated lists.
				this.StartCoroutine(RequestFriends());
			}, null);
		}
	}
	
	public void TryAgain()
	{
		this.StartCoroutine(this.RequestFriends());
	}
	
	/// <summary>
	/// The new friend is appended to the end of the array for its type, and any other type is
	/// ignored. After MakeAtlas it therefore takes the last rect of its group.
	/// </summary>
	private void AddNew(FriendInfo newFriend)
	{
		if (newFriend.type == FriendInfo.Type.InGame) {

			var list = this.inGame.ToList();
			list.Add(newFriend);
			this.inGame = list.ToArray();
			
		}

		if (newFriend.type == FriendInfo.Type.FacebookInGame) {

			var list = this.facebookInGame.ToList();
			list.Add(newFriend);
			this.facebookInGame = list.ToArray();

		}

		if (newFriend.type == FriendInfo.Type.FacebookOther) {

			var list = this.facebookOther.ToList();
			list.Add(newFriend);
			this.facebookOther = list.ToArray();

		}
	}

	/// <summary>
	/// Mirrors each bit onto its selected/not-selected object pair.
	/// </summary>
	private void UpdateFilters()
	{
		var enabled = (this.filters & Filters.InGame) != 0;
		this.filterInGameSelected.SetActive(enabled);
		this.filterInGameNotSelected.SetActive(!enabled);
		
		enabled = (this.filters & Filters.FacebookInGame) != 0;
		this.filterFacebookInGameSelected.SetActive(enabled);
		this.filterFacebookInGameNotSelected.SetActive(!enabled);

		enabled = (this.filters & Filters.FacebookOther) != 0;
		this.filterFacebookOtherSelected.SetActive(enabled);
		this.filterFacebookOtherNotSelected.SetActive(!enabled);
	}
	
	/// <summary>
	/// Relays out the stored lists in their current order, without calling Randomized again.
	/// </summary>
	private void RebuildTree()
	{
		this.GenerateItems_INTERNAL(this.filters, this.inGame, this.facebookInGame, this.facebookOther);
	}

	private void GenerateItems(Filters filters, FriendInfo[] inGame, FriendInfo[] facebookInGame, FriendInfo[] facebookOther)
	{
		// Atlas and layout both read these stored arrays, so they share one order.
		this.inGame = inGame.Randomized();
		this.facebookInGame = facebookInGame.Randomized();
		this.facebookOther = facebookOther.Randomized();
		
		this.MakeAtlas(this.inGame, this.facebookInGame, this.facebookOther);
		
		this.GenerateItems_INTERNAL(filters, this.inGame, this.facebookInGame, this.facebookOther);
	}

	/// <summary>
	/// Merges the three groups and places each friend on rings around the origin. inGameLength and
	/// facebookInGameLength are the cumulative end indices of the first two groups; e.g. 3, 2 and 4
	/// friends give 3, 5 and 9.
	/// </summary>
	private void GenerateItems_INTERNAL(Filters filters, FriendInfo[] inGame, FriendInfo[] facebookInGame, FriendInfo[] facebookOther)
	{
		var inGameLength = inGame.Length;
		var facebookInGameLength = inGameLength + facebookInGame.Length;
		var facebookOtherLength = facebookInGameLength + facebookOther.Length;
		var counter = 0;
		var mergedArray = new FriendInfo[facebookOtherLength];
		
		foreach (var friend in inGame) {
			mergedArray[counter++] = friend;
		}
		
		foreach (var friend in facebookInGame) {
			mergedArray[counter++] = friend;
		}
		
		foreach (var friend in facebookOther) {
			mergedArray[counter++] = friend;
		}

		var minRadius = 240f;
		var maxRadius = 360f;
		var radius = minRadius;
		var offsetAngle = 0f;
		var offsetIndex = 0;
		var countPerRadius = 5;
		// nextCountPerRadius is replaced before its first use, because the first iteration always
		// starts a ring.
		var nextCountPerRadius = Mathf.Clamp(countPerRadius, 0, facebookOtherLength);
		var needToNextLevel = false;
		var counterPerRadius = 0;
		counter = 0;
		for (var i = 0; i < facebookOtherLength; ++i) {
				
			var friend = mergedArray[i];
			needToNextLevel = false;
			FacebookGraphItem instance = null;
			this.instances.TryGetValue(friend, out instance);
			var toShow = true;
			if (mergedArray[i].type == FriendInfo.Type.InGame) {
				toShow = (filters & Filters.InGame) != 0;
			}
			if (mergedArray[i].type == FriendInfo.Type.FacebookInGame) {
				toShow = (filters & Filters.FacebookInGame) != 0;
			}
			if (mergedArray[i].type == FriendInfo.Type.FacebookOther) {
				toShow = (filters & Filters.FacebookOther) != 0;
			}
			// A hidden item decrements counter and counterPerRadius here and increments them at
			// the loop end, so it leaves both unchanged. It still takes a position and advances
			// offsetIndex.
			if (toShow == false) {
				counter--;
				counterPerRadius--;
			}
			// A new ring is forced when counter reaches the end index of the first or second
			// group.
			if (counter == inGameLength) {
				needToNextLevel = true;
			}
			if (counter == facebookInGameLength) {
				needToNextLevel = true;
			}
			// Each new ring adds 170 to the radius and 8 to its capacity, and moves offsetIndex
			// back by that capacity. Trace from the start: radius 410, capacity 13, offsetIndex
			// −13. A second ring starts after 13 counted items, or at a group boundary, with
			// radius 580 and capacity 21.
			if (counterPerRadius % countPerRadius == 0 || needToNextLevel == true) {
				radius += 170f;
				countPerRadius += 8;
				nextCountPerRadius = countPerRadius;
				offsetIndex -= nextCountPerRadius;
				counterPerRadius = 0;
			}

			var position = MathX.ArrangeByCircle(offsetIndex, nextCountPerRadius, maxRadius, radius, offsetAngle);
			// An existing item is moved and re-iconed, or hidden. Only new items go through
			// GenerateItem, which also grows the bounds.
			if (instance != null) {
				if (toShow == true) {
					instance.UpdateInfo(friend, position, this.dragPanel, false, false);
					Rect rect;
					Material material = this.GetItemMaterial(i, out rect);
					instance.SetIcon(material, rect, friend);
					instance.Show(true);
				} else {
					instance.Hide(true);
				}

			} else {

				this.GenerateItem(i, mergedArray[i], position, toShow);

			}
			
			++offsetIndex;
			++counterPerRadius;
			++counter;
			
		}
		
		this.UpdatePanel();
	}

	private void UpdatePanel()
	{

		// Dragging is enabled once the graph spans within 300 of the screen size. For example, on
		// a 1280×720 screen that means a width of 980 or a height of 420.
		var diffX = 300f;
		if (this.bounds.size.x >= (Screen.width - diffX) || this.bounds.size.y >= (Screen.height - diffX)) {

			this.dragPanel.canDragX = true;
			this.dragPanel.canDragY = true;
			this.UpdateSize();
			this.dragPanel.UpdateContent();
			
		} else {

			this.dragPanel.offset = Vector2.zero;
			this.dragPanel.offsetCenter = Vector2.zero;
			this.dragPanel.canDragX = false;
			this.dragPanel.canDragY = false;
			this.dragPanel.UpdateContent();

		}

	}
	
	private void UpdateSize()
	{
		this.size.sizeBounds = this.bounds;
		
		// The extents are halved here, and x is halved once more below. Example: bounds 2000×1200
		// on a 1280×720 screen gives extents 500×300, offsetCenter (250−640, −300+360) = (−390,
		// 60) and offset (640, −360).
		var extents = this.bounds.extents * 0.5f;
		this.dragPanel.offsetCenter = new Vector2(extents.x * 0.5f - Screen.width * 0.5f, -extents.y + Screen.height * 0.5f);
		this.dragPanel.offset = new Vector2(Screen.width, -Screen.height) * 0.5f;
	}

	/// <summary>
	/// Picks the prototype and connector for the friend's type, then clones and parents the item
	/// and sets its icon from the atlas. The item is shown or hidden, recorded in instances, and
	/// added to the bounds even when hidden.
	/// </summary>
	private void GenerateItem(int index, FriendInfo info, Vector2 position, bool show)
	{
		FacebookGraphItem source = null;
		FacebookGraphConnector sourceConnector = null;
		if (info.type == FriendInfo.Type.InGame) {
			source = this.inGameSource;
			sourceConnector = this.inGameConnectorSource;
		}
		if (info.type == FriendInfo.Type.FacebookInGame) {
			source = this.facebookInGameSource;
			sourceConnector = this.facebookInGameConnectorSource;
		}
		if (info.type == FriendInfo.Type.FacebookOther) {
			source = this.facebookSource;
			sourceConnector = null;
		}
		if (source != null) {
			
			var instance = MonoBehaviourExt.Instantiate<FacebookGraphItem>(source);
			instance.SetParent(this.root);
			
			instance.Init(info, position, this.dragPanel, false);
			
			Rect rect;
			var material = this.GetItemMaterial(index, out rect);
			instance.SetIcon(material, rect, info);
			
			if (show == true) {
				
				instance.Show(true);
				
			} else {
				
				instance.Hide(true);
				
			}
			
			// Dictionary.Add throws on a duplicate key; the caller reaches this only after its
			// lookup failed.
			this.instances.Add(info, instance);
			this.bounds.min = Vector3.Min(this.bounds.min, new Vector3(position.x, position.y, 0f));
			this.bounds.max = Vector3.Max(this.bounds.max, new Vector3(position.x, position.y, 0f));

			if (sourceConnector != null) {
				
				var connector = MonoBehaviourExt.Instantiate<FacebookGraphConnector>(sourceConnector);
				connector.SetParent(this.rootConnections);
				// The connector joins this item to the player's own item.
				connector.Init(instance, this.me);
				
			}

		}
	}

}
