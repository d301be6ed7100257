// Stand-in for Unity's ScriptableObject: a data asset; CreateInstance calls its Awake and OnEnable like Unity.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in asm.GetTypes())
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.FillAsset(so);
            Engine.Life life = Engine.LifeOf(type);
            Engine.Call(so, life.Awake);
            Engine.Call(so, life.OnEnable);
            return so;
        }
    }
}
