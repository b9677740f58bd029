namespace TalraBex
{
    static class Globals
    {
        internal static class gVars
        {
            /// <summary>
            /// The licence flag handed to the helper programs. Nothing sets it, so it stays false.
            /// </summary>
            public static readonly bool hasLicense = false;
        }
    }
}
