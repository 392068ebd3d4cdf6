using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Xunit;
using Zenvatix.Apps.ThemeCreator.Model;

// The program's state (CoreDataSingleton, Settings.Default) is shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThemeCreator.Tests
{
    static class TestSetup
    {
        [ModuleInitializer]
        internal static void Initialise()
        {
            // WPF is not on this machine. The program's settings hold one WPF type (the main
            // window's WindowState), and the settings class reads every property's type; the
            // compiled theme's reader names MessageBox on its failure path. So the runtime is
            // handed a PresentationFramework that holds just those.
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                if (name.Name != "PresentationFramework")
                    return null;
                var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
                var module = assembly.DefineDynamicModule(name.Name);
                var windowState = module.DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
                windowState.DefineLiteral("Normal", 0);
                windowState.DefineLiteral("Minimized", 1);
                windowState.DefineLiteral("Maximized", 2);
                windowState.CreateType();
                var messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                var enums = new[] { "MessageBoxButton", "MessageBoxImage", "MessageBoxResult" }.Select(e => module.DefineEnum("System.Windows." + e, TypeAttributes.Public, typeof(int))).ToArray();
                var show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, enums[2], new[] { typeof(string), typeof(string), enums[0], enums[1] }).GetILGenerator();
                show.Emit(OpCodes.Ldc_I4_0);
                show.Emit(OpCodes.Ret);
                foreach (var e in enums)
                    e.CreateType();
                messageBox.CreateType();
                var image = new MemoryStream();
                assembly.Save(image);
                image.Position = 0;
                return context.LoadFromStream(image);
            };

            // The singleton starts its installed-font scan (which first empties the collection)
            // on the current task scheduler: made on this one, the scan is over before a test runs.
            var scheduler = new ConcurrentExclusiveSchedulerPair();
            Task.Factory.StartNew(() => CoreDataSingleton.Instance, default, TaskCreationOptions.None, scheduler.ExclusiveScheduler).Wait();
            scheduler.Complete();
            scheduler.Completion.Wait();
        }
    }
}
