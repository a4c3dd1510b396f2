/*
 * Shows the player's gold on a label: Init writes the stored value through costValueRaw, and later
 * changes go through costValue.
 */
using UnityEngine;

public class GoldObserver : MonoBehaviourExt
{
		public UILabel gold;

		public void Init()
		{
				OnGoldChanged(UserData.GetGold(), true);
		}

		public void OnGoldChanged(int value, bool init = false)
		{
				if (init)
				{
						gold.costValueRaw = value;
				} else
				{
						gold.costValue = value;
				}
		}
}
