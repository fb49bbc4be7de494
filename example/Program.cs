// The start: the host's part of the game. It sets the project settings, registers the scenes,
// loads scene 0, runs frames and feeds input read from standard input or from a file, one command a line:
//   frames N | press NAME | release NAME | axis NAME VALUE | click OBJECT | print OBJECT | quit
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Host.Boot();
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                switch (w[0])
                {
                    case "frames": Host.Frames(int.Parse(w[1], CultureInfo.InvariantCulture)); break;
                    case "press": Input.SetButton(w[1], true); break;
                    case "release": Input.SetButton(w[1], false); break;
                    case "axis": Input.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture)); break;
                    case "click": Host.Click(line.Substring(6).Trim()); break;
                    case "print": Console.Write(Host.Describe(line.Substring(6).Trim())); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            // The engine saves the settings as the application quits.
            PlayerPrefs.Save();
            Console.WriteLine("ran " + Time.frameCount + " frames");
            return 0;
        }
    }

    /// <summary>What the engine host does: settings, scenes, the frame loop, and the inspector's view.</summary>
    public static class Host
    {
        /// <summary>Project settings, the build's scene list, then scene 0.</summary>
        public static void Boot()
        {
            ProjectSettings.Apply();
            Scenes.Register();
            EngineLoop.Start(typeof(UpdateManager).Assembly);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !EngineLoop.QuitRequested; i++) EngineLoop.RunFrame();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.Objects) if (go.name == name) return go;
            return null;
        }

        /// <summary>A mouse click on a UI button, through the event system as a pointer would.</summary>
        public static void Click(string name)
        {
            GameObject go = Find(name);
            if (go == null || !UnityEngine.EventSystems.EventSystem.Click(go)) Console.WriteLine("nothing to click on " + name);
        }

        /// <summary>Position, active state and the public fields and properties of each component.</summary>
        public static string Describe(string name)
        {
            GameObject go = Find(name);
            if (go == null) return "no object " + name + "\n";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(go.name + " active=" + go.activeInHierarchy + " position=" + go.transform.position);
            foreach (Component c in go.GetComponents<Component>())
            {
                sb.AppendLine("  " + c.GetType().Name);
                if (c is Transform) continue;
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        sb.AppendLine("    " + f.Name + " = " + Show(() => f.GetValue(c)));
                    foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        if (p.GetIndexParameters().Length == 0 && p.CanRead && Array.IndexOf(Instancing, p.Name) < 0)
                            sb.AppendLine("    " + p.Name + " = " + Show(() => p.GetValue(c)));
                }
            }
            return sb.ToString();
        }

        /// <summary>Getters that make a per-object copy as they are read; the inspector leaves them alone.</summary>
        static readonly string[] Instancing = { "material", "materials", "mesh" };

        static string Show(Func<object> get)
        {
            try
            {
                object v = get();
                // A struct without its own text shows its public fields, as the inspector unfolds it.
                FieldInfo[] fields = v != null && v.GetType().IsValueType && v.ToString() == v.GetType().ToString() ? v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public) : new FieldInfo[0];
                if (fields.Length > 0) return "{ " + string.Join(", ", Array.ConvertAll(fields, f => f.Name + " = " + Show(() => f.GetValue(v)))) + " }";
                return v == null || (v is UnityEngine.Object o && o == null) ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            catch (Exception e) { return "(" + (e.InnerException ?? e).GetType().Name + ")"; }
        }
    }
}
