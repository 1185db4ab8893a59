/*
 * Builds a machine fingerprint by hashing volume serial numbers, used disk space in GB, a fixed
 * string, the current process count, installed memory in GB and the first CPU's ProcessorId. The
 * parts are joined with labels and the whole is hashed again with MD5Encrypt. Most parts use WMI
 * through System.Management, so this runs only on Windows. The process count and the used space
 * change over time, so the code can differ between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;

namespace LRCJQ
{
    public class MachineCode
    {

        /// <summary>
        /// The parts are joined in a fixed order with no separators. Changing any label or the
        /// order changes every machine's code.
        /// </summary>
        public static string GetMachineCode()
        {
            string[] strings = new string[]
           {
                "硬盘信息:" + GetSingleDiskCode(),
                "磁盘大小"+ GetTotal() +"G",
                "XPan"+GetOwner(),
                "进程数:" + GetProcessCount(),
                "内存大小" +GetTotalCapacity()+"G",
                "CPU:" + GetCPUID(),
                
                
           };
            string temp = string.Join("", strings);
            var a = temp.MD5Encrypt();
            return a;
        }



        /// <summary>
        /// 获取单机唯一的CPU的编号
        /// </summary>
        /// <returns>CPU的编号</returns>
        private static string GetCPUID()
        {
            // Reads ProcessorId from the first Win32_Processor instance only and returns its MD5.
            try
            {


                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                String strCpuID = null;

                foreach (ManagementObject mo in moc)
                {
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
                return strCpuID.MD5Encrypt();
            }
            catch (Exception ex)
            {

                return ex.ToString();
            }

        }


        /// <summary>
        /// 获取硬盘编号
        /// </summary>
        /// <returns>硬盘编号</returns>
        private static string GetSingleDiskCode()
        {
            // Joins the VolumeSerialNumber of every logical drive in GetLogicalDrives order and
            // hashes the result. There is no try here, so a WMI error propagates out of
            // GetMachineCode.
            List<string> LabelList = new List<string>();
            string[] DriverLabels = Directory.GetLogicalDrives();
            for (int i = 0; i < DriverLabels.Length; i++)
            {
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + DriverLabels[i] + "\"");
                disk.Get();
                string strSerialNumber = disk.GetPropertyValue("VolumeSerialNumber").ToString();
                LabelList.Add(strSerialNumber);
            }
            return string.Join("", LabelList.ToArray()).MD5Encrypt();

        }

        /// <summary>
        /// Always contributes the same constant to the fingerprint.
        /// </summary>
        private static string GetOwner()
        {
            return "ok";
        }

        /// <summary>
        /// 获得系统内存大小
        /// </summary>
        /// <returns></returns>
        private static string GetTotalCapacity()
        {
            // Sums each memory module's Capacity in MiB, then divides by 1024 to get whole GiB.
            // Two 8 GiB modules give "8192|8192|", then 16384, then 16. After an exception the
            // partial sum is used.
            uint result = 0;
            try
            {
                string ss = "";

                ManagementClass c = new ManagementClass("Win32_PhysicalMemory");

                ManagementObjectCollection moc = c.GetInstances();

                foreach (ManagementObject m in moc)
                {
                    if (m.Properties != null)
                        if (m.Properties["Capacity"] != null)
                        {
                            ss += "" + Convert.ToUInt32((Convert.ToUInt64(m.Properties["Capacity"].Value) / (1024 * 1024))).ToString() + "|" + "";
                        }
                }

                var strg = ss.Split("|");
                foreach (var var in strg)
                {
                    if (var.Length != 0)
                    {
                        result += Convert.ToUInt32(var);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            uint total = result / 1024;
            return total.ToString().MD5Encrypt();


        }

        /// <summary>
        /// 获得硬盘总空间
        /// </summary>
        /// <returns></returns>
        static string GetTotal()
        {
            // Sums used space (TotalSize − TotalFreeSpace) over ready drives and truncates to
            // whole GiB; for example, 150.7 GiB becomes 150. Drives that are not ready are
            // skipped.
            DriveInfo[] drivers = DriveInfo.GetDrives();
            Int64 tasskBytes = 0;
            foreach (DriveInfo driver in drivers)
            {
                if (!driver.IsReady)
                    continue;
                tasskBytes += (driver.TotalSize - driver.TotalFreeSpace); ;
            }
            Int64 total = tasskBytes / 1024 / 1024 / 1024;    //总GB数
            return total.ToString().MD5Encrypt();
        }
        /// <summary>
        /// 获取进程数
        /// </summary>
        /// <returns></returns>
        private static string GetProcessCount()
        {
            // The hash of the number of processes running at the moment of the call.
            return (System.Diagnostics.Process.GetProcesses().Length).ToString().MD5Encrypt();
        }
    }
}
