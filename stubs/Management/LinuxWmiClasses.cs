// Replacement for System.Management (WMI) on Linux: the Win32_* classes the plug-in asks for, read from /sys, /dev and /proc.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// Builds the instances of a WMI class from the Linux machine. A value that cannot be read
    /// is an empty string (null for the numeric Signature), never an invented one.
    /// </summary>
    internal static class LinuxWmiClasses
    {
        internal static List<Dictionary<string, object>> GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_baseboard":
                    return BaseBoard();
                case "win32_diskdrive":
                    return DiskDrives();
                case "win32_logicaldisk":
                    return LogicalDisks();
                default:
                    throw new ArgumentException("Invalid class: " + className);
            }
        }

        /// <summary>
        /// The main board. SerialNumber is the DMI board serial; where the firmware gives none
        /// (virtual machines) or it cannot be read, the DMI product UUID and then /etc/machine-id
        /// stand in, so the machine still has a stable identity.
        /// </summary>
        private static List<Dictionary<string, object>> BaseBoard()
        {
            string serial = ReadText("/sys/class/dmi/id/board_serial");
            if (serial.Length == 0)
            {
                serial = ReadText("/sys/class/dmi/id/product_uuid");
            }
            if (serial.Length == 0)
            {
                serial = ReadText("/etc/machine-id");
            }
            Dictionary<string, object> board = new Dictionary<string, object>();
            board["SerialNumber"] = serial;
            return new List<Dictionary<string, object>> { board };
        }

        /// <summary>
        /// Physical disks (block devices backed by hardware, not loop, RAM or device-mapper
        /// devices), numbered by Index in name order: sda, sdb, ..., nvme0n1, vda.
        /// </summary>
        private static List<Dictionary<string, object>> DiskDrives()
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            List<string> names = new List<string>();
            if (Directory.Exists("/sys/block"))
            {
                foreach (string dir in Directory.GetDirectories("/sys/block"))
                {
                    string devicePath = DevicePath(dir);
                    if (devicePath.Length > 0 && devicePath != "virtual" && !devicePath.StartsWith("virtual/"))
                    {
                        names.Add(Path.GetFileName(dir));
                    }
                }
            }
            names.Sort(StringComparer.Ordinal);
            for (int i = 0; i < names.Count; i++)
            {
                string dir = "/sys/block/" + names[i];
                Dictionary<string, object> disk = new Dictionary<string, object>();
                disk["Index"] = (uint)i;
                disk["DeviceID"] = "/dev/" + names[i];
                disk["SerialNumber"] = DiskSerial(dir);
                disk["PNPDeviceID"] = DevicePath(dir);
                disk["Signature"] = MbrSignature("/dev/" + names[i]);
                result.Add(disk);
            }
            return result;
        }

        /// <summary>
        /// The volume the system runs from stands for drive C:. VolumeSerialNumber is the UUID of
        /// its file system (from /dev/disk/by-uuid), upper case without dashes, e.g. a FAT volume
        /// ABCD-1234 gives ABCD1234.
        /// </summary>
        private static List<Dictionary<string, object>> LogicalDisks()
        {
            Dictionary<string, object> c = new Dictionary<string, object>();
            c["DeviceID"] = "C:";
            c["VolumeSerialNumber"] = RootVolumeUuid();
            return new List<Dictionary<string, object>> { c };
        }

        private static string DiskSerial(string blockDir)
        {
            string serial = ReadText(blockDir + "/device/serial");
            if (serial.Length == 0)
            {
                serial = ReadText(blockDir + "/serial"); // virtio disks
            }
            if (serial.Length == 0)
            {
                // SCSI/SATA unit serial number page: 4-byte header, then the serial in ASCII
                byte[] page = ReadBytes(blockDir + "/device/vpd_pg80", 260);
                if (page != null && page.Length > 4)
                {
                    int len = Math.Min(page[3], page.Length - 4);
                    serial = Encoding.ASCII.GetString(page, 4, len).Trim('\0', ' ');
                }
            }
            return serial;
        }

        /// <summary>The disk's hardware path below /sys/devices, e.g. pci0000:00/0000:00:1f.2/ata1/host0/target0:0:0/0:0:0:0.</summary>
        private static string DevicePath(string blockDir)
        {
            // /sys/block/X is itself a link into /sys/devices/.../block/X
            string target = ReadLink(blockDir);
            if (target.Length == 0)
            {
                return "";
            }
            string full = Path.GetFullPath(Path.Combine("/sys/block", target)).Replace('\\', '/');
            const string devices = "/sys/devices/";
            int at = full.IndexOf(devices, StringComparison.Ordinal);
            if (at < 0)
            {
                return "";
            }
            string rel = full.Substring(at + devices.Length);
            int block = rel.LastIndexOf("/block/", StringComparison.Ordinal);
            return block < 0 ? rel : rel.Substring(0, block);
        }

        /// <summary>The 32-bit disk signature of an MBR-partitioned disk, or null (GPT or unreadable).</summary>
        private static object MbrSignature(string device)
        {
            byte[] sector = ReadBytes(device, 512);
            if (sector == null || sector.Length < 512 || sector[510] != 0x55 || sector[511] != 0xAA)
            {
                return null;
            }
            if (sector[450] == 0xEE)
            {
                return null; // protective MBR of a GPT disk
            }
            return BitConverter.ToUInt32(sector, 440);
        }

        private static string RootVolumeUuid()
        {
            string rootDev = RootDeviceNumber();
            if (rootDev.Length == 0 || !Directory.Exists("/dev/disk/by-uuid"))
            {
                return "";
            }
            foreach (string link in Directory.GetFiles("/dev/disk/by-uuid"))
            {
                string name = Path.GetFileName(ReadLink(link));
                if (name.Length > 0 && ReadText("/sys/class/block/" + name + "/dev") == rootDev)
                {
                    return Path.GetFileName(link).Replace("-", "").ToUpperInvariant();
                }
            }
            return "";
        }

        /// <summary>major:minor of the device mounted at /, from /proc/self/mountinfo.</summary>
        private static string RootDeviceNumber()
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/self/mountinfo"))
                {
                    string[] f = line.Split(' ');
                    if (f.Length > 4 && f[4] == "/")
                    {
                        return f[2];
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        private static string ReadText(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static byte[] ReadBytes(string path, int count)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    byte[] buf = new byte[count];
                    int total = 0;
                    int n;
                    while (total < count && (n = fs.Read(buf, total, count - total)) > 0)
                    {
                        total += n;
                    }
                    Array.Resize(ref buf, total);
                    return buf;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        [DllImport("libc", EntryPoint = "readlink", SetLastError = true)]
        private static extern IntPtr NativeReadLink(string path, byte[] buffer, IntPtr size);

        /// <summary>The target of a symbolic link as written in it, or "" when it is not one.</summary>
        private static string ReadLink(string path)
        {
            try
            {
                byte[] buf = new byte[4096];
                long n = NativeReadLink(path, buf, (IntPtr)buf.Length).ToInt64();
                return n > 0 ? Encoding.UTF8.GetString(buf, 0, (int)n) : "";
            }
            catch (Exception)
            {
                return ""; // no libc (not Linux)
            }
        }
    }
}
