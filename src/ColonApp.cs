/*
 * Starts a WPF application on an STA thread: Main constructs the application, sets its relative
 * startup URI, then blocks in Run until the application shuts down.
 */
using System;

using System.Diagnostics;

using System.Windows;

namespace App.Interop
{
    public class ColonApp : Application
    {
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            StartupUri = new System.Uri(global::Strings.StringTable.GetString1(), System.UriKind.Relative);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.STAThreadAttribute()]
        public static void Main()
        {
            ColonApp application = new ColonApp();
            // Must come before Run so that Run has a startup URI to open.
            application.InitializeComponent();
            application.Run();
        }
    }
}
