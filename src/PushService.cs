/*
 * Schedules Android local notifications through EtceteraAndroid and keeps a list of them in
 * PlayerPrefs, so they can be cancelled by id after a restart. Awake creates the shared static
 * Notifications list and loads it, and every method in Local dereferences that field, so at least
 * one Awake must run first. Registering converts a delay to seconds, schedules the notification
 * with localized text, replaces any list entry with the same id and saves. Cancelling goes through
 * the plugin, updates the list and saves.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/**
 * Тут мы будем стоить локалные уведомления.
 *
 */
public class PushService : MonoBehaviourExt
{

    /// <summary>
    /// Each instance's Awake replaces the shared list with a fresh one reloaded from PlayerPrefs.
    /// </summary>
    public void Awake()
    {
        notifications = new Notifications();
        notifications.Load();
    }

    static Notifications notifications = null;

    public enum TimeType
    {
        Seconds,
        Days
    }

    [System.Serializable]
    public class Notifications : DataSerializer<Notifications>
    {
        public List<Notification> list = new List<Notification>();

        public Notifications() { }
        public Notifications(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /**
         * Добавляем на сами си пуш,
         * Если уже был зарегестрирован такой id -
         * Будет отменен прежний и добавлен текущий.
         */
        public void Add(Notification notification)
        {
            // Stop runs before Add so that ids stay unique in the list: registering id 5 twice
            // leaves one entry, not two.
            Stop(notification.id);
            list.Add(notification);
        }

        /**
         * Уничтожаем пуш с id который передали
         */
        public void Stop(int id)
        {
            // The loop breaks right after Remove because changing a List during foreach makes the
            // next MoveNext throw. As a result, only the first match is removed.
            foreach (Notification f in list)
            {
                if (f.id == id)
                {
                    f.Destroy();
                    list.Remove(f);
                    break;
                }
            }
        }

        /**
         * Убиваем все пуши,
         * которые были нами зарегестрированы
         */
        public void StopAll()
        {
            // Each tracked notification is cancelled in the plugin before the list is cleared;
            // calling Clear alone would leave them scheduled.
            foreach (Notification f in list)
            {
                f.Destroy();
            }
            Clear();
        }

        /**
         * Просто карпательненько чистим список,
         * если таковой имеется >_<
         */
        public void Clear()
        {
            list.Clear();
        }

        /**
         * Сохраняем наши зарегестрированные пуши
         */
        public void Save()
        {
            // Load reads the same key, so the two key strings must stay identical.
            PlayerPrefs.SetString("PushService.Local.Notifications", Serialization.SerializeToStr(this));
        }


        /**
         * Подгружаем наши зарегестрированные пуши
         */
        public void Load()
        {
            string str = PlayerPrefs.GetString("PushService.Local.Notifications", string.Empty);
            // If the saved value is missing or whitespace, or deserializing does not give a
            // Notifications, the current list is left as it is.
            if (string.IsNullOrEmpty(str.Trim()))
                return;

            Notifications notifications = Serialization.DeserializeFromStr(str) as Notifications;
            if (notifications == null) return;

            // The loaded list replaces the existing one instead of being merged with it.
            list = notifications.list;
        }
    }

    /**
     * Сам пуш - даем ему время, выбираем сек/дни
     */
    [System.Serializable]
    public class Notification : DataSerializer<Notification>
    {
        [DataIndex] public int id;
        [DataIndex] public TimeType timeType;
        [DataIndex] public int time;
        [DataIndex] public string title;
        [DataIndex] public string text;
        [DataIndex] public bool sound;
        [DataIndex] public bool vibro;
        
        public Notification() { }
        public Notification(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// This constructor leaves id at 0; the Register helpers assign the id afterwards.
        /// </summary>
        public Notification(int time, string title, string text, TimeType timeType, bool sound = true, bool vibro = true)
        {
            this.timeType = timeType;
            this.time = time;
            this.title = title;
            this.text = text;
            this.sound = sound;
            this.vibro = vibro;
        }

        public void UpdateLocalizations()
        {
        }

        /**
         * Конвертим время в секунды
         */
        public long GetSecondsFromNow()
        {
            long seconds = 0;

            // A timeType outside the two enum values matches no case, so the delay is 0.
            switch (timeType)
            {
                case TimeType.Seconds:
                    seconds += time;
                    break;
                case TimeType.Days:
                    // The product is computed in int and only then widened to long, so it stays in
                    // range only up to 24855 days. For example, 2 days gives 172800 seconds.
                    seconds += time * 60 * 60 * 24;
                    break;
            }

            return seconds;
        }

        public void Destroy()
        {
            // This only cancels the notification in the plugin; removing it from the list is up to
            // the caller.
            EtceteraAndroid.cancelNotification(id);
        }
    }

    public static class Local
    {
        public static AndroidJavaObject playerActivityContext = null;

        /**
         * На всякий случай если нужно отменить уведомления,
         * Рекомендуется делать это при запуске приложения(т.е. когда заходит в игру).
         */
        public static void CancelAllNotifications()
        {
            // The plugin-wide cancel also covers notifications that are not in the list. StopAll
            // then empties the list, and Save persists the empty list.
            EtceteraAndroid.cancelAllNotifications();

            notifications.StopAll();
            Save();
        }

        public static void Cancel(int id)
        {
            // For an unknown id, Stop matches nothing, so nothing is cancelled, and the unchanged
            // list is saved again.
            notifications.Stop(id);
            Save();
        }

        /**
         * Регистрируем наше уведомление в нашей системе
         */
        public static void RegisterSeconds(int id, int waitSeconds, string title, string text)
        {
            Notification notification = new Notification(waitSeconds, title, text, TimeType.Seconds);
            notification.id = id;
            notification.UpdateLocalizations();

            Register_INTERNAL(notification);
        }

        /**
         * Регистрируем наше уведомление в нашей системе
         */
        public static void RegisterDays(int id, int waitDays, string title, string text)
        {
            Notification notification = new Notification(waitDays, title, text, TimeType.Days);
            notification.id = id;
            notification.UpdateLocalizations();

            Register_INTERNAL(notification);
        }

        /**
         * Регистрируем наше уведомление в нашей системе
         * За DAYS дней
         */
        public static void RegisterDays(int days, Notification notification)
        {
            // This overload changes the caller's Notification in place and keeps the id it already
            // has.
            notification.time = days;
            notification.timeType = TimeType.Days;
            notification.UpdateLocalizations();

            Register_INTERNAL(notification);
        }

        /**
         * Регистрируем наше уведомление в нашей системе
         * За WAITSECONDS секунд
         */
        public static void RegisterSeconds(int waitSeconds, Notification notification)
        {
            notification.time = waitSeconds;
            notification.timeType = TimeType.Seconds;
            notification.UpdateLocalizations();

            Register_INTERNAL(notification);
        }

        /**
         * Регистрируем наше уведомление в нашей системе
         */
        public static void Register(Notification notification)
        {
            Register_INTERNAL(notification);
        }

        /**
         * Сохраняем наши пуши...
         */
        static void Save()
        {
            notifications.Save();
        }
        
        /**
         * 
         * Тут реализация "регистрирования" пуша
         * для андройда :>
         * 
         */
        static void Register_INTERNAL(PushService.Notification notification)
        {
            // The delay is passed in seconds, and the localized text is passed in two argument
            // positions. The id is passed as well, so a later Cancel or Destroy with that id
            // targets this notification.
            EtceteraAndroid.scheduleNotification(notification.GetSecondsFromNow(), Localization.Localize(notification.title), Localization.Localize(notification.text), Localization.Localize(notification.text), string.Empty, notification.id);

            notifications.Add(notification);
            // Saving after every registration keeps the list in PlayerPrefs up to date across
            // restarts.
            Save();
        }

    }
}
