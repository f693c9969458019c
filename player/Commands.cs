using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What a player can do, one typed line each:
    ///   tap NAME                  a tap on the named active object (its pointer handlers: a button's onClick)
    ///   press NAME                a finger put down on the named object and held there (its pointer down)
    ///   release NAME              the finger lifted from it (its pointer up and click)
    ///   type NAME TEXT            text into the named object's input field
    ///   call NAME COMPONENT.METHOD [ARG]  a component's public method, as a button or an animation event in the scene calls it
    ///   key KEYCODE               a key pressed for one frame
    ///   drag X1 Y1 X2 Y2          a finger put down at (X1, Y1) on the screen, moved to (X2, Y2) and lifted
    ///   wait SECONDS              the game runs on for that long
    ///   background SECONDS        the app goes to the background for that long, then comes back
    ///   show NAME                 what the named object shows: its active parts' texts and images, its racers' places and states
    ///   quit
    /// NAME may be a path's tail ("Popup/btnClose").
    /// </summary>
    public static class Commands
    {
        public static void Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return;
            string arg = parts.Length > 1 ? parts[1] : "";
            string rest = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                case "tap": Tap(Find(arg)); break;
                case "press": Press(Find(arg)); break;
                case "release": Release(Find(arg)); break;
                case "type": Find(arg).GetComponentInChildren<InputField>(true).text = rest; break;
                case "call": Call(Find(arg), rest); break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                    EngineHost.PressKey(key);
                    EngineHost.Step();
                    EngineHost.ReleaseKey(key);
                    break;
                case "drag": Drag((arg + " " + rest).Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()); break;
                case "wait": EngineHost.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "background":
                    EngineHost.SetApplicationFocus(false);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                    EngineHost.SetApplicationFocus(true);
                    break;
                case "show": Show(Find(arg)); break;
                case "quit": Application.Quit(); break;
                default: throw new ArgumentException("unknown command '" + parts[0] + "'");
            }
            EngineHost.Step();
        }

        /// <summary>The active object with that name, or whose path ends with it.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = GameObject.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .FirstOrDefault(g => g.activeInHierarchy && ("/" + PathOf(g.transform)).EndsWith("/" + name));
            if (found == null) throw new ArgumentException("no active object '" + name + "'");
            return found;
        }

        static void Show(GameObject target)
        {
            foreach (Transform t in target.GetComponentsInChildren<Transform>())
            {
                string what = "";
                Text text = t.GetComponent<Text>();
                if (text != null) what += " \"" + text.text + "\"";
                Image image = t.GetComponent<Image>();
                if (image != null) what += " alpha " + image.color.a.ToString("0.00", CultureInfo.InvariantCulture);
                IPlayerStatus racer = t.GetComponent<IPlayerStatus>();
                if (racer != null)
                    what += " at " + t.position + (racer.isUnderSpecialMove ? " hit" : "") + (racer.isInvulnerable ? " shielded" : "")
                        + string.Concat(t.GetComponentsInChildren<PowerBhvCarEffect_ctrl>().Select(e => " " + e.GetType().Name));
                if (what != "") Console.WriteLine("  " + PathOf(t) + what);
            }
        }

        static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        public static void Tap(GameObject target)
        {
            Press(target);
            Release(target);
        }

        public static void Press(GameObject target)
        {
            PointerEventData down = new PointerEventData(EventSystem.current);
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(down);
        }

        public static void Release(GameObject target)
        {
            PointerEventData up = new PointerEventData(EventSystem.current);
            foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(up);
            foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(up);
        }

        /// <summary>One finger's touch, moved in a straight line over a fifth of a second.</summary>
        static void Drag(float[] p)
        {
            Vector2 from = new Vector2(p[0], p[1]), to = new Vector2(p[2], p[3]);
            const int frames = 12;
            for (int i = 0; i <= frames; i++)
            {
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : TouchPhase.Moved;
                EngineHost.SetTouches(new Touch { position = Vector2.Lerp(from, to, i / (float)frames), phase = phase,
                                                  deltaPosition = i == 0 ? Vector2.zero : (to - from) / frames, deltaTime = Time.deltaTime });
                if (i < frames) EngineHost.Step();
            }
        }

        static void Call(GameObject target, string what)
        {
            string[] parts = what.Split(new[] { ' ' }, 2);
            string[] names = parts[0].Split('.');
            Component component = target.GetComponents<Component>().First(c => c.GetType().Name == names[0]);
            MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .First(m => m.Name == names[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
            object[] args = parts.Length > 1
                ? new[] { Convert.ChangeType(parts[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) }
                : null;
            method.Invoke(component, args);
        }
    }
}
