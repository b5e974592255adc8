// Stand-in for the Android head's DeviceInfos (002 Droid/SDK): this machine's model, processor,
// memory and the volume that holds the app's storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BatMobile.Services.DeviceInfos;

namespace BatMobile.Host.Platform
{
    public class HostDeviceInfos : IDeviceInfos
    {
        private const string ModelFile = "/sys/class/dmi/id/product_name";

        public string PlatformGetModelName() => File.Exists(ModelFile) ? File.ReadAllText(ModelFile).Trim() : Environment.MachineName;

        /// <summary>
        /// The "model name" line of /proc/cpuinfo, else the processor architecture.
        /// </summary>
        public string PlatformGetCpuModel()
        {
            var line = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
            return line?.Substring(line.IndexOf(':') + 1).Trim() ?? RuntimeInformation.ProcessArchitecture.ToString();
        }

        public long? PlatformGetMemoryCapacity() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

        /// <summary>
        /// The volume holding the app's storage, as one entry.
        /// </summary>
        public List<StorageInfo> PlatformGetStorageInfos()
        {
            var drive = new DriveInfo(PCLStorage.FileSystem.Current.LocalStorage.Path);
            return new List<StorageInfo> { new StorageInfo((ulong)drive.TotalSize, (ulong)drive.AvailableFreeSpace, (ulong)(drive.TotalSize - drive.AvailableFreeSpace), StorageType.Internal) };
        }
    }
}
