/*
 * Holds an app id, secret key and count, and each construction runs a static runtime call before
 * an empty per-instance hook.
 */
namespace WCClient.Code.Common
{
   public partial class BaiduAppItem
    {
        public string appid { get; set; }

        public string secretkey { get; set; }

        public int count { get; set; }

        public BaiduAppItem()
        {
            // Runs before InitializeInstance, so the static call happens first on every
            // construction.
            InitializeRuntime();
            InitializeInstance(this);
        }

        /// <summary>
        /// Always returns true, while IsDisabled always returns false.
        /// </summary>
        internal static bool IsEnabled()
        {
            return true;
        }

        internal static bool IsDisabled()
        {
            return false;
        }

        /// <summary>
        /// Stands for the base (object) constructor call, so it has nothing to do.
        /// </summary>
        internal static void InitializeInstance(object instance)
        {
        }

        internal static void InitializeRuntime()
        {
            xH9tvwxJnsDCtkH0Lky.o10EGHx5vXlCcljxNex.S2w9VvgzN5M4q();
        }
    }
}
