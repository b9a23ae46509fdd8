using System;

namespace XtraOps
{
    public static class Ops
    {
        #region APP

        public static string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        /// <summary>The value after _argName on the command line ("-locale fr"), or "" after a last flag with no value.</summary>
        public static bool TryGetLaunchArg(string _argName, out string _value)
        {
            string[] args = GetCommandLineArgs();
            int i = Array.FindIndex(args, a => string.Equals(a, _argName, StringComparison.OrdinalIgnoreCase));
            _value = i >= 0 && i + 1 < args.Length ? args[i + 1] : (i >= 0 ? "" : null);
            return i >= 0;
        }

        #endregion
    }
}
