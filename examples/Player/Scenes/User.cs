// The user of the kiosk, acting on objects by name through the engine's host API: a touch screen, so each press is one
// touch (the app's drag code reads the touch count) that also moves the mouse. A UI element is touched at its middle; a 3D
// object is touched where its picture is in the render panel that shows the 3D view.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public static class User
    {
        /// <summary>Pixels the finger moves per frame while dragging.</summary>
        public const float DragStepPixels = 10f;

        /// <summary>The active object of that name; a clone also answers to its prefab's name.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.name != name && t.name != name + "(Clone)") continue;
                if (found != null) throw new ArgumentException("several active objects are named " + name);
                found = t.gameObject;
            }
            return found ?? throw new ArgumentException("no active object is named " + name);
        }

        public static void Click(string name)
        {
            GameObject target = Aim(Find(name), out Vector2 p);
            SetTouch(p, TouchPhase.Began, Vector2.zero);
            EngineHost.PointerDown(target, p);
            SetTouch(p, TouchPhase.Ended, Vector2.zero);
            EngineHost.PointerUp(target, p);
        }

        /// <summary>Types over what an InputField holds (the user selects it all first); no Enter.</summary>
        public static void Type(string name, string text)
        {
            GameObject go = Find(name);
            var field = go.GetComponent<UnityEngine.UI.InputField>();
            if (field == null) throw new ArgumentException(name + " is not a text field");
            field.text = "";
            EngineHost.TypeText(go, text, false);
        }

        /// <summary>Presses on the object, moves by (dx, dy) pixels a step per frame, then lifts; frame runs one frame.</summary>
        public static void Drag(string name, Vector2 by, Action frame)
        {
            GameObject target = Aim(Find(name), out Vector2 p);
            int steps = Mathf.Max(1, Mathf.CeilToInt(by.magnitude / DragStepPixels));
            Vector2 step = by / steps;
            SetTouch(p, TouchPhase.Began, Vector2.zero);
            EngineHost.PointerDown(target, p);
            frame();
            for (int i = 0; i < steps; i++)
            {
                p += step;
                SetTouch(p, TouchPhase.Moved, step);
                EngineHost.Drag(target, p, step);
                frame();
            }
            SetTouch(p, TouchPhase.Ended, Vector2.zero);
            EngineHost.PointerUp(target, p);
        }

        public static void Key(KeyCode key) => EngineHost.PressKey(key);

        /// <summary>What the user sees: the scene, what can be touched (3D objects with their place on screen) and the texts.</summary>
        public static IEnumerable<string> Look()
        {
            yield return "Scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var touch = new List<string>();
            var view = new List<string>();
            var texts = new List<string>();
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                GameObject go = t.gameObject;
                Collider collider = go.GetComponent<Collider>();
                if (collider != null && collider.enabled && !collider.isTrigger && go.layer != 2)
                {
                    // Listed when nothing hides it from the render camera.
                    Vector3 eye = Camera_Manager.instance.cameraRender.transform.position;
                    try
                    {
                        Aim(go, out Vector2 p);
                        if (Physics.Raycast(eye, collider.bounds.center - eye, out RaycastHit hit) && hit.collider == collider)
                            view.Add($"{go.name} at ({p.x:0}, {p.y:0})");
                    }
                    catch (ArgumentException) { }
                }
                else if (go.GetComponent<IEventSystemHandler>() != null && t is RectTransform)
                    touch.Add(go.name);
                var text = go.GetComponent<UnityEngine.UI.Text>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                    texts.Add(go.name + " \"" + text.text + "\"");
            }
            touch.Sort();
            view.Sort();
            texts.Sort();
            yield return "Touch: " + string.Join(", ", touch);
            if (view.Count > 0) yield return "In view: " + string.Join(", ", view);
            yield return "Texts: " + string.Join(", ", texts);
        }

        /// <summary>Where the finger goes to reach go, and the object it lands on.</summary>
        static GameObject Aim(GameObject go, out Vector2 point)
        {
            if (go.transform is RectTransform)
            {
                point = EngineHost.ScreenPointOf(go);
                return go;
            }
            CanvasRT_Panel panel = UnityEngine.Object.FindObjectOfType<CanvasRT_Panel>();
            if (panel == null) throw new ArgumentException("the 3D view is not shown");
            Collider collider = go.GetComponent<Collider>();
            Vector3 world = collider != null && collider.enabled ? collider.bounds.center : go.transform.position;
            // The inverse of CanvasRT_Manager.GetLocalCursor: render-texture pixels to the panel's local point.
            Vector3 pixel = Camera_Manager.instance.cameraRender.WorldToScreenPoint(world);
            float scaleFactor = UI_Manager.instance.canvas.scaleFactor;
            Vector2 size = panel.rectTrans.rect.size * scaleFactor;
            Vector2 local = ((Vector2)pixel / CanvasRT_Render.instance.scale - size * 0.5f) / scaleFactor;
            if (pixel.z <= 0 || !panel.rectTrans.rect.Contains(local)) throw new ArgumentException(go.name + " is not in view");
            point = RectTransformUtility.WorldToScreenPoint(Camera_Manager.instance.cameraCanvas, panel.rectTrans.TransformPoint(local));
            return panel.gameObject;
        }

        static void SetTouch(Vector2 position, TouchPhase phase, Vector2 delta)
        {
            EngineHost.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase, tapCount = 1 });
        }
    }
}
