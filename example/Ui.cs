// The host's part: small helpers that build the objects a scene file would hold.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds UI nodes in code and wires them together, one GameObject per call, each returned so
    /// callers can nest further nodes under it.
    /// </summary>
    static class Ui
    {
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            // Passing typeof(RectTransform) gives the node a RectTransform from the start, so the
            // Text, Image and Button components added later sit on a UI transform.
            var go = new GameObject(name, typeof(RectTransform));
            // With worldPositionStays false the node keeps its local position, rotation and scale
            // relative to the new parent, so Panel's localPosition set afterwards is in the
            // parent's space.
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        public static Text Label(Transform parent, string name, string text = "", bool active = true)
        {
            var t = Add<Text>(Node(name, parent, active));
            t.text = text;
            return t;
        }

        public static Image Img(Transform parent, string name, bool active = true)
        {
            var i = Add<Image>(Node(name, parent, active));
            // The node name doubles as the art key, so Panel's backdrop is looked up as
            // "Backdrop".
            i.sprite = Art.Sprite(name);
            return i;
        }

        public static Button Btn(Transform parent, string name, Action onClick = null, bool active = true)
        {
            var go = Node(name, parent, active);
            // Unlike Img, this Image gets no sprite.
            Add<Image>(go);
            var b = Add<Button>(go);
            // The lambda adapts the Action to the button's listener type; a null onClick leaves
            // the button with no listener.
            if (onClick != null) b.onClick.AddListener(() => onClick());
            return b;
        }

        /// <summary>A button with a text label as child 0.</summary>
        public static Button TextBtn(Transform parent, string name, string label, Action onClick = null)
        {
            var b = Btn(parent, name, onClick);
            // The label is the first child of a freshly made button, hence child 0, and
            // Child(b.transform, "Label") finds it.
            Label(b.transform, "Label", label);
            return b;
        }

        /// <summary>A sliding panel: its first child is the faded backdrop image.</summary>
        public static Transform Panel(Transform parent, string name, bool active = false, float x = -2000)
        {
            var p = Node(name, parent, active).transform;
            p.localPosition = new Vector3(x, 0, 0);
            // Made first, the backdrop is child 0, and later siblings draw over it.
            Img(p, "Backdrop");
            return p;
        }

        public static Transform Child(Transform t, params string[] names)
        {
            // Each name descends one level: Child(root, "Menu", "Backdrop") finds Menu under root,
            // then Backdrop under Menu. With no names t comes back unchanged; a missing name makes
            // t null and any further name then fails.
            foreach (var n in names) t = t.Find(n);
            return t;
        }
    }

    /// <summary>Blank placeholders for the art and sound the scenes name.</summary>
    static class Art
    {
        public static Sprite Sprite(string name) => new Sprite(name);
        public static AudioClip Clip(string name) => new AudioClip(name);
    }
}
