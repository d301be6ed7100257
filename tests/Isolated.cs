using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

// Each test plays the game in a fresh copy of its assemblies, as a new run of the program would: the game's
// singletons and static state, the Unity stand-in's scene and the plug-ins' state start anew.
//     [Fact] public void Something() { if (Isolated.Run()) return; ...the test... }
public static class Isolated
{
    /// <summary>
    /// Each load has its own copy of this static. Only the copy Run sets is true, which is how the
    /// test body knows it runs fresh.
    /// </summary>
    static bool inside;
    static readonly string[] Fresh = { "Assembly-CSharp", "UnityEngine", "Plugins", "Player", "Tests" };

    // Runs the calling test again in a fresh load context and returns true; inside that context returns false.
    public static bool Run()
    {
        if (inside) return false;
        // The caller's frame names the test, so Run must be called from the test method itself.
        MethodBase test = new StackFrame(1).GetMethod();
        var context = new FreshContext(Path.GetDirectoryName(typeof(Isolated).Assembly.Location));
        try
        {
            Assembly tests = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
            tests.GetType(typeof(Isolated).FullName).GetField(nameof(inside), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            Type type = tests.GetType(test.DeclaringType.FullName);
            // The test must be a public parameterless method, in a class with a parameterless
            // constructor.
            type.GetMethod(test.Name, Type.EmptyTypes).Invoke(Activator.CreateInstance(type), null);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the test's own exception with its stack, not the reflection wrapper.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
        return true;
    }

    class FreshContext : AssemblyLoadContext
    {
        readonly string dir;
        public FreshContext(string dir) : base(isCollectible: true) { this.dir = dir; }

        /// <summary>
        /// Assemblies not listed return null and come from the default context, so xunit's types
        /// are shared with the runner.
        /// </summary>
        protected override Assembly Load(AssemblyName name) =>
            Array.IndexOf(Fresh, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
    }
}
