/*
 * Routes race events to the other systems: ending the race on quit, disconnect or crash, adding
 * score, and registering tricks. A trick id first passes IsValid, which rejects ids whose system
 * is off or that the race ignores. Register then runs the id's combo item, feeds its nitro reward
 * to Nitro, offers the id to Combo and records it for achievements. Timed and valued tricks report
 * their start and updates to their item. At the end they register as a single trick and record
 * their final amount. Static events notify listeners after each step.
 */
using System;
using UnityEngine;

//This class serves to controle events on the RaceScene
public class GameEventsController : MonoBehaviourExt
{
    public static Action onQuit;
    public static Action onCrash;
    public static Action onCrashOffroad;
    public static Action<int, int> onScoreChanged;
    public static Action<TaskInfo.Id, int> onRegisterId;
    public static Action<TaskInfo.Id> onRegisterTimeStart;
    public static Action<TaskInfo.Id> onRegisterTimeUpdate;
    public static Action<TaskInfo.Id> onRegisterTimeEnd;
    public static Action<TaskInfo.Id> onRegisterValueStart;
    public static Action<TaskInfo.Id> onRegisterValueUpdate;
    public static Action<TaskInfo.Id> onRegisterValueEnd;

    /// <summary>
    /// Latches the kind of crash ending: CrashOffroad sets it, and only Reset returns it to a plain
    /// crash.
    /// </summary>
    static RaceController.EndType endType = RaceController.EndType.Crash;

    public static void Reset()
    {
        endType = RaceController.EndType.Crash;
    }

    public static void Quit(bool forced = false)
    {
        // The race is ended before the onQuit listeners run.
        RaceController.EndRace(RaceController.EndType.Quit, forced);
        
        if (onQuit != null)
        {
            onQuit();
        }
    }

    public static void Disconnect()
    {
        // The session is closed in every case; the race itself is ended only when it is starting
        // and multiplayer.
        Multiplayer.CloseCurrentSession();
        if (!RaceController.IsStarting())
        {
            // здесь просто попап висит и все
            WindowsExt.ShowMultiplayerDisconnected();
        }
        else
        {
            // здесь нужно дисконнектится в гонке если гонка мультиплеерная
            if (RaceController.lastRaceType == RaceController.RaceType.Multiplayer)
            {
                RaceController.EndRace(RaceController.EndType.MultiplayerDisconnected, true);
            
                if (onQuit != null)
                {
                    onQuit();
                }
            }
        }
    }

    //Crash
    public static void Crash()
    {
        // The latched kind picks which end type is used and which event fires.
        if (endType == RaceController.EndType.Crash)
        {
            RaceController.EndRace(RaceController.EndType.Crash, false);
            if (onCrash != null)
            {
                onCrash();
            }
        }
        else if (endType == RaceController.EndType.CrashOffroad)
        {
            RaceController.EndRace(RaceController.EndType.CrashOffroad, false);
            if (onCrashOffroad != null)
            {
                onCrashOffroad();
            }
        }
    }

    public static void CrashOffroad()
    {
        endType = RaceController.EndType.CrashOffroad;
    }

    //Adds score points
    public static void AddPoints(int points)
    {
        RaceController.AddPoints(points);

        if (onScoreChanged != null)
        {
            onScoreChanged(RaceController.GetPoints(), points);
        }
    }

    //Register trick by id
    public static void Register(TaskInfo.Id id, int value = 1, bool registerAsCombo = true)
    {
        // A double bump counts as two plain bumps, each kept out of the combo, and then goes on as
        // its own id, which also yields two police bump registrations.
        if (id == TaskInfo.Id.DoubleBump)
        {
            Register(TaskInfo.Id.Bump, 1, false);
            Register(TaskInfo.Id.Bump, 1, false);
        }

        if (!IsValid(id))
        {
            return;
        }

        // Points skips the combo item lookup, so it plays no sound and adds no nitro or combo
        // entry.
        if (id != TaskInfo.Id.Points)
        {
            CombosInfo.Item info = Combo.GetIdInfo(id);
            if (info != null)
            {
                // Only one-shot items play their sound on register; protracted items play none
                // here.
                if (info.type == CombosInfo.Item.Type.Once)
                {
                    SoundsManager.PlaySound(info.soundEffect);
                }

                info.Do();
                Nitro.AddTime(info.GetNitroDelta());
                // registerAsCombo lets callers, such as the double bump split, keep ids out of the
                // combo chain.
                if (registerAsCombo && info.IsComboValid())
                {
                    Combo.RegisterId(id);
                }
            }
        }

        Achievements.Register(CombosInfo.Item.Type.Once, id, value);

        if (id == TaskInfo.Id.Bump)
        {
            PoliceStars.RegisterBump();
        }

        if (onRegisterId != null)
        {
            onRegisterId(id, value);
        }
    }

    public static void RegisterValueStart(TaskInfo.Id id, int absoluteValue)
    {
        if (!IsValid(id))
        {
            return;
        }

        // A missing item is skipped, but the start event is still raised.
        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            info.RegisterValueStart(absoluteValue);
        }

        if (onRegisterValueStart != null)
        {
            onRegisterValueStart(id);
        }
    }

    public static void RegisterValueUpdate(TaskInfo.Id id, int absoluteValue)
    {
        if (!IsValid(id))
        {
            return;
        }

        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            info.RegisterValueUpdate(absoluteValue);
        }

        if (onRegisterValueUpdate != null)
        {
            onRegisterValueUpdate(id);
        }
    }

    public static void RegisterValueEnd(TaskInfo.Id id)
    {
        if (!IsValid(id))
        {
            return;
        }

        // The finished trick is registered as one occurrence first. Its accumulated value then
        // goes to achievements before the item is told the value has ended.
        Register(id);
        if (onRegisterValueEnd != null)
        {
            onRegisterValueEnd(id);
        }

        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            Achievements.Register(CombosInfo.Item.Type.ProtractedValue, id, info.GetCurrentValue());
            info.RegisterValueEnd();
        }
    }

    public static void RegisterTimeStart(TaskInfo.Id id)
    {
        if (!IsValid(id))
        {
            return;
        }

        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            info.RegisterTimeStart();
        }

        if (onRegisterTimeStart != null)
        {
            onRegisterTimeStart(id);
        }
    }

    public static void RegisterTimeUpdate(TaskInfo.Id id)
    {
        if (!IsValid(id))
        {
            return;
        }

        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            info.RegisterTimeUpdate();
        }

        if (onRegisterTimeUpdate != null)
        {
            onRegisterTimeUpdate(id);
        }
    }

    public static void RegisterTimeEnd(TaskInfo.Id id)
    {
        if (!IsValid(id))
        {
            return;
        }

        // Same order as the value variant, with the item's elapsed seconds as the amount.
        Register(id);
        if (onRegisterTimeEnd != null)
        {
            onRegisterTimeEnd(id);
        }

        CombosInfo.Item info = Combo.GetIdInfo(id);
        if (info != null)
        {
            Achievements.Register(CombosInfo.Item.Type.ProtractedTime, id, info.GetCurrentSeconds());
            info.RegisterTimeEnd();
        }
    }

    /// <summary>
    /// Returns false for ids of switched-off systems (nitro, offroad, police, combo) and for ids
    /// the race ignores; every register entry point checks it.
    /// </summary>
    public static bool IsValid(TaskInfo.Id id)
    {
        if (!Nitro.IsActive() && (id == TaskInfo.Id.Nitro))
        {
            return false;
        }

        if (!Offroad.IsActive() && (id == TaskInfo.Id.OffRoad))
        {
            return false;
        }

        if (!PoliceStars.IsActive() && ((id == TaskInfo.Id.PoliceBreak)
                || (id == TaskInfo.Id.PoliceBreakCar)
                || (id == TaskInfo.Id.PoliceBreakCordon)
                || (id == TaskInfo.Id.PoliceBreakHelicopter)))
        {
            return false;
        }

        if (!Combo.IsActive())
        {
            if ((id == TaskInfo.Id.ComboAny)
                || (id == TaskInfo.Id.Combo)
                || (id == TaskInfo.Id.ComboX3)
                || (id == TaskInfo.Id.ComboX4)
                || (id == TaskInfo.Id.ComboX5))
            {
                return false;
            }
        }

        if (RaceController.IsTrickInIgnore(id))
        {
            return false;
        }

        return true;
    }
}
