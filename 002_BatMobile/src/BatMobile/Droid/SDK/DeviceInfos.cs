/*
 * Supplies device details to shared code: model name, storage of the partition holding the app's
 * files, total memory and a CPU label. The storage, memory and CPU queries catch failures and fall
 * back to an empty list, null or the board name.
 */
using System;
using System.Collections.Generic;
using BatMobile.Services.DeviceInfos;
using Android.App;
using Android.OS;
using Xamarin.Essentials;
using Java.IO;

namespace BatMobile.Droid.SDK
{
    public class DeviceInfos : IDeviceInfos
    {
        public string PlatformGetModelName() => DeviceInfo.Model;
        public List<StorageInfo> PlatformGetStorageInfos()
        {
            try
            {
                var storageInfos = new List<StorageInfo>();

                // Measuring the app's files directory makes the one entry describe internal app
                // storage. Used space is total minus free: 64 GB total and 20 GB free gives 44 GB
                // used.
                var path = new StatFs(Android.App.Application.Context.FilesDir.AbsolutePath);

                storageInfos.Add(new StorageInfo((ulong)path.TotalBytes, (ulong)path.FreeBytes, (ulong)(path.TotalBytes - path.FreeBytes), StorageType.SolidDisk));

                return storageInfos;
            }
            catch (Exception)
            {
                return new List<StorageInfo>();
            }
        }
        public long? PlatformGetMemoryCapacity()
        {
            try
            {
                var actManager = Xamarin.Essentials.Platform.AppContext.GetSystemService(Android.Content.Context.ActivityService) as ActivityManager;
                if (actManager == null)
                    return null;
                var memInfo = new ActivityManager.MemoryInfo();
                actManager.GetMemoryInfo(memInfo);
                return memInfo.TotalMem;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public string PlatformGetCpuModel()
        {
            try
            {
                string sProcName = "Hardware";
                string line = null;

                // Reads /proc/cpuinfo line by line until a line contains "Hardware" or the file
                // ends (null).
                var r = new RandomAccessFile("/proc/cpuinfo", "r");

                do
                {
                    line = r.ReadLine();
                }
                while (line is not null && !line.Contains(sProcName));

                r.Close();

                if (line?.Contains(sProcName) is true)
                {
                    // Only the "Hardware\t:" prefix is removed, so "Hardware\t: XYZ" becomes "
                    // XYZ" with its leading space.
                    return line.Replace(sProcName + "\t:", "");
                }
            }
            catch { }

            // Reached when no Hardware line exists or reading failed; returns an empty string if
            // Board is null.
            return Build.Board ?? "";
        }
    }
}
