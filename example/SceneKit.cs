/*
 * Builds game objects in code in place of editor scene and prefab files. Obj and Make create named
 * objects. Fill and FillUnder walk, by reflection, the fields of a component and of its
 * game-assembly base classes, and give each serialized field still empty a value. That value is a
 * new child carrying a component of the field's type (itself filled when the type is the game's),
 * or an empty list, event, string or array, or a new serializable object. PrefabHolder is shared
 * state: Prefabs sets it to a new inactive holder, and Prefab calls and prefab-named fields place
 * objects there, so Prefabs must be called first. Box, Block and Wire add colliders, positioned
 * blocks and persistent listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DoozyUI;
using UnityEngine;
using UnityEngine.Events;

namespace AlmostThere.Example
{
    /// <summary>Scene-building helpers: what the Unity editor's scene and prefab files would hold.</summary>
    public static class SceneKit
    {
        /// <summary>
        /// The field walk stops at the first base type outside this assembly, so engine classes
        /// such as MonoBehaviour are never filled.
        /// </summary>
        static readonly Assembly Game = typeof(GameController).Assembly;
        /// <summary>Where prefab templates go: an inactive holder.</summary>
        public static Transform PrefabHolder { get; set; }

        public static GameObject Obj(string name, Transform parent = null, int layer = 0)
        {
            var go = new GameObject(name);
            go.layer = layer;
            // worldPositionStays false places the new object at its parent's origin, with identity
            // local rotation and scale.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static T Make<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        /// <summary>A component on a new object, with every serialized reference it leaves empty filled.</summary>
        public static T Build<T>(string name, Transform parent = null) where T : Component
        {
            var c = Make<T>(name, parent);
            Fill(c);
            return c;
        }

        /// <summary>An inactive holder: what lies under it is a prefab template (no messages; Instantiate makes live copies).</summary>
        public static Transform Prefabs(Transform parent)
        {
            // Each call replaces the shared holder, and later Prefab calls and prefab-named fields
            // go under the newest one.
            PrefabHolder = Obj("Prefabs", parent).transform;
            PrefabHolder.gameObject.SetActive(false);
            return PrefabHolder;
        }

        public static T Prefab<T>(string name) where T : Component
        {
            var c = Make<T>(name, PrefabHolder);
            Fill(c);
            return c;
        }

        /// <summary>References the game sets itself or checks for null: left empty, as in the scene files.</summary>
        static readonly HashSet<string> Optional = new HashSet<string> { "target", "bottomLimitZone", "angleRestriction", "laser" };

        static bool IsPrefabField(FieldInfo f)
        {
            var n = f.Name.ToLowerInvariant();
            // A field whose lower-cased name contains "prefab" or is one of these three names is
            // created under PrefabHolder rather than under the filled component.
            return n.Contains("prefab") || n == "alltimecanvas" || n == "masteraudio" || n == "playlistcontroller";
        }

        static bool IsWindow(Type t)
        {
            // A component of one of these types gets its first UIElement field filled with a
            // UIElement on its own object, not on a new child.
            return t.Name.EndsWith("Window") || t == typeof(StoreItems) || t == typeof(SettingsButton);
        }

        static Type Concrete(Type t)
        {
            // Fields of base types get a component Unity can add. For example, a Collider2D field
            // gets a BoxCollider2D.
            if (t == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (t == typeof(Renderer)) return typeof(SpriteRenderer);
            if (t == typeof(Behaviour) || t == typeof(Component)) return typeof(MonoBehaviour);
            return t;
        }

        /// <summary>Fills each serialized field left empty: a component with a new child named after the field, recursively.</summary>
        public static void Fill(Component c) { FillUnder(c, c.transform); }

        public static RectTransform Rect(string name, Transform parent) { return (RectTransform)Obj(name, parent).transform; }

        /// <summary>Fill, with the new children under <paramref name="under"/>.</summary>
        public static void FillUnder(Component c, Transform under)
        {
            var fields = new List<FieldInfo>();
            // Starts at the runtime type and walks up through the base types. Inserting at 0 puts
            // base-class fields first, and DeclaredOnly lists each field once.
            for (var t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            bool ownElement = IsWindow(c.GetType()) && c.GetComponent<UIElement>() == null;
            foreach (var f in fields)
            {
                // Mirrors Unity's serialization rule: a field is kept when it is public and not
                // NonSerialized, or when it is marked SerializeField.
                if (!(f.IsPublic && !f.IsNotSerialized) && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (f.IsDefined(typeof(HideInInspector), false) || Optional.Contains(f.Name)) continue;
                var ft = f.FieldType;
                var v = f.GetValue(c);
                if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    // The cast to UnityEngine.Object makes the null test use Unity's equality. A
                    // reference set before Fill is kept, which is why scene code assigns fields
                    // first and calls Fill afterward.
                    if ((UnityEngine.Object)v != null) continue;
                    if (ft == typeof(UIElement) && ownElement)
                    {
                        f.SetValue(c, c.gameObject.AddComponent<UIElement>());
                        // Clearing the flag limits the own-object UIElement to the first UIElement
                        // field; later ones get children.
                        ownElement = false;
                        continue;
                    }
                    f.SetValue(c, Create(ft, f.Name, IsPrefabField(f) ? PrefabHolder : under));
                }
                else if (v != null) continue;
                else if (typeof(UnityEventBase).IsAssignableFrom(ft) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft == typeof(string)) f.SetValue(c, string.Empty);
                else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsClass && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
            }
        }

        static UnityEngine.Object Create(Type ft, string name, Transform parent)
        {
            if (ft == typeof(GameObject)) return Obj(name, parent);
            if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Obj(name, parent).transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // Components of game types are filled recursively, so a whole tree of references
                // can be built from one Fill call.
                var comp = Obj(name, parent).AddComponent(Concrete(ft));
                if (comp.GetType().Assembly == Game) Fill(comp);
                return comp;
            }
            // Other Unity objects, such as sprites, are constructed directly (non-public
            // constructors allowed) and named after the field.
            var o = (UnityEngine.Object)Activator.CreateInstance(ft, true);
            o.name = name;
            return o;
        }

        /// <summary>
        /// Runs the setup, then returns the component, so creation, setup and Fill fit into one
        /// expression, as in Set(x, Fill).
        /// </summary>
        public static T Set<T>(T c, Action<T> init) where T : Component
        {
            init(c);
            return c;
        }

        public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
        {
            // An existing BoxCollider2D is reused instead of a second one being added.
            var b = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
            b.size = new Vector2(w, h);
            b.isTrigger = trigger;
            return b;
        }

        public static GameObject Block(string name, Transform parent, float x, float y, float w, float h, string layer, string tag = "Untagged")
        {
            var go = Obj(name, parent, LayerMask.NameToLayer(layer));
            go.tag = tag;
            // The position is set after parenting and in world space, so x and y are world
            // coordinates under any parent.
            go.transform.position = new Vector3(x, y, 0);
            Box(go, w, h);
            return go;
        }

        public static void Wire(UnityEventBase evt, UnityEngine.Object target, string method) { evt.AddPersistentListener(target, method); }
    }
}
