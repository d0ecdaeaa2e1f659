// Stand-in for the SimpleDiskUtils plug-in: free space of the drive holding the data folder, from .NET.
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        /// <summary>Free megabytes of the drive that holds Application.persistentDataPath. This machine
        /// has no separate external storage, so both answers come from that drive.</summary>
        public static int CheckAvailableSpace(bool isExternalStorage)
        {
            string path = Path.GetFullPath(Application.persistentDataPath);
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && path.StartsWith(d.RootDirectory.FullName))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault() ?? new DriveInfo(Path.GetPathRoot(path));
            return (int)(drive.AvailableFreeSpace / (1024 * 1024));
        }
    }
}
