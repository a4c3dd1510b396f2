using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

namespace RoadSmash.Tests
{
    // A new run of the app in the same test process: the engine's world and the static state of the game and its libraries start over
    static class App
    {
        static List<KeyValuePair<FieldInfo, Func<object>>> initial;

        // saved progress in the folder data, a new one when none is given
        public static string Reset(string data = null)
        {
            data = data ?? Path.Combine(Path.GetTempPath(), "roadsmash-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("ROADSMASH_DATA", data);
            // the device's own settings: none unless the test sets them
            foreach (string setting in new[] { "ROADSMASH_INSTALLED_APPS", "ROADSMASH_FACEBOOK_FRIENDS", "ROADSMASH_FACEBOOK_INVITABLE" }) Environment.SetEnvironmentVariable(setting, null);
            Engine.Reset();
            if (initial == null) Record();
            foreach (var field in initial) field.Key.SetValue(null, field.Value());
            return data;
        }

        // the server answers in real time on the game's own network thread
        public static void Until(Func<bool> done, double seconds = 20)
        {
            var start = DateTime.Now;
            while (!done())
            {
                Assert.True((DateTime.Now - start).TotalSeconds < seconds, "timed out");
                Engine.Step(1);
                Thread.Sleep(3);
            }
        }

        // The statics as a new process has them: fresh empty collections, plain values, no handlers
        static void Record()
        {
            initial = new List<KeyValuePair<FieldInfo, Func<object>>>();
            foreach (Assembly assembly in new[] { typeof(Main).Assembly, typeof(UILabel).Assembly, typeof(Unibiller).Assembly })
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsGenericTypeDefinition) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsLiteral || field.IsInitOnly) continue;
                        object value = field.GetValue(null);
                        Type valueType = value == null ? null : value.GetType();
                        if (value is ICollection && valueType.GetConstructor(Type.EmptyTypes) != null)
                            initial.Add(new KeyValuePair<FieldInfo, Func<object>>(field, () => Activator.CreateInstance(valueType)));
                        else
                            initial.Add(new KeyValuePair<FieldInfo, Func<object>>(field, () => value));
                    }
                }
            }
        }
    }
}
