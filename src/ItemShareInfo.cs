/*
 * Decides when item sharing is switched on for the player, using authored items whose conditions
 * check mission results and profile statistics. The asset's TryToUse walks the items in order and
 * stops at the first one that fires. An item fires when all (AND) or any (OR) of its conditions
 * hold; firing turns sharing on through UserData and may show a dialog. An item is recorded as
 * used, and so skipped later, unless one of its conditions relies on an enabled repeating Every
 * statistic check.
 */
using UnityEngine;

public class ItemShareInfo : ScriptableObject {
	
	[System.Serializable]
	public class Item {
		
		public enum Type {
			AND,
			OR
		}
		
		[System.Serializable]
		public class Condition {
			
			public class BaseValidator {
				public bool enabled = false;

				public bool IsEnabled()
				{
					return enabled;
				}
				
				public virtual bool IsValid()
				{
					return false;
				}
			}
			
			[System.Serializable]
			public class MissionItemValidator : BaseValidator {
				public int completeMissionId;
				public int minStarsRequired;
				
				public override bool IsValid()
				{
					var mission = Maps.GetMissionInfo(completeMissionId);
					if(mission != null)
					{
						if(mission.IsCompleted(minStarsRequired))
						{
							return true;
						}
					}
					return false;
				}
			}
			
			[System.Serializable]
			public class ProfileStatisticValidator : BaseValidator {
				
				public enum ValueType {
					MinValue,
					Every
				}
				
				public ProfileStatisticInfo.Key key;
				public ValueType valueType;
				public int value;
				
				public bool IsCanBeUsed()
				{
					return valueType != ValueType.Every;
				}
				
				public override bool IsValid()
				{
					var result = false;
					switch(valueType)
					{
					case ValueType.Every:
						// Every fires on exact multiples: with value 10, a raw value of 20 passes
						// and 25 fails.
						result = ProfileStatistic.GetRawValue(key) % value == 0;
						break;
					case ValueType.MinValue:
						result = ProfileStatistic.GetRawValue(key) >= value;
						break;
					}
					return result;
				}
			}
			
			public Type type;
			
			public MissionItemValidator missionsValidator;
			public ProfileStatisticValidator profileStatisticValidator;
			
			public bool IsCanBeUsed()
			{
				// Only an enabled Every validator blocks marking as used; a disabled one is
				// ignored.
				if(profileStatisticValidator.IsEnabled() && !profileStatisticValidator.IsCanBeUsed())
				{
					return false;
				}
				return true;
			}
			
			public bool IsValid()
			{
				switch(type)
				{
				case Type.AND:
					// In AND mode a disabled validator counts as passed, so with both disabled the
					// condition holds.
					if(!missionsValidator.IsEnabled() || missionsValidator.IsValid())
					{
						if(!profileStatisticValidator.IsEnabled() || profileStatisticValidator.IsValid())
						{
							return true;
						}
					}
					break;
				case Type.OR:
					// In OR mode a disabled validator counts as failed, so with both disabled the
					// condition never holds.
					if(   (missionsValidator.IsEnabled() && missionsValidator.IsValid()) 
					   || (profileStatisticValidator.IsEnabled() && profileStatisticValidator.IsValid()))
					{
						return true;
					}
					break;
				}
				return false;
			}
		}
		
		public int id;
		
		public Type type;
		
		public Condition[] conditions;
		
		public TaskDialog showDialog;

		public bool IsCanBeUsed()
		{
			foreach(var condition in conditions)
			{
				if(!condition.IsCanBeUsed())
				{
					return false;
				}
			}
			return true;
		}
		
		public bool TryToUse()
		{
			if(UserData.IsShareItemConditionUsed(id))
			{
				return false;
			}

			switch(this.type)
			{
			case Type.AND:
				// With no conditions, AND succeeds at once, while the OR branch below returns
				// false.
				foreach(var condition in conditions)
				{
					if(!condition.IsValid())
					{
						return false;
					}
				}
				
				Use(IsCanBeUsed());
				return true;
			
			case Type.OR:
				foreach(var condition in conditions)
				{
					if(condition.IsValid())
					{
						Use(IsCanBeUsed());
						return true;
					}
				}
				break;
			}
			
			return false;
		}
		
		void Use(bool setUsed)
		{	
			if(setUsed)
			{
				UserData.SetShareItemConditionUsed(id);
			}
			UserData.ItemShareTurnOn();
			
			if(showDialog != null)
			{
				WindowsExt.ShowDialog(showDialog);
			}
		}
	}
	
	public Item[] items;
	
	public void TryToUse()
	{
		foreach(var item in items)
		{
			if(item.TryToUse())
			{
				break;
			}
		}
	}
		
	
}
