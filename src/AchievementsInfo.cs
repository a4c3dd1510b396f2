/*
 * Defines an asset listing achievements, each a chain of tiers. The current tier index, the
 * per-tier progress, the completion flag and the collected-award flags all live in UserData, keyed
 * by the achievement's Key and tier index, so the asset itself holds only targets, texts and
 * awards. SubmitProgress adds to the current tier. When that tier reaches its target, it moves the
 * stored index on, seeds the next tier and may report to the social service. Most getters clamp
 * the stored index to the last tier, so a stored index past the end still reads a real tier. The
 * award methods walk only finished tiers.
 */
using UnityEngine;
using System;

public class AchievementsInfo : ScriptableObject
{
    // INNER TYPES
    
	public enum Key
	{
        /// <summary>
        /// Values are assigned explicitly and leave gaps (11 to 17, 23 to 30), so a new key needs
        /// its own unused number.
        /// </summary>
        Bump = 0x01,
        DoubleBump = 0x02,

        Nearmiss = 0x03,

        Mirrors = 0x04,

        RailSide = 0x05,
        OffRoad = 0x06,
        Nitro = 0x07,
        Springboards = 0x08,

        PoliceBreak = 0x09,
        OppositeLane = 10,

        Distance = 11,

        PropsDestroyConus = 17,
        PropsDestroyWaterBlock = 18,
        PropsDestroyRoadBlock = 19,
        PropsDestroyFence = 20,
        PropsDestroyRoadSign = 21,

        Points = 22,
        DrivingTime = 23,

        ComboX3 = 30,
        ComboX4 = 31,
        ComboX5 = 32,
    };

    [Serializable]
    public class Item : INewItem
    {
        [Serializable]
        public class SubItem
        {
            /// <summary>
            /// Target for this tier. SubmitProgress caps the stored progress at this value.
            /// </summary>
            [SerializeField] int needValue;

            [SerializeField] string description;
            [SerializeField] Cost award;

            /// <summary>
            /// Scales values for display only; stored progress stays raw. For example, progress 250
            /// with coefficient 0.1 shows as 25.
            /// </summary>
            [SerializeField] float outputCoefficient = 1f;
            
            /// <summary>
            /// The collected check stops the award from being paid twice. The award is added before
            /// the flag is set.
            /// </summary>
            public void SetCollected(Key key, int index)
            {
                if (IsCollected(key, index))
                    return;
                UserData.AddAward(GetAward());
                UserData.SetAchievementAwardCollected(key, index);
            }
            
            public bool IsCollected(Key key, int index)
            {
                return UserData.IsAchievementAwardCollected(key, index);
            }
            
            /// <summary>
            /// Adds value to the stored progress and clamps at needValue. For example, with target
            /// 10, stored 8 and value 5, the sum 13 is stored as 10 and the method returns true.
            /// The surplus 3 is dropped.
            /// </summary>
            public bool SubmitProgress(Key key, int index, int value)
            {
                bool success = false;
                
                int progress = UserData.GetAchievementProgress(key, index);
                
                progress += value;
                
                if (progress >= needValue)
                {
                    progress = needValue;
                    success = true;
                }
                
                UserData.SetAchievementProgress(key, index, progress);
                
                return success;
            }
            
            public int GetProgressValue(Key key, int index)
            {
                return UserData.GetAchievementProgress(key, index);
            }
            
            public int GetProgressOutputValue(Key key, int index)
            {
                // FloorToInt truncates the scaled value, so 7 × 0.5 = 3.5 shows as 3.
                return Mathf.FloorToInt(GetProgressValue(key, index) * outputCoefficient);
            }
            
            public int GetMaxProgressOutputValue()
            {
                return Mathf.FloorToInt(GetMaxProgressValue() * outputCoefficient);
            }
            
            public float GetOutputCoefficient()
            {
                return outputCoefficient;
            }
            
            public int GetMaxProgressValue()
            {
                return needValue;
            }

            public Cost GetAward()
            {
                return award;
            }
            
            public string GetDescription()
            {
                return description;
            }
        }

        // VARIABLES

        [SerializeField] Key key;

        [SerializeField] CombosInfo.Item.Type type;

        [SerializeField] string header;

        [SerializeField] Icon icon;

        [SerializeField] SubItem[] items;

        /// <summary>
        /// Remote submission happens only when this flag is set and achievementId is non-empty.
        /// </summary>
        public bool submitToRemoteService;

        public string achievementId;

        // PUBLIC METHODS

        public bool SubmitProgress(int value)
        {
            // items must hold at least one tier. With none, this clamp yields -1 and indexing
            // throws.
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            var item = items[index];
            if (item.SubmitProgress(key, index, value))
            {
                // Reads back the value just stored, which equals the tier's needValue after the
                // clamp.
                int progress = UserData.GetAchievementProgress(key, index);
                index++;
                int count = items.Length;
                // On the last tier the index stays at the last position and the achievement is
                // marked completed. Otherwise the next tier starts from the finished tier's capped
                // progress, and the index moves on.
                if (index >= count)
                {
                    index = count - 1;
                    UserData.SetAchievementIndex(key, index);
                    UserData.SetAchievementCompleted(key);
                }
                else
                {
                    UserData.SetAchievementProgress(key, index, progress);
                    UserData.SetAchievementIndex(key, index);
                }
                if (submitToRemoteService && !string.IsNullOrEmpty(achievementId))
                    ME.SocialService.SubmitAchievement(achievementId, IsCompleted() ? 1f : (float)index / count);
                // Returns true only when a tier was finished; progress that stays below the target
                // returns false.
                return true;
            }
            return false;
        }

        public Key GetKey()
        {
            return key;
        }

        public CombosInfo.Item.Type GetItemType()
        {
            return type;
        }

        public int GetUncollectedCount()
        {
            int count = 0;
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            // Tiers below the current index are finished. Once the achievement is completed, the
            // last tier counts too. With 3 tiers at index 2 and not completed, tiers 0 and 1 are
            // checked.
            for (int i = 0; i < (IsCompleted() ? items.Length : index); i++)
            {
                var item = items[i];
                if (!item.IsCollected(key, i))
                    count++;
            }
            return count;
        }

        public void SetCollected()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            for (int i = 0; i < (IsCompleted() ? items.Length : index); i++)
            {
                var item = items[i];
                item.SetCollected(key, i);
            }
        }

        public Cost GetNotCollectedAward()
        {
            // Cash and gold are summed separately over finished tiers whose awards are not yet
            // collected.
            int cash = 0, gold = 0;
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            for (int i = 0; i < (IsCompleted() ? items.Length : index); i++)
            {
                var item = items[i];
                if (!item.IsCollected(key, i))
                {
                    Cost award = item.GetAward();
                    cash += award.cashValue;
                    gold += award.goldValue;
                }
            }
            return new Cost(cash, gold);
        }
        
        public Cost GetAward()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetAward();
        }

        public float GetOutputCoefficient()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetOutputCoefficient();
        }
            
        public int GetProgressValue()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetProgressValue(key, index);
        }
            
        public int GetProgressOutputValue()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetProgressOutputValue(key, index);
        }
        
        public int GetMaxProgressOutputValue()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetMaxProgressOutputValue();
        }
            
        public int GetMaxProgressValue()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return items[index].GetMaxProgressValue();
        }

        /// <summary>
        /// Returns the stored index plus one, so the first tier reads as 1. It is not clamped,
        /// unlike the other getters.
        /// </summary>
        public int GetCurrentIndex()
        {
            return UserData.GetAchievementIndex(key) + 1;
        }
        
        public int GetMaxIndex()
        {
            return items.Length;
        }
        
        public bool IsCompleted()
        {
            return UserData.IsAchievementCompleted(key);
        }

        public Icon GetIcon()
        {
            return icon;
        }
        
        public string GetHeader()
        {
            // The stored header is a localization key, translated on every call.
            return Localization.Localize(header);
        }

        public string GetDescription()
        {
            int index = UserData.GetAchievementIndex(key);
            if (index >= items.Length)
                index = items.Length - 1;
            return Localization.Localize(items[index].GetDescription());
        }
    };

    // VARIABLES

    public Item[] items;
};
