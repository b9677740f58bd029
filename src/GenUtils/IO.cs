using System;
using System.IO;

namespace GenUtils
{
    static class IO
    {
        public static string CurDir()
        {
            return Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
        }
    }
}
