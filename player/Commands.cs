// The typed commands that stand in for the touch screen. Each one delivers to a named object what
// Unity would deliver, then the engine runs frames until the work it started is done.
//   click <Component>.<Method> [arg]   the handler the Inspector would wire to a button (<Object>.<Method>: on that object)
//   click <object>                      a click on the object's Button or Toggle
//   down|drag|up <object> [x y]         pointer events on the object's handlers
//   enter|exit <object> <other>         trigger enter/exit with the other object's collider
//   type <object> <text>                text typed into the object's InputField (a Dropdown: the option's index)
//   marker <object> found|lost          a Vuforia marker seen or lost
//   card <object> <x> <y> [facing]      a card laid on a cell of the board in play, facing up/right/down/left, seen by the camera
//   vbutton <object> press|release      a Vuforia virtual button
//   web <url>                           a tap on a link in the open web view
//   gui <label>                         a press on the debug GUI's button with that label
//   wait <frames> | sec <seconds>       let time pass
//   show                                the active scene's name, the visible texts and an open web view's address
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        public static string Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return null;
            string verb = parts[0].ToLowerInvariant();
            string target = parts.Length > 1 ? parts[1] : "";
            string rest = parts.Length > 2 ? parts[2] : "";
            switch (verb)
            {
                case "show":
                    return Show();
                case "wait":
                    Engine.RunFrames(parts.Length > 1 ? int.Parse(target) : 1);
                    Settle();
                    return null;
                case "sec":
                    Engine.RunSeconds(float.Parse(target, CultureInfo.InvariantCulture));
                    Settle();
                    return null;
                case "click":
                    Click(target, rest);
                    break;
                case "down":
                case "drag":
                case "up":
                    Pointer(verb, Find(target), rest);
                    break;
                case "enter":
                case "exit":
                    Trigger(verb, Find(target), Find(rest));
                    break;
                case "type":
                    GameObject typed = Find(target);
                    if (typed.GetComponents<Dropdown>().Length > 0)
                    {
                        typed.GetComponent<Dropdown>().value = int.Parse(rest);
                        break;
                    }
                    Component(typed, typeof(InputField), "type").GetType().GetMethod("TypeText").Invoke(typed.GetComponent<InputField>(), new object[] { rest });
                    break;
                case "marker":
                    Find(target).GetComponent<Vuforia.TrackableBehaviour>().SetStatus(rest == "lost" ? Vuforia.TrackableBehaviour.Status.NO_POSE : Vuforia.TrackableBehaviour.Status.TRACKED);
                    break;
                case "card":
                    LayCard(Find(target), rest.Split(' '));
                    break;
                case "vbutton":
                    Find(target).GetComponent<Vuforia.VirtualButtonBehaviour>().SetPressed(rest != "release");
                    break;
                case "gui":
                    GUI.Pressed = (target + " " + rest).Trim();
                    Engine.RunFrames(1);
                    break;
                case "web":
                    UniWebView view = UnityEngine.Object.FindObjectOfType<UniWebView>() ?? throw new ArgumentException("No web view is open");
                    if (!view.Navigate(target)) view.Load(target);
                    break;
                default:
                    throw new ArgumentException("Unknown command: " + verb);
            }
            Settle();
            return null;
        }

        /// <summary>Runs frames until no request is pending and the frame's work is done.</summary>
        public static void Settle()
        {
            Engine.RunUntilIdle();
        }

        /// <summary>Moves the card onto the middle of the cell (as the game finds that cell), turned to the facing on the board, and lets the camera see it.</summary>
        static void LayCard(GameObject card, string[] cell)
        {
            ARBoardCoreGameManagerBase board = ImageTargetManager.instance.GetCoreGameManagerBase();
            card.transform.position = board.GetChildRefTransform(new Position(int.Parse(cell[0]), int.Parse(cell[1]))).position;
            int facing = cell.Length > 2 ? Array.IndexOf(new[] { "up", "right", "down", "left" }, cell[2]) : 0;
            card.transform.rotation = board.boardCorner_LowerLeft.rotation * Quaternion.Euler(0f, 90f * facing, 0f);
            card.GetComponent<Vuforia.TrackableBehaviour>().SetStatus(Vuforia.TrackableBehaviour.Status.TRACKED);
        }

        static void Click(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            if (dot > 0 && !target.Contains("/"))
            {
                string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
                MonoBehaviour mb = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => IsA(m.GetType(), typeName))
                    ?? UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true).FirstOrDefault(m => IsA(m.GetType(), typeName))
                    ?? GameObject.Find(typeName)?.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.GetType().GetMethod(methodName) != null)
                    ?? throw new ArgumentException("No active " + typeName + " in scene " + SceneManager.GetActiveScene().name);
                MethodInfo method = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == methodName && !m.IsSpecialName && m.GetParameters().Length <= (arg.Length > 0 ? 1 : 0))
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault()
                    ?? throw new ArgumentException(typeName + " has no handler " + methodName);
                object[] args = method.GetParameters().Select(p => Convert(arg, p.ParameterType)).ToArray();
                object result = method.Invoke(mb, args);
                if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                return;
            }
            GameObject go = Find(target);
            PointerEventData e = new PointerEventData(EventSystem.current) { pointerPress = go };
            if (!ExecuteEvents.Execute(go, e, ExecuteEvents.pointerClickHandler))
                throw new ArgumentException(target + " has nothing to click");
        }

        static bool IsA(Type t, string typeName)
        {
            for (; t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static Vector2 pressPosition, lastPosition;

        /// <summary>The collider object pressed by the mouse: Unity sends it OnMouseDown, OnMouseDrag each frame while held, and OnMouseUp.</summary>
        static GameObject mouseTarget;

        static Commands()
        {
            Engine.BeforeFrame += () => { if (mouseTarget != null) mouseTarget.SendMessage("OnMouseDrag"); };
        }

        /// <summary>Where an object is on screen: a world object with a collider (a map tile) as the main camera sees it, any other at its position.</summary>
        static Vector2 ScreenPoint(GameObject go) =>
            go.GetComponents<Collider>().Length > 0 && go.GetComponents<Graphic>().Length == 0 && Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;

        static void Pointer(string verb, GameObject go, string at)
        {
            string[] xy = at.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Vector2 pos = xy.Length == 2 ? new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) : ScreenPoint(go);
            if (verb == "down") pressPosition = lastPosition = pos;
            PointerEventData e = new PointerEventData(EventSystem.current) { position = pos, pressPosition = pressPosition, delta = pos - lastPosition, pointerPress = go, pointerDrag = go };
            lastPosition = pos;
            Input.mousePosition = pos;
            switch (verb)
            {
                case "down":
                    Input.SetKey(KeyCode.Mouse0, true);
                    ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
                    if (go.GetComponent<Collider>() != null) { mouseTarget = go; go.SendMessage("OnMouseDown"); }
                    break;
                case "drag":
                    e.dragging = true;
                    ExecuteEvents.Execute(go, e, ExecuteEvents.beginDragHandler);
                    ExecuteEvents.Execute(go, e, ExecuteEvents.dragHandler);
                    break;
                default:
                    Input.SetKey(KeyCode.Mouse0, false);
                    ExecuteEvents.Execute(go, e, ExecuteEvents.endDragHandler);
                    ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler);
                    if (mouseTarget != null) mouseTarget.SendMessage("OnMouseUp");
                    mouseTarget = null;
                    break;
            }
        }

        static void Trigger(string verb, GameObject go, GameObject other)
        {
            Collider c = other.GetComponent<Collider>() ?? other.AddComponent<BoxCollider>();
            go.SendMessage(verb == "enter" ? "OnTriggerEnter" : "OnTriggerExit", c);
        }

        static Component Component(GameObject go, Type type, string verb) =>
            go.GetComponent(type) ?? throw new ArgumentException(go.name + " has no " + type.Name + " to " + verb);

        /// <summary>
        /// An active object by name or by path (Root/Child/...); `Type[i]` is the i-th active object
        /// carrying that component or so named, in hierarchy order; `Type.field` is what that field of the
        /// scene's component points at.
        /// </summary>
        public static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name)
                ?? Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && Path(g.transform).EndsWith("/" + name));
            System.Text.RegularExpressions.Match indexed = System.Text.RegularExpressions.Regex.Match(name, @"^([^/\[]+)\[(\d+)\]$");
            if (go == null && indexed.Success)
                go = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(false))
                    .Where(c => c.name == indexed.Groups[1].Value || c.GetComponents<MonoBehaviour>().Any(m => IsA(m.GetType(), indexed.Groups[1].Value))).Select(c => c.gameObject)
                    .Distinct().Skip(int.Parse(indexed.Groups[2].Value)).FirstOrDefault();
            int dot = name.IndexOf('.');
            if (go == null && dot > 0 && !name.Contains("/"))
            {
                MonoBehaviour owner = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => IsA(m.GetType(), name.Substring(0, dot)));
                FieldInfo field = owner?.GetType().GetField(name.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object value = field?.GetValue(owner);
                go = value is GameObject g ? g : (value as Component)?.gameObject;
            }
            if (go == null && Environment.GetEnvironmentVariable("GAME_DEBUG") == "1")
                foreach (GameObject g in Engine.AllObjects().Where(g => g.GetComponents<MonoBehaviour>().Any(m => indexed.Success && IsA(m.GetType(), indexed.Groups[1].Value))))
                    Console.WriteLine("  candidate " + Path(g.transform) + " active=" + g.activeInHierarchy + " self=" + g.activeSelf);
            return go ?? throw new ArgumentException("No active object named " + name + " in scene " + SceneManager.GetActiveScene().name);
        }

        static string Path(Transform t) => t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;

        /// <summary>
        /// The active scene's name, then each visible text and input, and each object the scripts have shown,
        /// in hierarchy order; then where a moved character stands, an open web view's address and what the debug
        /// GUI drew.
        /// </summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== scene: " + SceneManager.GetActiveScene().name);
            foreach (GameObject root in Engine.Roots())
                foreach (Component c in root.GetComponentsInChildren<Component>(false))
                {
                    if (c is Text t && t.isActiveAndEnabled && t.text.Trim().Length > 0 && t.GetComponentsInParent<InputField>().Length == 0)
                        sb.AppendLine(Path(t.transform).TrimStart('/') + ": " + t.text);
                    else if (c is InputField f && f.isActiveAndEnabled)
                        sb.AppendLine(Path(f.transform).TrimStart('/') + " [input]: " + f.text);
                    else if (c is Transform tr && tr.gameObject.ShownByCode && tr.GetComponents<Text>().Length == 0 && tr.GetComponents<InputField>().Length == 0)
                        sb.AppendLine(Path(tr).TrimStart('/') + " [shown]");
                }
            foreach (CharacterMove character in UnityEngine.Object.FindObjectsOfType<CharacterMove>())
                sb.AppendLine(Path(character.transform).TrimStart('/') + " [at] " + character.transform.position + " facing " + Mathf.Round(character.transform.eulerAngles.y) + "°");
            foreach (string url in Application.OpenedURLs) sb.AppendLine("[opened] " + url);
            foreach (UniWebView view in UnityEngine.Object.FindObjectsOfType<UniWebView>().Where(v => v.Url.Length > 0)) sb.AppendLine("[web view] " + view.Url);
            foreach (string drawn in GUI.Drawn) sb.AppendLine(drawn);
            Application.OpenedURLs.Clear();
            return sb.Append("==").ToString();
        }
    }
}
