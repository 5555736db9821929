/*
 * Returns the assembly's folder with a trailing separator so callers can append relative paths.
 * When Assembly.Location is empty it falls back to the app domain's base directory.
 */
using System;
using System.IO;

namespace RevitTool
{
    // 文件路径
    public static class Hi_TFilePath
    {
        // 插件（RevitElment 程序集）所在文件夹，以分隔符结尾；调用者在后面接 @"Family\…"
        public static string ReturnProgramPath()
        {
            string location = typeof(Hi_TFilePath).Assembly.Location;
            string dir = string.IsNullOrEmpty(location) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(location);
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dir += Path.DirectorySeparatorChar;
            return dir;
        }
    }
}
