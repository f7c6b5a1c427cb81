/*
 * Appends one line per exception, holding the local time and the exception's full text, to
 * Error.log beside the executable; the file is created if it is absent.
 */
using System;
using System.IO;

namespace ZenviNo
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 把时间和异常追加到程序目录下的日志文件
        /// </summary>
        public static void SaveError(Exception ex)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Error.log"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
