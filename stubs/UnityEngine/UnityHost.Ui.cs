// The UI part of the host API of the Unity stand-in (not Unity API): clicking an object as a mouse click would,
// reading the texts the screen shows, and the Input System side of a key press.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class UnityHost
    {
        static partial void OnPressKey(string key) => InputSystem.InputHostSide.Press(key);

        static GameObject hovered;

        /// <summary>A left mouse click on `go`: the pointer enters it (and exits the one it was over), then pointer
        /// down, up and click go to the first object from `go` up its parents that handles each (Button runs onClick,
        /// Toggle flips isOn, EventTrigger and the game's own handlers run). Nothing happens to an inactive object or
        /// one under a CanvasGroup that blocks no raycasts. Returns whether any handler was called.</summary>
        public static bool Click(GameObject go) => Click(go, true);

        /// <summary>The pointer moves onto `go` and stays there, as before a click, with no button pressed.</summary>
        public static bool Hover(GameObject go) => Click(go, false);

        static bool Click(GameObject go, bool press)
        {
            if (go == null || !go.activeInHierarchy || !ReachesPointer(go)) return false;
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = InputSystem.Mouse.current.position.ReadValue(),
                pointerEnter = go,
            };
            bool any = false;
            if (hovered != go)   // the pointer moves onto it first: exit the object it was over, enter this one
            {
                if (hovered != null && hovered.activeInHierarchy) Send<IPointerExitHandler>(hovered, data, (h, d) => h.OnPointerExit(d));
                hovered = go;
                any |= Send<IPointerEnterHandler>(go, data, (h, d) => h.OnPointerEnter(d));
            }
            if (!press) return any;
            any |= Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
            any |= Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
            any |= Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d));
            any |= Engine.MouseClick(go); // OnMouseDown/Up on objects with a collider (combat cells and units)
            return any;
        }

        /// <summary>Calls the handlers of type T on the first object, from go up, that has an active one. As Unity's
        /// event system does, an exception in one handler is logged and the others (and the next events) still run.</summary>
        static bool Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (T h in t.GetComponents<T>())
                    if (!(h is Behaviour b) || b.isActiveAndEnabled) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h, data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return true;
            }
            return false;
        }

        /// <summary>False when a CanvasGroup on the way up blocks no raycasts.</summary>
        static bool ReachesPointer(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        /// <summary>The texts the screen shows: every enabled Text and TMP text on an active object, in tree order,
        /// with its object path; rich text tags removed, cut at maxVisibleCharacters; empty or fully transparent
        /// texts and texts under a fully transparent CanvasGroup left out.</summary>
        public static List<(string path, string text)> ScreenTexts()
        {
            var list = new List<(string path, string text)>();
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (!(c is Graphic gr) || !gr.enabled || gr.color.a <= 0f) continue;
                    string s = c is TMPro.TMP_Text tmp ? tmp.VisibleText : c is Text txt ? TextMetrics.StripTags(txt.text) : null;
                    if (string.IsNullOrWhiteSpace(s) || Transparent(go)) continue;
                    list.Add((PathOf(go), s));
                }
            }
            return list;
        }

        static bool Transparent(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (g.alpha <= 0f) return true;
                if (g.ignoreParentGroups) break;
            }
            return false;
        }

        static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }
    }
}
