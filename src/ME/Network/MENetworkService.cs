using System;
using System.Collections.Generic;
using UnityEngine;

namespace ME.Network
{
    // The per-frame pump of the server link: the periodic cloud save and the multiplayer link kept alive by a ping
    public static class MENetworkService
    {
        private const float PING_INTERVAL = 5f;
        private const float SAVE_INTERVAL = 30f;

        public static bool connected { get; private set; }

        private static bool linked;
        private static bool waiting;
        private static int session;
        private static float nextPing;
        private static float nextSave;
        private static Action onConnected;
        private static Action onLost;

        public static void Connect(Action onConnected, Action onLost)
        {
            Disconnect();
            MENetworkService.onConnected = onConnected;
            MENetworkService.onLost = onLost;
            linked = true;
            Ping();
        }

        public static void Disconnect()
        {
            session++;
            linked = false;
            connected = false;
            onConnected = null;
            onLost = null;
        }

        public static void Update()
        {
            float now = Time.realtimeSinceStartup;

            if (linked && !waiting && now >= nextPing)
            {
                Ping();
            }

            if (now >= nextSave && NSController.instance != null && NSController.instance.IsInited())
            {
                nextSave = now + SAVE_INTERVAL;
                NSController.instance.StartBlock();
                NSController.instance.EndBlock();
            }
        }

        private static void Ping()
        {
            nextPing = Time.realtimeSinceStartup + PING_INTERVAL;
            int current = session;
            if (NSController.instance == null)
            {
                OnPing(false, current);
                return;
            }

            waiting = true;
            var args = new Dictionary<string, string>();
            args.Add("uid", UserInfo.GetDeviceID());
            NSController.instance.GetMethod(NSController.Methods.UIDOnline, data => OnPing(true, current), err => OnPing(false, current), args);
        }

        // a reply to a ping of an earlier link is dropped
        private static void OnPing(bool ok, int current)
        {
            if (current != session) return;
            waiting = false;
            if (!linked) return;

            if (ok)
            {
                if (connected) return;
                connected = true;
                if (onConnected != null) onConnected();
                return;
            }

            Action lost = onLost;
            Disconnect();
            if (lost != null) lost();
        }
    }
}
