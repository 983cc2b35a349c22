// Stands in for the Unity engine's objects: GameObject, Component, MonoBehaviour, Transform, Mesh, MeshFilter
// and the attributes the scripts carry; Engine runs frames as the engine's player loop would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class GameObject
    {
        internal static readonly List<Component> all = new List<Component>();
        readonly List<Component> components = new List<Component>();
        public readonly Transform transform = new Transform();

        /// <summary>Adds a component and calls its Awake at once, as Unity does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            all.Add(component);
            component.Call("Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component
    {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        internal void Call(string message)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component { }

    /// <summary>A transform without a parent: local and world values are the same.</summary>
    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation { get { return rotation; } set { rotation = value; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Matrix4x4 localToWorldMatrix
        {
            get { return Matrix4x4.Of(v => rotation * new Vector3(v.x * localScale.x, v.y * localScale.y, v.z * localScale.z)); }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                return Matrix4x4.Of(v =>
                {
                    var r = Quaternion.Inverse(rotation) * v;
                    return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
                });
            }
        }
    }

    public class Mesh
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        // Normals and bounds only serve rendering, which is not rebuilt.
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    /// <summary>Not Unity's: runs the frames that the engine would run.</summary>
    public static class Engine
    {
        public const float frameTime = 1 / 60f;

        /// <summary>Calls Start on each component not started yet, then Update on each, then moves Time.time on by a frame.</summary>
        public static void RunFrame()
        {
            var components = GameObject.all.ToArray();
            foreach (var component in components.Where(c => !c.started))
            {
                component.started = true;
                component.Call("Start");
            }
            foreach (var component in components) component.Call("Update");
            Time.time += frameTime;
            Thread.Sleep(TimeSpan.FromSeconds(frameTime));
        }

        /// <summary>Forgets every object and sets Time.time back to 0, as a new scene would.</summary>
        public static void Reset()
        {
            GameObject.all.Clear();
            Time.time = 0;
        }
    }
}
