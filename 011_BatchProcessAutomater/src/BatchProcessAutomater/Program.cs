/*
 * The entry point hooks an assembly resolver, then runs the BatchConfig form on an STA thread.
 * Names starting with PdnLib resolve to the already-loaded assembly holding ColorBgra. Names
 * starting with ScriptLab load ScriptLab.dll from an Effects folder under the application's base
 * directory. Any other name returns null, so normal resolution failure applies.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Security.Permissions;

namespace BatchProcessAutomater
{
    static class Program
    {
       

        [STAThread]
        [SecurityPermissionAttribute(SecurityAction.Demand,ControlAppDomain=true)]
        static void Main()
        {
            // Hooked before the form runs, so later references to these libraries go through the
            // handler.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            Control.CheckForIllegalCrossThreadCalls = true;

            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();
            Application.Run(new BatchConfig());

        }

       

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // A prefix match, so any version or culture in the full assembly name is accepted.
            if (args.Name.StartsWith("PdnLib"))
                return typeof(PaintDotNet.ColorBgra).Assembly;
            if (args.Name.StartsWith("ScriptLab"))
            {
                string dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Effects");
                dllPath = Path.Combine(dllPath, "ScriptLab.dll");
                return Assembly.LoadFrom(dllPath);
            }
            else
                return null;
        }

       
    }
}
