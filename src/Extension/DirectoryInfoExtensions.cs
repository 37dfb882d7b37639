using System;
using System.IO;

namespace Unity.Extension
{
    static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Deletes every file and folder inside the directory and keeps the directory itself.
        /// False when the directory is missing or something in it cannot be deleted.
        /// </summary>
        public static bool EmptyAll(this DirectoryInfo directory)
        {
            try
            {
                foreach (FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    subDirectory.Delete(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                UnityController.ExceptionToConsole(ex);
            }
            return false;
        }
    }
}
