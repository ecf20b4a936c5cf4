/*
 * Builds a machine fingerprint from the processor identifier and the serial number of one disk
 * volume, both read through WMI. The drive comes from the current directory, or from the first
 * ready drive when none is given. It is reduced to a bare letter before the serial is read. Each
 * WMI lookup logs its own failures and substitutes a fixed value, so a fingerprint is still
 * returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;

namespace Pridabex.Biz.AppService.HardwareUniqueIdentifierService
{
    /// <summary>
    /// Calcula la huella digital
    /// </summary>
    public class HardwareUniqueIdentifierService : IHardwareUniqueIdentifierService
    {
        private const int ProcessorIDLength = 14;
        private const string CpuInfoFilled = "0";

        /// <summary>
        /// Método para devolver la huella digital calculada a actual
        /// </summary>
        /// <returns>Devuelve la huella digital</returns>
        public string GetUniqueIdentifier()
        {
            // Takes the first character of the current directory's root, so "C:\Apps\Pridabex"
            // becomes "C".
            string drive = System.IO.Path.GetPathRoot(Environment.CurrentDirectory).Substring(0, 1);
            return GetUniqueIdentifier(drive);
        }

        /// <summary>
        /// Método para devolver la huella digital calculada a actual y a la unidad pasada por parámetro
        /// </summary>
        /// <returns>Devuelve la huella digital</returns>
        public string GetUniqueIdentifier(string drive)
        {
            if (string.IsNullOrEmpty(drive))
            {
                foreach (DriveInfo compDrive in DriveInfo.GetDrives().Where(compDrive => compDrive.IsReady))
                {
                    drive = compDrive.RootDirectory.ToString();
                    break;
                }
            }

            // GetVolumeSerial appends ":" itself, so a root such as "D:\" from the loop above is
            // cut down to "D".
            if (drive.EndsWith(@":\"))
            {
                drive = drive.Substring(0, drive.Length - 2);
            }

            var volumeSerial = GetVolumeSerial(drive);
            var cpuId = this.GetCPUID();


            // Needs a CPU identifier of at least 13 characters. With a 16-character ID
            // "ABCDEF0123456789" this gives "789" + "BCDE" + serial + "EF01". The 14-character
            // name and fallback values give a single character from Substring(13).
            return cpuId.Substring(13) + cpuId.Substring(1, 4) + volumeSerial + cpuId.Substring(4, 4);
        }

        private static string GetVolumeSerial(string drive)
        {
            string result = string.Empty;
            try
            {
                // Queries the logical disk whose DeviceID is the letter plus a colon, for example
                // win32_logicaldisk.deviceid="D:".
                using (ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\""))
                {
                    disk.Get();
                    result = disk["VolumeSerialNumber"].ToString();
                }
            }
            catch (Exception ex)
            {
                Logging.Logger.Instance.Error(ex, "GetVolumeSerial");
                result = "1234E89F";
            }
            return result;
        }

        private string GetCPUID()
        {
            string cpuInfo = String.Empty;

            try
            {
                using (ManagementClass managClass = new ManagementClass("win32_processor"))
                {
                    // The Where condition is checked before each instance, and every path in the
                    // body ends with break, so only the first processor instance is ever read.
                    foreach (ManagementObject managObj in managClass.GetInstances().Cast<ManagementObject>().Where(managObj => string.IsNullOrEmpty(cpuInfo)))
                    {
                        if (managObj.Properties["ProcessorID"].Value != null)
                        {
                            cpuInfo = managObj.Properties["ProcessorID"].Value.ToString();
                            break;
                        }

                        // Without a ProcessorID, the processor Name is used, or its Caption when
                        // Name is null. The text is then forced to exactly ProcessorIDLength
                        // characters: "ABCDEFGHIJKLMNOP" is cut to "ABCDEFGHIJKLMN" and "Xeon" is
                        // padded to "0000000000Xeon".
                        cpuInfo = managObj.Properties["Name"].Value != null ? managObj.Properties["Name"].Value.ToString() : managObj.Properties["Caption"].Value.ToString();

                        if (cpuInfo.Length > ProcessorIDLength)
                        {
                            cpuInfo = cpuInfo.Substring(0, ProcessorIDLength);
                            break;
                        }
                        else
                        {
                            cpuInfo = cpuInfo.PadLeft(ProcessorIDLength, '0');
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Logger.Instance.Error(ex, "GetCPUID");
                cpuInfo = "12345678901234";
            }
            return cpuInfo;
        }
    }
}
