// Stand-in for Unity's Camera: a plain property holder; Camera.main is the first active camera tagged MainCamera;
// screen/world conversions are the plain linear maps of an orthographic view centred on the camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.AllLive(true))
                    if (g.tag == "MainCamera" && g.GetComponent(typeof(Camera)) is Camera c && c.enabled) return c;
                return null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 WorldToViewportPoint(Vector3 w) => ScreenToViewportPoint(WorldToScreenPoint(w));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
        public void Render() { }
    }

    // Stand-in for Unity's Canvas: holds its sorting order; there is no layout pass to force.
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    // Stand-in for Unity's CanvasGroup: alpha, interactable and blocksRaycasts as plain values.
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
