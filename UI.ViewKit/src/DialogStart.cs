/*
 * Resolves folders relative to the program's base directory: the base folder itself, a subfolder
 * created on demand, or the first existing folder from a list of candidates, with the base folder
 * as the fallback.
 */
using System;
using System.IO;

namespace UI.ViewKit
{
    public static class DialogStart
    {
        /// <summary>程序模块所在文件夹。</summary>
        public static string ProgramFolder
            => AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>
        /// 程序模块下的子文件夹（不存在则创建）；
        /// 不可用（写保护或缺权限）就回退 null。
        /// </summary>
        public static string ProgramSubfolder(string name)
        {
            // Directory.CreateDirectory also succeeds when the folder already exists, so an
            // existing subfolder is returned as it is.
            string path = Path.Combine(ProgramFolder, name);

            try
            {
                Directory.CreateDirectory(path);
                return path;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }

            return null;
        }

        /// <summary>按优先级挑第一个真实存在的候选文件夹；候选可以是文件夹或文件（后者取它所在的文件夹）；全不可用则回退程序模块文件夹。</summary>
        public static string Folder(params string[] candidates)
        {
            if (candidates != null)
            {
                foreach (string path in candidates)
                {
                    string folder = Existing(path);
                    if (folder != null) return folder;
                }
            }

            return ProgramFolder;
        }

        private static string Existing(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;

            try
            {
                // Example: a candidate of "D:\logs\run.txt" with spaces and quotes around it is
                // trimmed to D:\logs\run.txt, which is not a folder, so D:\logs is used if it
                // exists.
                string trimmed = path.Trim().Trim('"');
                if (Directory.Exists(trimmed)) return trimmed;

                string folder = Path.GetDirectoryName(trimmed);
                return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : null;
            }
            catch (ArgumentException) { }       // 含非法路径字符的脏路径：当没配，别崩
            catch (NotSupportedException) { }
            catch (PathTooLongException) { }

            return null;
        }
    }
}
