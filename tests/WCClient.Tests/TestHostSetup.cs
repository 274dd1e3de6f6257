using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit.Sdk;

[assembly: WCClient.Tests.NoWinFormsSyncContext]

namespace WCClient.Tests
{
    /// <summary>
    /// Runs on the test thread before each test. The tests make windows on that thread without Application.Run, and
    /// Mono's WinForms then installs its synchronization context there by itself. Mono's HttpWebRequest awaits without
    /// ConfigureAwait(false), so a synchronous request made on that thread while it does not pump (a test's WebClient,
    /// a platform call, a page call the browser stand-in makes on the test thread) could queue its own continuation to
    /// that same thread and wait out its whole timeout. The program gets the context from Application.Run, and the
    /// browser calls page objects on a thread of its own. Set here rather than at load, where the first control would
    /// be made on another thread than the windows'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class NoWinFormsSyncContextAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }
    }
}
