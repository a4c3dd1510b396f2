using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    // The Unity player's part: the scenes, the game's own boot, the text screen and the typed commands
    public static class Boot
    {
        const float realTimeout = 20f;

        static bool ready;
        static Wheel wheel;

        // Builds the menu scene and boots the game up to its first loader, ready to continue
        public static void Start()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ROADSMASH_SERVER")))
            {
                Environment.SetEnvironmentVariable("ROADSMASH_SERVER", "http://127.0.0.1:" + GameServer.Server.Start());
            }

            // the scenes name types of the game's libraries, which .NET loads only on first use
            foreach (AssemblyName name in typeof(Main).Assembly.GetReferencedAssemblies()) Assembly.Load(name);

            ready = false;
            LoadScene("Menu");
            wheel = new GameObject("TouchWheel").AddComponent<Wheel>();
            string gameScene = Object.FindObjectOfType<Main>().gameScene;
            Engine.RegisterLevel(gameScene, () => LoadScene(gameScene));
            Engine.Step(1);

            Window loader = Windows.Show(Windows.Type.Loader);
            loader.RegisterEvent("OnContinue", OnContinue);
            UserData.StartLoad(() => Main.StartLoad(() => {
                MusicManager.PlayLoaderCompleted();
                loader.GetEvent("OnReady").Raise();
                ready = true;
            }));

            // the server answers on NSController's own thread, in real time
            var started = DateTime.Now;
            while (!ready && (DateTime.Now - started).TotalSeconds < realTimeout)
            {
                Engine.Step(1);
                Thread.Sleep(5);
            }
            Engine.Run(1f);
        }

        static void OnContinue(Window loader)
        {
            loader.Hide();
            Windows.Show(Windows.Type.CarShop);

            FreeStuff.CheckOnStart();
            if (UserData.IsFirstStart())
            {
                Windows.Show(Windows.Type.NewUser);
            }
            else
            {
                FacebookController.Check();
                FriendsController.ShowInviteFriends();
            }
        }

        // A scene is a prefab under Resources/Scenes whose top children become the scene's root objects
        static void LoadScene(string name)
        {
            var scene = Object.Instantiate(Resources.Load<GameObject>("Scenes/" + name));
            while (scene.transform.childCount > 0) scene.transform.GetChild(0).SetParent(null);
            Object.DestroyImmediate(scene);
        }

        // Runs one typed command and returns the screen after it
        public static string Command(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return string.Empty;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;

            switch (parts[0])
            {
                case "tap": Tap(arg); break;
                case "send": Send(arg); break;
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "steer": Steer(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return Screen();
                case "show": return Screen();
                case "quit": Engine.Quit(); return string.Empty;
                default: return "unknown command: " + parts[0] + "\n";
            }
            Engine.Run(1f);
            return Engine.quitRequested ? string.Empty : Screen();
        }

        // Game time, with a moment of real time each frame: the server answers on NSController's own thread
        static void Wait(float seconds)
        {
            for (float t = 0f; t < seconds && !Engine.quitRequested; t += Engine.frameTime)
            {
                Engine.Step(1);
                Thread.Sleep(2);
            }
        }

        // The open windows, bottom first, with the text of their active labels
        public static string Screen()
        {
            var text = new StringBuilder();
            if (Windows.instance == null) return text.ToString();
            foreach (Transform child in Windows.instance.transform)
            {
                Window window = child.GetComponent<Window>();
                if (window == null || window.IsHiding()) continue;
                text.AppendLine("[" + window.type + "]");
                foreach (UILabel label in window.GetComponentsInChildren<UILabel>())
                {
                    if (IsSeen(label)) text.AppendLine("  " + PathOf(label.transform, child) + ": " + label.text);
                }
            }
            return text.ToString();
        }

        static bool IsSeen(UILabel label)
        {
            float alpha = label.alpha;
            foreach (UIPanel panel in label.GetComponentsInParent<UIPanel>()) alpha *= panel.alpha;
            return label.enabled && alpha > 0.01f && !string.IsNullOrEmpty(label.text);
        }

        static string PathOf(Transform node, Transform root)
        {
            string path = node.name;
            for (Transform t = node.parent; t != null && t != root; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        // A touch: NGUI's OnPress and OnClick on the object at the path (from the top, or inside an open window)
        static void Tap(string path)
        {
            GameObject target = GameObject.Find("/" + path.TrimStart('/'));
            if (target == null && Windows.instance != null)
            {
                foreach (Transform window in Windows.instance.transform.Cast<Transform>().Reverse())
                {
                    Transform found = window.Find(path);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        target = found.gameObject;
                        break;
                    }
                }
            }
            if (target == null) throw new ArgumentException("nothing at " + path);

            target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        // What a button wired in a view does: the message sent to the active instance of the component, the topmost first
        static void Send(string call)
        {
            string[] parts = call.Split(new[] { ' ' }, 2);
            int dot = parts[0].LastIndexOf('.');
            string typeName = parts[0].Substring(0, dot), methodName = parts[0].Substring(dot + 1);

            MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(c => c.enabled && (c.GetType().Name == typeName || c.GetType().FullName == typeName));
            if (target == null) throw new ArgumentException("no active " + typeName);

            MethodInfo method = null;
            for (Type t = target.GetType(); method == null && t != null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == methodName && m.GetParameters().Length >= (parts.Length > 1 ? 1 : 0) && m.GetParameters().Count(p => !p.IsOptional) <= (parts.Length > 1 ? 1 : 0))
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            if (method == null) throw new ArgumentException(typeName + " has no " + methodName);

            // parameters left out take their defaults
            object[] args = method.GetParameters().Select((p, i) => i == 0 && parts.Length > 1 ? Convert(parts[1].Trim(), p.ParameterType) : p.DefaultValue).ToArray();
            object result = method.Invoke(target, args);
            if (result is System.Collections.IEnumerator routine) target.StartCoroutine(routine);
        }

        static object Convert(string value, Type type)
        {
            if (value == "\"\"") value = string.Empty;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // a key pressed and released: GetKeyDown, then GetKeyUp the frame after
        static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step(1);
            Input.SetKey(key, false);
            Engine.Step(1);
        }

        // the tilt of the device, and the touch wheel held there
        static void Steer(float x)
        {
            Vector3 tilt = Input.acceleration;
            Input.acceleration = new Vector3(Mathf.Clamp(x, -1f, 1f), tilt.y, tilt.z);
            wheel.value = Mathf.Clamp(x, -1f, 1f);
        }

        // A held touch wheel hands its value on every frame, when the game scene listens to it
        class Wheel : MonoBehaviour
        {
            public float value;

            public void Update()
            {
                if (FindObjectOfType<InputController>() != null) InputController.OnWheelChange(value);
            }
        }
    }
}
