/*
 * Lets the program load dependency assemblies embedded in its executable: OnStartup registers a
 * resolver that, when the runtime cannot find an assembly, loads the bytes of the matching
 * manifest resource, or returns null if none exists.
 */
using System;
using System.Windows;
using System.Reflection;

namespace GameLauncher
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name);
            var dllName = assemblyName.Name + ".dll";
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(dllName))
            {
                if (stream == null) return null;
                var assemblyData = new Byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);
                return Assembly.Load(assemblyData);
            }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
            base.OnStartup(e);
        }
    }
}
