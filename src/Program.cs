using System;
using System.Windows.Forms;
using System.Threading;

namespace LingSpeak
{
    /// <summary>
    /// Class <c>Program</c> er for applikasjonens hovedinngangspunkt.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Applikasjonens hovedinngangspunkt for applikasjonen.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // hindrer at appen oppstartes mere enn en gang per OS-bruker.
            bool unikProsess;
            // The Local\ prefix scopes the mutex name to the current session. If another instance
            // already created it, unikProsess is false and Main returns without opening anything.
            Mutex mutex = new Mutex(false, "Local\\" + "LingSpeakuttalemutex", out unikProsess);
            
            if (unikProsess)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                new FormInnstillinger();

                // With no form passed, the message loop runs until Application.Exit or ExitThread
                // is called.
                Application.Run();
                // Keeps the mutex reachable until the loop ends, so collection cannot release it
                // early.
                GC.KeepAlive(mutex);
            }
        }
    }
}
