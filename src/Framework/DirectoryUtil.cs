/*
 * Copies a directory tree recursively, handling subdirectories before files and overwriting files
 * that already exist at the destination.
 */
using System.IO;

namespace Framework
{
    public class DirectoryUtil
    {
        public static void CopyDirectory(string source, string dest)
        {
            // 先处理子目录
            string[] directories = Directory.GetDirectories(source);
            int length = directories.Length;
            for (int i = 0; i < length; ++i)
            {
                string directory = directories[i];
                directory = Path.GetFileName(directory);
                // Paths are joined with '/', the separator that PathUtil.CreateDirectory looks
                // for.
                CopyDirectory(source + "/" + directory, dest + "/" + directory);
            }

            // 拷贝文件
            string[] files = Directory.GetFiles(source);
            length = files.Length;
            for (int i = 0; i < length; ++i)
            {
                string file = files[i];
                file = Path.GetFileName(file);
                // Creates dest itself before its first file is copied, so a source folder with no
                // files anywhere below it produces no destination folder.
                PathUtil.CreateDirectory(dest + "/" + file);
                File.Copy(source + "/" + file, dest + "/" + file, true);
            }
        }
    }
}
