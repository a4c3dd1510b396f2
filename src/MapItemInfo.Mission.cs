/*
 * Holds each map mission's settings and turns race results into stars, cash, experience and a
 * stored score. A Mission wraps one Item, used for complexity 0. During a race, Finish.SetValues
 * calls SetPreCompleted on the running mission's Item, which only adds to the Missions running
 * cash and experience totals. Item.SetCompleted then passes the result to Award, which writes
 * stars, score and rewards to UserData. Dialog methods route through ShowDialog_INTERNAL, which
 * calls the continuation directly when the dialog is null.
 */
using UnityEngine;
using ME;
public partial class MapItemInfo
{
	[System.Serializable]
	public class Mission 
	{
		#region Vars
		
		public Item easy;
		
		#endregion
		
		#region Methods

		public Item GetItem(int complexity)
		{
			// After clamping, only 0 matches a case, so complexity 1 or 2 returns null.
			complexity = Mathf.Clamp(complexity, 0, 2);
			Item item = null;
			switch(complexity)
			{
				case 0: item = easy; break;
			}
			return item;
		}

		public bool IsCompleted(int complexity = 0, int stars = 1)
		{
			bool completed = false;
			// No clamping here: any complexity other than 0 gives false without reading easy.
			switch(complexity)
			{
				case 0: completed = easy.IsCompleted(stars); break;
			}
			return completed;
		}
		#endregion
		
		[System.Serializable]
		public class Item
		{
			#region Vars
			public bool tutorial;
			public bool tutorialSettings;
			public int id;
			public GameplayInfo gameplayInfo;
			public TrafficLanesInfo lanesInfo;
			public SceneInfo sceneInfo;
            public LevelBlocksInfo blocksInfo;
			public int maxStarsScore;
			public TaskDialog dialogOnClick;
			public TaskDialog dialogOnStart;
			public TaskDialog dialogOnEndSuccess;
			public TaskDialog dialogOnEndFailed;

			public GameVoiceDialog voiceOnStart;
			public TimeBoost timeBoost;
			public NitroBoost nitroBoost;
			public Finish finish;


			public BotInfo botInfo;
			public int maxPoliceStars = 5;
			
			public Award award;
			public TaskGroup[] tasksGroups;
			public TipInfo[] tips;
			#endregion


			#region Methods


			public void OnClick(System.Action onClose = null)
			{
				// The click dialog shows only while the player owns none of the cars it lists;
				// otherwise onClose runs at once, so the caller continues either way.
				if(dialogOnClick != null && !Cars.IsBoughtOneOf(dialogOnClick.GetOneOfCarsItems()))
				{
					WindowsExt.ShowDialog(dialogOnClick, false, onClose);
				}
				else
				{
					if(onClose != null)
						onClose();
				}
			}

			public void OnStartShow(System.Action onContinue = null)
			{
				WindowsExt.ShowGameVoice(voiceOnStart, true, 
				                         () => {
						if (onContinue != null)
							onContinue();
						});
			}
			public void OnStart(System.Action onContinue = null)
			{
				// Passing the global tweener makes ShowDialog_INTERNAL run a 2-second tween before
				// the dialog opens; pause is true.
				ShowDialog_INTERNAL(dialogOnStart, null, TweenerGlobal.instance, onContinue, true);
			}

			public void OnEnd(bool success, System.Action onContinue = null)
			{
				// With no tweener the end dialog opens at once; a null dialog for the outcome just
				// runs onContinue.
				ShowDialog_INTERNAL(success ? dialogOnEndSuccess : dialogOnEndFailed, null, null, onContinue, true);
			}

			public TipInfo GetRandomTip()
			{
				if(tips.Length == 0)
					return null;
				// The int overload of Random.Range excludes its upper bound, so every index from 0
				// to Length-1 can be picked.
				return tips[UnityEngine.Random.Range(0, tips.Length)];
			}

			public TaskGroup[] GetTasksGroups()
			{
				return tasksGroups;
			}

			public int GetCurrentScore()
			{
				return award.GetCurrentScore(id);
			}
			
			public void SetPreCompleted(int stars)
			{
				award.SetPreCompleted(id, stars);
			}
			
			public int SetCompleted(int stars, int resultScore)
			{
				return award.SetCompleted(id, stars, resultScore, maxStarsScore);
			}
			
			public bool IsCompleted(int stars)
			{
				return award.IsCompleted(id, stars);
			}
			
			public float GetStarsCompletePercent()
			{
				// The score is cast to float before dividing, so 30 of a 60 maximum gives 0.5
				// instead of integer 0.
				return (float)GetCurrentScore() / maxStarsScore;
			}

			#endregion
			
			[System.Serializable]
			public class Finish
			{
				#region Vars
				public int distance;
				public int time;
				#endregion
				
				#region Methods

				public bool SetValues(float currentTime, float distance)
				{
					// The parameter distance shadows the field; this.distance is the target
					// length.
					if (distance >= this.distance)
					{
						// Reaching the distance adds one star. Finishing under the time limit adds
						// a second. Each step goes through Award.SetPreCompleted, which passes the
						// new count to Missions.SetStars before the next GetStars read. For
						// example, 0 stars becomes 1, then 2.
						Missions.itemInfo.SetPreCompleted(Missions.GetStars() + 1);
						
						if (currentTime < time)
						{
							Missions.itemInfo.SetPreCompleted(Missions.GetStars() + 1);
						}
						Missions.SetCurrentSuccessed();
						return true;
					}
					return false;
				}

				#endregion
			}


			[System.Serializable]
			public class Award
			{
				[System.Serializable]
				public class StarAward
				{
					public Cost cost;
					public int experience;
					
					#region Methods

					/// <summary>
					/// Cash and experience for a star tier drop to 0 once UserData records that
					/// tier for this mission id, so each tier pays out once.
					/// </summary>
					public int GetCash(int id, int stars)
					{
						if(IsCompleted(id, stars))
							return 0;
						return cost.cashValue;
					}

					public int GetExperience(int id, int stars)
					{
						if(IsCompleted(id, stars))
							return 0;
						return experience;
					}


					public int SetCompleted(int id, int stars)
					{
						if(IsCompleted(id, stars))
							return 0;
						
						// The tier is recorded before the payout, so a repeated call sees it
						// completed and returns 0.
						UserData.SetMissionCompleted(id, stars);
						UserData.AddExperience(experience);
						UserData.AddAward(cost);
						return cost.cashValue;
					}
					
					public bool IsCompleted(int id, int stars)
					{
						return UserData.IsMissionCompleted(id, stars);
					}
					
					public void SetPreCompleted(int id, int stars)
					{
						if(IsCompleted(id, stars))
							return;
						// Adds to the running totals without saving anything; skipped when the
						// tier was already earned earlier.
						Missions.currentMissionExperience += experience;
						Missions.currentMissionCash += cost.cashValue;
					}
					#endregion
				}

				#region Vars

				public StarAward one;
				public StarAward two;
				public StarAward three;
				#endregion
				
				#region Methods
				public int GetExperience(int id, int stars)
				{
					// Star counts outside 1 to 3 give 0 rather than being clamped.
					if (stars <= 0 || stars > 3)
						return 0;
					stars = Mathf.Clamp(stars, 1, 3);
					var exp = 0;
					switch (stars)
					{
						case 1: exp = one.GetExperience(id, stars); break;
						case 2: exp = two.GetExperience(id, stars); break;
						case 3: exp = three.GetExperience(id, stars); break;
					}
					return exp;
				}

				public int GetCash(int id, int stars)
				{
					if (stars <= 0 || stars > 3)
						return 0;
					stars = Mathf.Clamp(stars, 1, 3);
					var cash = 0;
					switch (stars)
					{
						case 1: cash = one.GetCash(id, stars); break;
						case 2: cash = two.GetCash(id, stars); break;
						case 3: cash = three.GetCash(id, stars); break;
					}
					return cash;
				}
				
				public void SetPreCompleted(int id, int stars)
				{
					// An out-of-range count returns before Missions.SetStars is called.
					if(stars <= 0 || stars > 3)
						return;
					stars = Mathf.Clamp(stars, 1, 3);
					Missions.SetStars(stars);
					
					switch(stars)
					{
					case 1: one.SetPreCompleted(id, 1);	break;
					case 2: two.SetPreCompleted(id, 2);	break;
					case 3: three.SetPreCompleted(id, 3);	break;
					}
				}
				
				// Возвращает начисленную награду
				public int SetCompleted(int id, int stars, int points, int maxPoints)
				{
					// Unlike the other methods, this clamps without an early return, so stars 0
					// pays tier one. The payout is cumulative: if stars is 3 and tier one was
					// already earned, one returns 0 while two and three pay their cash.
					stars = Mathf.Clamp(stars, 1, 3);
					var coins = 0;
					switch(stars)
					{
					case 1: coins += one.SetCompleted(id, 1);	break;
					case 2: coins += one.SetCompleted(id, 1); coins += two.SetCompleted(id, 2); break;
					case 3: coins += one.SetCompleted(id, 1); coins += two.SetCompleted(id, 2); coins += three.SetCompleted(id, 3); break;
					}
					// The score is added even when no tier pays anything.
					AddCurrentScore(id, points, maxPoints);
					return coins;
				}
				
				private void AddCurrentScore(int id, int score, int maxScore)
				{
					var currentScore = GetCurrentScore(id);
					currentScore += score;
					// The new score is the stored score plus this run's points, passed through
					// NumbersExtensions.Clamped with 0 and maxScore.
					UserData.SetMissionScore(id, NumbersExtensions.Clamped(currentScore, 0, maxScore));
				}
				
				public int GetCurrentScore(int id)
				{
					return UserData.GetMissionScore (id);
				}
				
				public bool IsCompleted(int id, int stars)
				{
					var completed = false;
					
					// A count of 0 or less checks tier one; above 3 checks tier three.
					stars = Mathf.Clamp(stars, 1, 3);
					switch(stars)
					{
					case 1: completed = one.IsCompleted(id, 1);	break;
					case 2: completed = two.IsCompleted(id, 2);	break;
					case 3: completed = three.IsCompleted(id, 3);	break;
					}
					
					return completed;
				}
				#endregion
			}

			[System.Serializable]
			public class TaskGroup 
			{
				public enum Type 
				{
					Simultaneously,
					Successively
				}
				#region Vars

				
				/// <summary>
				/// Links the group to a star tier; the award lookups below return 0 once that tier
				/// is recorded for the given id.
				/// </summary>
				public int starNumber;
				public MapItemInfo.Mission.Item.Modules modules;
				public IgnoredTricks ignoredTricks;
				public TaskDialog dialogOnStart;
				public TaskDialog dialogOnEnd;
				public Type type;
				public TaskBase[] tasks;
				#endregion
				
				#region Methods

				public TaskBase[] GetTasks()
				{
					return tasks;
				}
				
				public int GetTaskAwardExperience(int id)
				{
					if (Missions.itemInfo.award.IsCompleted(id, starNumber))
						return 0;
					return Missions.itemInfo.award.GetExperience(id, starNumber);
				}
				public int GetTaskAwardCash(int id)
				{
					if (Missions.itemInfo.award.IsCompleted(id, starNumber))
						return 0;
					return Missions.itemInfo.award.GetCash(id, starNumber);
				}
				
				public void OnStartGroup(Window gameUIWindow, DialogsInGameSubmodule dialogsSubmodule, Tweener tweener, System.Action onContinue)
				{
					// Order matters: ignored tricks and the HUD module toggles are applied before
					// the start dialog opens, so they are in place while it shows.
					if (ignoredTricks.enabled)
					{
						RaceController.ApplyIgnoredTricks(ignoredTricks);
					}
					modules.Apply(gameUIWindow);
					ShowDialog_INTERNAL(dialogOnStart, dialogsSubmodule, tweener, onContinue);
				}

				public void OnEndGroup(Window gameUIWindow, DialogsInGameSubmodule dialogsSubmodule, Tweener tweener, System.Action onContinue)
				{
					ShowDialog_INTERNAL(dialogOnEnd, dialogsSubmodule, tweener, onContinue);
				}
				
				public bool IsSimultaneously()
				{
					return type == Type.Simultaneously;
				}

				public bool IsSuccessively()
				{
					return type == Type.Successively;
				}

				public void OnStart()
				{
					foreach (var task in tasks)
					{
						task.OnStart();
					}
				}
				#endregion
			}

			[System.Serializable]
			public class Modules
			{
				#region Vars
				public bool police = true;
				public bool combo = true;
				public bool nitro = true;
				public bool speedometer = true;
				public bool offroad = true;
				#endregion
				
				#region Methods

				public void Apply(Window gameUIWindow)
				{
					// Modules are found by name, and a name that returns null is skipped. Each
					// flag maps to SetActive when true and SetInactive when false.
					var policeModule = gameUIWindow.GetModule("PoliceModule");
					var comboModule = gameUIWindow.GetModule("ComboModule");
					var nitroModule = gameUIWindow.GetModule("NitroModule");
					var offroadModule = gameUIWindow.GetModule("OffroadModule");
					var speedometerModule = gameUIWindow.GetModule("SpeedometerModule");
					
					if(policeModule != null)
					{
						if(police)
							policeModule.SetActive();
						else
							policeModule.SetInactive();
					}
					
					if(comboModule != null)
					{
						if(combo)
							comboModule.SetActive();
						else
							comboModule.SetInactive();
					}
					
					if(nitroModule != null)
					{
						if(nitro)
							nitroModule.SetActive();
						else
							nitroModule.SetInactive();
					}
					
					if(offroadModule != null)
					{
						if(offroad)
							offroadModule.SetActive();
						else
							offroadModule.SetInactive();
					}
					
					if(speedometerModule != null)
					{
						if(speedometer)
							speedometerModule.SetActive();
						else
							speedometerModule.SetInactive();
					}
				}
				#endregion
			}
		}
	}
}
