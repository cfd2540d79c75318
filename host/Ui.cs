// The host's scene-building helpers: GameObjects, UI widgets, and inspector-style wiring of fields by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Ui
    {
        /// <summary>
        /// Creates a plain GameObject, parents it with worldPositionStays false so its local
        /// transform values are kept, and adds each listed component type in the given order; with
        /// no types it carries only a Transform.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, params Type[] comps)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in comps) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// Builds the camera object with an AudioSource beside the Camera and tags it "MainCamera",
        /// the tag that Unity's Camera.main lookup searches for.
        /// </summary>
        public static GameObject MainCamera()
        {
            var cam = Go("Main Camera", null, typeof(Camera), typeof(AudioSource));
            cam.tag = "MainCamera";
            return cam;
        }

        /// <summary>
        /// Creates the object with a RectTransform from the start so UI components can be added to
        /// it; an inactive node is switched off only after it has been parented.
        /// </summary>
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }
        /// <summary>
        /// Forwards to the Transform overload, reading parent.transform, so a null GameObject
        /// parent throws here rather than giving a root node.
        /// </summary>
        public static GameObject Node(string name, GameObject parent, bool active = true) => Node(name, parent.transform, active);

        public static Text Txt(string name, GameObject parent, string text = "", bool active = true)
        {
            // The Text component sits on a new child node, so the returned component's GameObject
            // is that node and not parent.
            var t = Node(name, parent, active).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Img(string name, GameObject parent, bool active = true, string sprite = null)
        {
            var i = Node(name, parent, active).AddComponent<Image>();
            // A sprite is only assigned when a name is passed; otherwise the Image keeps its
            // default.
            if (sprite != null) i.sprite = new Sprite(sprite);
            return i;
        }

        public static Button Btn(string name, GameObject parent, UnityAction onClick, string label = null)
        {
            var go = Node(name, parent);
            // The Image goes on before the Button so the button has a graphic on the same object;
            // the optional label becomes a child named "Text".
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            if (label != null) Txt("Text", go, label);
            return b;
        }

        public static InputField Field(string name, GameObject parent, UnityAction<string> onEnd = null, bool active = true)
        {
            var go = Node(name, parent, active);
            go.AddComponent<Image>();
            var f = go.AddComponent<InputField>();
            // The InputField's text component is a fresh child named "Text", and onEnd is
            // registered on onEndEdit, so it fires when editing finishes.
            f.textComponent = Txt("Text", go);
            if (onEnd != null) f.onEndEdit.AddListener(onEnd);
            return f;
        }

        public static Toggle Tgl(string name, GameObject parent, bool on, string label = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var t = go.AddComponent<Toggle>();
            // The toggle's state is set directly on isOn after creation; the optional label is a
            // child named "Label".
            t.isOn = on;
            if (label != null) Txt("Label", go, label);
            return t;
        }

        public static Dropdown Drop(string name, GameObject parent, string[] options, UnityAction<int> onChange = null)
        {
            var go = Node(name, parent);
            go.AddComponent<Image>();
            var d = go.AddComponent<Dropdown>();
            foreach (var o in options) d.options.Add(new Dropdown.OptionData(o));
            // The caption shows the first option, or an empty string when options is empty; each
            // option string becomes one OptionData in order.
            d.captionText = Txt("Label", go, options.Length > 0 ? options[0] : "");
            if (onChange != null) d.onValueChanged.AddListener(onChange);
            return d;
        }

        public static Slider Sld(string name, GameObject parent, float value, UnityAction<float> onChange = null)
        {
            var s = Node(name, parent).AddComponent<Slider>();
            s.value = value;
            if (onChange != null) s.onValueChanged.AddListener(onChange);
            return s;
        }

        // ---- reflection: fields set the way the inspector would ----
        const BindingFlags Inst = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Tries conversions in a fixed order: null gives the type's default (0 for int, null for
        /// classes), then plain assignment, enums, user-defined conversion operators on the target
        /// type, and finally IConvertible for primitives, string and decimal.
        /// </summary>
        public static object Convert(object v, Type to)
        {
            if (v == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
            var from = v.GetType();
            if (to.IsAssignableFrom(from)) return v;
            // Enum names are parsed case-insensitively; numbers go through Int64, so 2 and 2.0
            // both give the enum value 2.
            if (to.IsEnum) return v is string s ? Enum.Parse(to, s, true) : Enum.ToObject(to, System.Convert.ToInt64(v));
            foreach (var m in to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters().Length == 1)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    if (pt.IsAssignableFrom(from)) return m.Invoke(null, new[] { v });
                    // When an operator takes a primitive, the value is first changed to that
                    // primitive, e.g. an int 3 into a float 3 for an operator taking a float.
                    if (pt.IsPrimitive && v is IConvertible) return m.Invoke(null, new[] { System.Convert.ChangeType(v, pt) });
                }
            if (v is IConvertible && (to.IsPrimitive || to == typeof(string) || to == typeof(decimal)))
                return System.Convert.ChangeType(v, to, System.Globalization.CultureInfo.InvariantCulture);
            // With no matching route the value is handed back unchanged, so the caller may still
            // receive the source type.
            return v;
        }

        // Inspector-style wiring: every null public field of an Object type is filled from the descendant of `root`
        // named like the field (a GameObject, or that object's component of the field's type). Arrays: the children
        // of the descendant named like the field. Serializable plain classes: created and wired from that descendant.
        public static void Wire(object comp, Transform root, bool byTypeFallback = false)
        {
            // Only public instance fields are walked here; private [SerializeField] fields are
            // left to InitSerialized.
            foreach (var f in comp.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly) continue;
                var cur = f.GetValue(comp);
                var ft = f.FieldType;
                if (ft.IsArray)
                {
                    // An array counts as already wired when its first element is non-null and, for
                    // Unity objects, not reported null by Unity's overloaded equality.
                    if (cur is Array a && a.Length > 0 && a.GetValue(0) != null && !(a.GetValue(0) is UnityEngine.Object o0 && o0 == null)) continue;
                    var et = ft.GetElementType();
                    if (!IsObjType(et) && !IsPlainClass(et)) continue;
                    var holder = FindDeep(root, f.Name);
                    if (holder == null) continue;
                    // The array length equals the holder's direct child count, and each child is
                    // resolved in order; a child lacking the wanted component leaves a null
                    // element.
                    var arr = Array.CreateInstance(et, holder.childCount);
                    for (int i = 0; i < holder.childCount; i++) arr.SetValue(Resolve(holder.GetChild(i), et), i);
                    f.SetValue(comp, arr);
                    continue;
                }
                if (IsObjType(ft))
                {
                    // Unity's overloaded != treats destroyed objects as missing, so those fields
                    // are refilled too.
                    if (cur is UnityEngine.Object uo && uo != null) continue;
                    var t = FindDeep(root, f.Name);
                    object v = t != null ? Resolve(t, ft) : null;
                    // With the fallback on, a Component field with no same-named descendant takes
                    // the first component of its type found anywhere under root, inactive objects
                    // included.
                    if (v == null && byTypeFallback && typeof(Component).IsAssignableFrom(ft)) v = root.GetComponentInChildren(ft, true);
                    // A field is only written when something was found, so unmatched fields keep
                    // whatever they held.
                    if (v != null) f.SetValue(comp, v);
                }
                else if (IsPlainClass(ft))
                {
                    // Unlike Object fields, a plain-class field is replaced whenever a same-named
                    // descendant exists, even if it already held an instance.
                    var t = FindDeep(root, f.Name);
                    if (t == null) continue;
                    f.SetValue(comp, Resolve(t, ft));
                }
            }
        }

        // What Unity's serializer does for every component of a scene or prefab: serialized fields of plain
        // [Serializable] classes (and UnityEvents) are never null, nor are serialized arrays and lists.
        public static void Inspector(GameObject root)
        {
            // Inactive descendants are included, so components on hidden panels get the same
            // defaults.
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) InitSerialized(c, 0);
        }

        static void InitSerialized(object o, int depth)
        {
            // Recursion stops below depth 3, which bounds nested or self-referencing serializable
            // types.
            if (o == null || depth > 3) return;
            foreach (var f in o.GetType().GetFields(Inst))
            {
                // A field counts as serialized when it is public or carries [SerializeField], and
                // is neither readonly nor [NonSerialized].
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                var ft = f.FieldType;
                var cur = f.GetValue(o);
                if (cur != null)
                {
                    // Existing non-generic, non-array serializable objects are descended into so
                    // their own null members get filled.
                    if (!ft.IsArray && ft.IsClass && !IsObjType(ft) && Ser(ft) && ft != typeof(string) && depth < 3 && !ft.IsGenericType)
                        InitSerialized(cur, depth + 1);
                    continue;
                }
                // A null one-dimensional array of serializable or Object elements becomes an empty
                // array; a null List<T> becomes an empty list.
                if (ft.IsArray && ft.GetArrayRank() == 1 && (Ser(ft.GetElementType()) || IsObjType(ft.GetElementType())))
                    f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(o, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft != typeof(string) && !IsObjType(ft) && Ser(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    // A new plain serializable instance is built with its parameterless
                    // constructor and then initialised one level deeper.
                    var v = Activator.CreateInstance(ft);
                    f.SetValue(o, v);
                    InitSerialized(v, depth + 1);
                }
            }
        }

        static bool IsObjType(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);
        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !IsObjType(t) && Ser(t)
            && !IsEvent(t) && t.GetConstructor(Type.EmptyTypes) != null;

        static bool Ser(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsDefined(typeof(SerializableAttribute), false);

        static bool IsEvent(Type t)
        {
            // Walks the base-type chain, so a class deriving from a UnityEngine.Events type in
            // another namespace still counts as an event.
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static object Resolve(Transform t, Type ft)
        {
            if (ft == typeof(GameObject)) return t.gameObject;
            if (ft == typeof(UnityEngine.Object)) return t.gameObject;
            // The ternary turns a component that Unity's == reports as null into a real C# null,
            // so callers' plain null checks treat it as missing.
            if (typeof(Component).IsAssignableFrom(ft)) { var c = t.GetComponent(ft); return c == null ? null : c; }
            // A plain class is created and wired against this transform with the by-type fallback
            // switched on.
            if (IsPlainClass(ft)) { var o = Activator.CreateInstance(ft); Wire(o, t, true); return o; }
            return null;
        }

        /// <summary>
        /// Breadth-first and case-insensitive, checking root itself first, so the shallowest match
        /// wins; with root children "A" and "B" and a grandchild "b" under A, FindDeep(root, "b")
        /// returns the child B.
        /// </summary>
        public static Transform FindDeep(Transform root, string name)
        {
            if (root == null) return null;
            var q = new Queue<Transform>();
            q.Enqueue(root);
            while (q.Count > 0)
            {
                var t = q.Dequeue();
                if (string.Equals(t.name, name, StringComparison.OrdinalIgnoreCase)) return t;
                for (int i = 0; i < t.childCount; i++) q.Enqueue(t.GetChild(i));
            }
            return null;
        }

        public static string PathOf(Transform t)
        {
            // Prepends each ancestor's name, giving a root-first path such as
            // "Canvas/Panel/Button".
            string p = t.name;
            for (var x = t.parent; x != null; x = x.parent) p = x.name + "/" + p;
            return p;
        }
    }
}
