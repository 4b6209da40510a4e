using System;
using System.Runtime.InteropServices;

namespace com.zaldera.utils
{
    /// <summary>
    /// The native half of Verbosity: the log call of the native library ifdevice4j.
    /// </summary>
    public abstract partial class Verbosity
    {
        [DllImport("ifdevice4j", EntryPoint = "verboseC", CharSet = CharSet.Ansi)]
        private static extern void nativeVerboseC(global::System.String str);

        /// <summary>
        /// Throws UnsatisfiedLinkError when the native library is absent, as a Java native call does.
        /// </summary>
        public static void verboseC(global::System.String str)
        {
            try
            {
                nativeVerboseC(str);
            }
            catch (DllNotFoundException ex)
            {
                throw new global::java.lang.UnsatisfiedLinkError(ex.Message);
            }
            catch (EntryPointNotFoundException ex)
            {
                throw new global::java.lang.UnsatisfiedLinkError(ex.Message);
            }
        }
    }
}
