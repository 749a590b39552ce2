// Stand-in for the Unity engine (UnityEngine): Inspector and serialization attributes, UnityEvent and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Inspector attributes with no behaviour, a UnityEvent offering only AddListener and Invoke,
    /// and a SceneManager that here has none of Unity's scene-loading methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) : this(t) { m_Type1 = t1; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);

    /// Listeners added in code; not serialized, so a clone starts without them.
    [Serializable]
    public abstract class UnityEventBase<D> where D : Delegate
    {
        [NonSerialized] internal List<D> calls = new List<D>();
        public void AddListener(D d) { calls.Add(d); }
        internal void Fire(Action<D> f)
        {
            foreach (D d in calls.ToArray())
            {
                try
                {
                    f(d);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
    [Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => Fire(d => d()); }
    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) => Fire(d => d(a)); }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
