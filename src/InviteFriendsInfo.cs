/*
 * Tracks rewards for invited friends as a sequence of stacks, each a row of gift slots.
 * RegisterToCurrentStack fills slots with player info, and UpdateAward grants the gift of every
 * filled slot whose index UserData has not yet marked as taken. Once every slot of a stack is
 * filled, the stack is cleared and the saved stack index moves on. The current stack is always
 * read from UserData, so these objects hold slot contents but not progress.
 */
using System;
using UnityEngine;

public class InviteFriendsInfo : ScriptableObject
{
	private const int ITEMS_LENGTH = 5;
	
	[Serializable]
	public class Item
	{
		public int giftId = 0;

		private ServerCommon.PlayerInfo playerInfo = null;

		public ServerCommon.PlayerInfo GetPlayerInfo()
		{
			return playerInfo;
		}

		public void Setup(ServerCommon.PlayerInfo playerInfo)
		{
			this.playerInfo = playerInfo;
		}

		public bool HasAward()
		{
			if(playerInfo != null)
			{
				return true;
			}
			return false;
		}

		public bool TakeAward()
		{
			if(HasAward())
			{
				ShopInfo.SpecialItem gift = Shop.GetGiftItem(giftId);
				gift.Do();
				return true;
			}
			return false;
		}

		public void Clear()
		{
			this.playerInfo = null;
		}
	}

	[Serializable]
	public class Stack
	{
		public InviteFriendsInfo.Item[] items = null;

		public InviteFriendsInfo.Item[] GetItems()
		{
			return items;
		}

		public bool HasNewAward()
		{
			// Award flags in UserData are keyed by slot index only, not by stack, which is why
			// SetNextStack clears them.
			for(int i = 0, c = items.Length; i < c; i++)
			{
				if(!UserData.IsInviteFriendsAwardGot(i))
				{
					if(items[i].HasAward())
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Setup(ServerCommon.PlayerInfo[] playersInfo)
		{
			// Players beyond the slot count are dropped; with fewer players, the later slots keep
			// whatever they held before.
			for(int i = 0, c = playersInfo.Length; i < c; i++)
			{
				if(i >= items.Length)
				{
					break;
				}
				items[i].Setup(playersInfo[i]);
			}
		}

		public bool IsFull()
		{
			bool isFull = true;
			for(int i = 0, c = items.Length; i < c; i++)
			{
				if(!items[i].HasAward())
				{
					isFull = false;
					break;
				}
			}
			return isFull;
		}

		public void Clear() {
			foreach(var item in items) {
				item.Clear();
			}
		}

		public void UpdateAward()
		{
			for(int i = 0, c = items.Length; i < c; i++)
			{
				if(!UserData.IsInviteFriendsAwardGot(i))
				{
					if(items[i].TakeAward())
					{
						UserData.SetInviteFriendsAwardGot(i);
					}
				}
			}
		}
	}
	
	public Stack[] stacks;

	public Stack GetCurrentStack()
	{
		var index = UserData.GetInviteFriendsStackIndex();
		// An out-of-range saved index falls back to the last stack, so once the final stack is
		// finished that same last stack is reused.
		if(index < 0 || index >= stacks.Length)
		{
			index = stacks.Length - 1;
		}
		return stacks[index];
	}

	public void SetNextStack()
	{
		var stack = GetCurrentStack();
		// Slots and award flags are reset before advancing so the next stack starts empty.
		stack.Clear();

		UserData.ClearInviteFriendsAwards(ITEMS_LENGTH);
		var index = UserData.GetInviteFriendsStackIndex();
		index++;
		if(index < 0 || index >= stacks.Length)
		{
			index = stacks.Length - 1;
		}
		UserData.SetInviteFriendsStackIndex(index);
	}

	public bool HasNewAward()
	{
		var stack = GetCurrentStack();
		return stack.HasNewAward();
	}

	public void UpdateAward()
	{
		var stack = GetCurrentStack();
		stack.UpdateAward();
		if(stack.IsFull())
		{
			SetNextStack();
		}
	}

	public void RegisterToCurrentStack(ServerCommon.PlayerInfo[] playersInfo)
	{
		var stack = GetCurrentStack();
		stack.Setup(playersInfo);
	}
}
