/*
 * Wraps the Win32 calls that read and set the system time zone, and builds a table of the zones
 * listed in the registry. GetTimeZone calls GetTimeZoneInformation and maps its return code to a
 * ZoneTimeType, while SetTimeZone passes a TimeZoneInformation straight to SetTimeZoneInformation.
 * TimeZoneInformation and SystemTime mirror the native layout so the marshaller can copy them
 * field by field. ReadTimeZones fills only the names and bias of each entry, so its entries carry
 * no transition dates.
 */
using System;
using System.Runtime.InteropServices;
namespace Valdevia
{
    public class TimeZoneManip
    {
        public class ClassTime
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            private static extern int GetTimeZoneInformation(out TimeZoneInformation lpTimeZoneInformation);
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            static extern bool SetTimeZoneInformation(ref TimeZoneInformation lpTimeZoneInformation);
            
            /// <summary>
            /// Sets System Time Zone.
            /// </summary>
            /// <param name="tzi">New Time Zone.</param>
            /// <returns>False if the system refused the change.</returns>
            public static bool SetTimeZone(TimeZoneInformation tzi)
            {
                // tzi is a by-value copy, so the ref passes only this local to the native call.
                return SetTimeZoneInformation(ref tzi);
            }
            
            /// <summary>
            /// Gets system time zone.
            /// </summary>
            /// <returns>System time zone.</returns>
            public static TimeZoneInformation GetTimeZone(out ZoneTimeType currentTimeZone)
            {
                TimeZoneInformation tzi;
                // The native call returns 1 while standard time is in effect and 2 during daylight
                // time; any other code, including a failure, falls to Unknown, and tzi is returned
                // whichever case applied.
                switch(GetTimeZoneInformation(out tzi))
                {
                    case 1:
                        currentTimeZone = ZoneTimeType.Standard;
                        break;
                    case 2:
                        currentTimeZone = ZoneTimeType.Daylight;
                        break;
                    default:
                        currentTimeZone = ZoneTimeType.Unknown;
                        break;
                }
                return tzi;
            }
            /// <summary>
            /// The numeric values match the native return codes tested in GetTimeZone.
            /// </summary>
            public enum ZoneTimeType { Unknown = 0, Standard = 1, Daylight = 2};
        }
        /// <summary>
        /// Eight 16-bit fields in the native SYSTEMTIME order, 16 bytes per date.
        /// </summary>
        struct SystemTime
        {
            public short year;
            public short month;
            public short dayOfWeek;
            public short day;
            public short hour;
            public short minute;
            public short second;
            public short milliseconds;
        }
        /// <summary>
        /// Sequential Unicode layout with 32-character inline name buffers matches the native
        /// TIME_ZONE_INFORMATION, so field order and sizes must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct TimeZoneInformation
        {
            public int bias;
            [MarshalAs(UnmanagedType.ByValTStr,SizeConst=32)]
            public string standardName;
            SystemTime standardDate;
            public int standardBias;
            [MarshalAs(UnmanagedType.ByValTStr,SizeConst=32)]
            public string daylightName;
            SystemTime daylightDate;
            public int daylightBias;
        }
        public class ReadTimeZones
        {
            public static System.Collections.Hashtable GetTimeZones()
            {
                Microsoft.Win32.RegistryKey localmachine = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,"");
                Microsoft.Win32.RegistryKey time, nextkey;
                string[] keynames;
                string key = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones";
                // Each subkey of this key describes one installed zone.
                time = localmachine.OpenSubKey(key);
                keynames = time.GetSubKeyNames();
                System.Collections.Hashtable timezones = new System.Collections.Hashtable();
                TimeZoneInformation tzi; byte[] byteconv;
                // Only the names and bias are filled; standardBias, daylightBias and both dates
                // stay zero.
                foreach(string keyname in keynames)
                {
                    nextkey = time.OpenSubKey(keyname);
                    tzi = new TimeZoneInformation();
                    tzi.standardName = (string)nextkey.GetValue("Dlt");
                    //DayLightName better to give to user pick from.  
                    tzi.daylightName = (string)nextkey.GetValue("Display");
                    byteconv = (byte[])nextkey.GetValue("TZI");
                    //Bias read from the first 4 bytes of TZI.
                    tzi.bias = BitConverter.ToInt32(byteconv, 0);
                    // The display name is the table key, so Hashtable.Add throws if two zones
                    // share one or a zone lacks it.
                    timezones.Add(tzi.daylightName,tzi);
                    nextkey.Close();
                }
                time.Close();
                localmachine.Close();
                return timezones;
            }
        }
    }//public class time zone
}
