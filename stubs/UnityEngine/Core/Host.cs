// Not Unity's API: the stand-in's driver, doing what the Unity player does (scenes, frames, input, imported assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using XInputDotNetPure;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        public static bool quitRequested;
        public static List<string> errors = new List<string>();

        public static void Reset(int seed = 0)
        {
            Engine.Clear();
            PlayerPrefs.Reload();
            Time.Reset(); Input.Reset(); Screen.Reset(); QualitySettings.Reset();
            Physics.ResetState(); RenderSettings.ResetState(); AudioSettings.ResetState(); AudioListener.ResetState(); GUI.ResetState();
            GamePad.ResetState();
            Random.Seed(seed);
            Application.loadedLevelName = ""; Application.loadedLevel = -1; Application.isLoadingLevel = false;
            quitRequested = false;
            errors.Clear();
            ResetStatics();
        }

        // A restart starts the game's scripts with their static fields as they were first initialized.
        static List<KeyValuePair<FieldInfo, object>> statics;
        static void ResetStatics()
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            if (statics != null)
            {
                foreach (var s in statics) s.Key.SetValue(null, Copy(s.Value));
                return;
            }
            statics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetName().Name == "Assembly-CSharp")
                    foreach (Type t in a.GetTypes())
                    {
                        if (t.ContainsGenericParameters) continue;
                        // Static constructors run before the snapshot, so it holds each field's
                        // initialized value; Copy duplicates arrays and generic collections only
                        // shallowly, so their elements stay shared across restarts.
                        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                        foreach (FieldInfo f in t.GetFields(flags))
                            if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                    }
        }
        static object Copy(object v)
        {
            if (v is Array a) return a.Clone();
            if (v is ICollection && v.GetType().IsGenericType) return Activator.CreateInstance(v.GetType(), v);
            return v;
        }

        public static void AddScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }
        public static void LoadLevel(string name)
        {
            Application.LoadLevel(name);
            // The load runs at once, since Engine.Frame otherwise performs a queued load only at
            // the end of a frame.
            if (Engine.levelToLoad != null) Engine.LoadNow();
        }

        public static void Frame(float dt = 1f / 60f) { Engine.Frame(dt); }
        public static void Frames(int n, float dt = 1f / 60f) { for (int i = 0; i < n && !quitRequested; i++) Engine.Frame(dt); }
        public static void Seconds(float s) { Frames(Mathf.CeilToInt(s * 60f - 0.001f)); }

        internal static void Exception(Exception e, MonoBehaviour where, string method)
        {
            string text = e.GetType().Name + ": " + e.Message + " (" + (where != null ? where.GetType().Name : "?") + "." + method + ")";
            Debug.LogError(text + "\n" + e.StackTrace);
        }

        public static void Set(object component, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, flags | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(component, Convert(value, f.FieldType)); return; }
                PropertyInfo p = t.GetProperty(field, flags | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(component, Convert(value, p.PropertyType)); return; }
            }
            throw new ArgumentException(component.GetType().Name + " has no field " + field);
        }
        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is IEnumerable items && !(value is string) && (type.IsArray || typeof(IList).IsAssignableFrom(type)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> list = new List<object>();
                foreach (object o in items) list.Add(Convert(o, element));
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(element, list.Count);
                    for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
                    return a;
                }
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object o in list) l.Add(o);
                return l;
            }
            if (type.IsEnum) return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void Key(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void Axis(string name, float value) { Input.axes[name] = value; }
        public static void Mouse(Vector2 position) { Input.mouse = new Vector3(position.x, position.y, 0f); }
        public static void Button(int button, bool down) { Input.buttons[button] = down; }
        public static void Click(Vector2 position) { Mouse(position); Input.buttons[0] = true; Input.releaseClick = true; }
        public static void Scroll(float delta) { Input.scroll = new Vector2(0f, delta); }
        public static void Type(string text) { Input.typedText = text; }
        public static void Touches(params Touch[] touches) { Input.touches = touches; }
        public static void Joysticks(params string[] names) { Input.joysticks = names; }
        public static void Pad(int index, GamePadState state) { GamePad.SetState(index, state); }

        public static Texture Texture(int width, int height) { return new Texture2D(width, height) { name = "placeholder" }; }
        public static AudioClip Clip(string name, float seconds) { return new AudioClip(name, seconds); }
        public static Font Font() { return new Font { name = "placeholder" }; }
        public static Material Material() { return new Material(UnityEngine.Shader.Find("Diffuse")) { name = "placeholder" }; }
        /// <summary>
        /// Shader.Find in these stubs knows only the names in Shader.built, so a project shader has
        /// to be added here before it can be found; Unity finds any shader the build holds.
        /// </summary>
        public static Shader Shader(string name) { UnityEngine.Shader.built.Add(name); return UnityEngine.Shader.Find(name); }
        public static Sprite Sprite() { return new Sprite { name = "placeholder" }; }
    }
}
