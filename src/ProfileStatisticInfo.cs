/*
 * Asset listing profile statistics to display. Each item pairs a statistic key with a localized
 * title and a formatting style, reads its current number from ProfileStatistic and writes changes
 * through UserData.
 */
using UnityEngine;

public class ProfileStatisticInfo : ScriptableObject
{
    public enum Key
    {
        CarsBought,
        TimeInGame,
    
        TricksCompleted,
    
        FuelSpent,
        CashSpent,
        GoldSpent,

        CampaignCompletedPercent,

        MultiplayerSuccessCount,
        MultiplayerFailedCount,
        
        PointsEarned,
        CashEarned,
        GoldEarned,

        CampaignRaceCount,
        CampaignRaceSuccessCount,
        CampaignRaceFailedCount,

        FreeRideRaceCount,
        FreeRideRaceSuccessCount,
        FreeRideRaceFailedCount,

        CareerRaceCount,
        CareerRaceSuccessCount,
        CareerRaceFailedCount,
    }

    [System.Serializable]
    public class Item
    {
        public enum ValueType
        {
            RawValue,
            TimeValue,
            CostFormatted,
            UseValuePattern,
            UseValuePatternCostFormatted
        }

        public Key key;
        public string title;
        public ValueType valueType;
        public string valuePattern;

        public bool outputToProfile = true;

        /// <summary>
        /// The title is a localization key, resolved on each call.
        /// </summary>
        public string GetTitle()
        {
            return Localization.Localize(title);
        }
        /// <summary>
        /// Formats the raw number according to valueType: as plain digits, as time through
        /// Strings.SecondsToTime, as a cost through Strings.FormatCost, or inserted into the
        /// localized valuePattern, either raw or cost-formatted.
        /// </summary>
        public string GetValue()
        {
            string str = string.Empty;

            switch (valueType)
            {
                case ValueType.RawValue:
                    str = GetRawValue().ToString();
                    break;
                case ValueType.TimeValue:
                    str = Strings.SecondsToTime(GetRawValue());
                    break;
                case ValueType.CostFormatted:
                    str = Strings.FormatCost(GetRawValue(), false);
                    break;
                case ValueType.UseValuePattern:
                    // The raw number fills {0} of the localized pattern, so a pattern "{0} km"
                    // with value 12 gives "12 km".
                    str = string.Format(Localization.Localize(this.valuePattern), GetRawValue());
                    break;
                case ValueType.UseValuePatternCostFormatted:
                    str = string.Format(Localization.Localize(this.valuePattern), Strings.FormatCost(GetRawValue(), false));
                    break;
            }

            return str;
        }

        public int GetRawValue()
        {
            return ProfileStatistic.GetRawValue(key);
        }

        /// <summary>
        /// Adds to the stored number by reading it and writing the sum back through SetValue, so
        /// with 5 stored, AddValue(3) writes 8.
        /// </summary>
        public void AddValue(int value)
        {
            value += GetRawValue();
            SetValue(value);
        }

        public void SetValue(int value)
        {
            UserData.SetProfileStatistic(key, value);
        }
    }

    public Item[] items;
}
