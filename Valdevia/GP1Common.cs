/*
 * Builds readable summary text from a DeviceConfig, with one static method per measurement group
 * plus one for the event recorder settings. Each group method first checks that group's
 * Measurement_Enable flags and returns an empty string if none is set. Otherwise it collects
 * labelled entries in a list: the enabled sub measurements, the settings that apply to them, then
 * an "Enabled Alerts" marker followed by each enabled alert value. It hands that list to
 * Utilities.ListString with a comma separator and ends the result with a newline.
 * EventRecorderString is the exception and always returns a line. The methods use only locals and
 * their argument, so they can be called in any order.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Dormelia;
using static Dormelia.ttr;
using PluginInterface;
using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// Holds only static methods, and nothing here keeps state between calls.
    /// </summary>
    public class GP1Common
    {
        /// <summary>
        /// Returns the X axis line, or an empty string when none of Max, Min, Average or Threshold
        /// Count is enabled. Alerts are reported only inside that check, so an X alert flag set
        /// while every X measurement is off produces no output.
        /// </summary>
        public static string XAxisString(DeviceConfig DeviceConfig)
        {
            // s collects the top-level entries in output order, and l collects only the names of
            // the enabled sub measurements.
            var s = new List<string>();
            var l = new List<string>();
            if (DeviceConfig.Measurement_Enable.XAxis_Max || DeviceConfig.Measurement_Enable.XAxis_Min || DeviceConfig.Measurement_Enable.XAxis_Average || DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
            {
                // The group label is always the first entry of the line.
                s.Add("X Axis"); 
                if (DeviceConfig.Measurement_Enable.XAxis_Max) l.Add("Max");
                if (DeviceConfig.Measurement_Enable.XAxis_Min) l.Add("Min");             
                if (DeviceConfig.Measurement_Enable.XAxis_Average) l.Add("Average");
                if (DeviceConfig.Measurement_Enable.XAxis_ThresholdCount) l.Add("Threshold Count");
                // Example: with Max and Average enabled, l is [Max, Average] and is passed with "
                // / " to form the text after "Sub Measurements=". The order comes from the checks
                // above, not from the order the flags were set.
                s.Add("Sub Measurements=" + Utilities.ListString(l, " / "));
                s.Add(string.Format("Coupling={0}", DeviceConfig.XAS_Set_Coupling.ToString()));
                // The rate is reported only for High coupling and is left out for any other
                // coupling value.
                if (DeviceConfig.XAS_Set_Coupling == DeviceConfig.AxisCoupling.High) s.Add(string.Format("Rate={0}", DeviceConfig.XAS_Set_Rate));
                // The ABS setting is tied to the Average sub measurement here, so it is omitted
                // whenever Average is off.
                if (DeviceConfig.Measurement_Enable.XAxis_Average)
                {
                    s.Add(string.Format("ABS Enabled={0}", DeviceConfig.XAS_Set_Abs_Enable));
                }
                // The three threshold counter settings appear only when Threshold Count is
                // measured, always in the order Max, Min, Duration.
                if (DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
                {
                    s.Add(string.Format("Threshold Counter - Max={0}", DeviceConfig.XAS_Set_TC_Max));
                    s.Add(string.Format("Threshold Counter - Min={0}", DeviceConfig.XAS_Set_TC_Min));
                    s.Add(string.Format("Threshold Counter - Duration={0}", DeviceConfig.XAS_Set_TC_Duration));
                }
                // "Enabled Alerts" is a plain entry in the same list, not a nested section, so
                // every entry after it in the line is an alert value.
                if (DeviceConfig.Alert_Enable.XAxis_Max || DeviceConfig.Alert_Enable.XAxis_Min || DeviceConfig.Alert_Enable.XAxis_Average || DeviceConfig.Alert_Enable.XAxis_ThresholdCount)
                {
                    s.Add("Enabled Alerts");
                    if (DeviceConfig.Alert_Enable.XAxis_Max)
                    {
                        // {0:0.00} always prints two decimals, so 3 becomes 3.00 and 1.5 becomes
                        // 1.50. The decimal separator follows the current culture because no
                        // format provider is given.
                        s.Add(string.Format("Max={0:0.00}", DeviceConfig.XAS_Alert_Max));
                    }
                    if (DeviceConfig.Alert_Enable.XAxis_Min)
                    {
                        s.Add(string.Format("Min={0:0.00}", DeviceConfig.XAS_Alert_Min));
                    }
                    if (DeviceConfig.Alert_Enable.XAxis_Average)
                    {
                        // The average alert is a band printed min first, so a min of 0.5 and a max
                        // of 2 give Average=0.50-2.00.
                        s.Add(string.Format("Average={0:0.00}-{1:0.00}", DeviceConfig.XAS_Alert_Average_Min, DeviceConfig.XAS_Alert_Average_Max));
                    }
                    if (DeviceConfig.Alert_Enable.XAxis_ThresholdCount)
                    {
                        s.Add(string.Format("Threshold Count={0}", DeviceConfig.XAS_Alert_TC_Count));
                    }
                }
                // The trailing newline makes each non-empty group result a complete line when
                // results are concatenated.
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Same layout and conditions as XAxisString, but with the Y flags and YAS_ settings, so
        /// the axis lines differ only in label and values.
        /// </summary>
        public static string YAxisString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            var l = new List<string>();
            if (DeviceConfig.Measurement_Enable.YAxis_Max || DeviceConfig.Measurement_Enable.YAxis_Min || DeviceConfig.Measurement_Enable.YAxis_Average || DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
            {
                s.Add("Y Axis");
                if (DeviceConfig.Measurement_Enable.YAxis_Max) l.Add("Max");
                if (DeviceConfig.Measurement_Enable.YAxis_Min) l.Add("Min");
                if (DeviceConfig.Measurement_Enable.YAxis_Average) l.Add("Average");
                if (DeviceConfig.Measurement_Enable.YAxis_ThresholdCount) l.Add("Threshold Count");
                s.Add("Sub Measurements=" + Utilities.ListString(l, " / "));
                s.Add(string.Format("Coupling={0}", DeviceConfig.YAS_Set_Coupling.ToString()));
                // As for X, Rate is listed only when YAS_Set_Coupling is High.
                if (DeviceConfig.YAS_Set_Coupling == DeviceConfig.AxisCoupling.High) s.Add(string.Format("Rate={0}", DeviceConfig.YAS_Set_Rate));
                if (DeviceConfig.Measurement_Enable.YAxis_Average)
                {
                    s.Add(string.Format("ABS Enabled={0}", DeviceConfig.YAS_Set_Abs_Enable));
                }
                if (DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
                {
                    s.Add(string.Format("Threshold Counter - Max={0}", DeviceConfig.YAS_Set_TC_Max));
                    s.Add(string.Format("Threshold Counter - Min={0}", DeviceConfig.YAS_Set_TC_Min));
                    s.Add(string.Format("Threshold Counter - Duration={0}", DeviceConfig.YAS_Set_TC_Duration));
                }
                if (DeviceConfig.Alert_Enable.YAxis_Max || DeviceConfig.Alert_Enable.YAxis_Min || DeviceConfig.Alert_Enable.YAxis_Average || DeviceConfig.Alert_Enable.YAxis_ThresholdCount)
                {
                    s.Add("Enabled Alerts");
                    if (DeviceConfig.Alert_Enable.YAxis_Max)
                    {
                        s.Add(string.Format("Max={0:0.00}", DeviceConfig.YAS_Alert_Max));
                    }
                    if (DeviceConfig.Alert_Enable.YAxis_Min)
                    {
                        s.Add(string.Format("Min={0:0.00}", DeviceConfig.YAS_Alert_Min));
                    }
                    if (DeviceConfig.Alert_Enable.YAxis_Average)
                    {
                        s.Add(string.Format("Average={0:0.00}-{1:0.00}", DeviceConfig.YAS_Alert_Average_Min, DeviceConfig.YAS_Alert_Average_Max));
                    }
                    if (DeviceConfig.Alert_Enable.YAxis_ThresholdCount)
                    {
                        s.Add(string.Format("Threshold Count={0}", DeviceConfig.YAS_Alert_TC_Count));
                    }
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Mirrors XAxisString for the Z axis, using the Z flags and ZAS_ settings.
        /// </summary>
        public static string ZAxisString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            var l = new List<string>();
            if (DeviceConfig.Measurement_Enable.ZAxis_Max || DeviceConfig.Measurement_Enable.ZAxis_Min || DeviceConfig.Measurement_Enable.ZAxis_Average || DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
            {
                s.Add("Z Axis");
                if (DeviceConfig.Measurement_Enable.ZAxis_Max) l.Add("Max");
                if (DeviceConfig.Measurement_Enable.ZAxis_Min) l.Add("Min");
                if (DeviceConfig.Measurement_Enable.ZAxis_Average) l.Add("Average");
                if (DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount) l.Add("Threshold Count");
                s.Add("Sub Measurements=" + Utilities.ListString(l, " / "));
                s.Add(string.Format("Coupling={0}", DeviceConfig.ZAS_Set_Coupling.ToString()));
                if (DeviceConfig.ZAS_Set_Coupling == DeviceConfig.AxisCoupling.High) s.Add(string.Format("Rate={0}", DeviceConfig.ZAS_Set_Rate));
                if (DeviceConfig.Measurement_Enable.ZAxis_Average)
                {
                    s.Add(string.Format("ABS Enabled={0}", DeviceConfig.ZAS_Set_Abs_Enable));
                }
                if (DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
                {
                    s.Add(string.Format("Threshold Counter - Max={0}", DeviceConfig.ZAS_Set_TC_Max));
                    s.Add(string.Format("Threshold Counter - Min={0}", DeviceConfig.ZAS_Set_TC_Min));
                    s.Add(string.Format("Threshold Counter - Duration={0}", DeviceConfig.ZAS_Set_TC_Duration));
                }
                if (DeviceConfig.Alert_Enable.ZAxis_Max || DeviceConfig.Alert_Enable.ZAxis_Min || DeviceConfig.Alert_Enable.ZAxis_Average || DeviceConfig.Alert_Enable.ZAxis_ThresholdCount)
                {
                    s.Add("Enabled Alerts");
                    if (DeviceConfig.Alert_Enable.ZAxis_Max)
                    {
                        s.Add(string.Format("Max={0:0.00}", DeviceConfig.ZAS_Alert_Max));
                    }
                    if (DeviceConfig.Alert_Enable.ZAxis_Min)
                    {
                        s.Add(string.Format("Min={0:0.00}", DeviceConfig.ZAS_Alert_Min));
                    }
                    if (DeviceConfig.Alert_Enable.ZAxis_Average)
                    {
                        s.Add(string.Format("Average={0:0.00}-{1:0.00}", DeviceConfig.ZAS_Alert_Average_Min, DeviceConfig.ZAS_Alert_Average_Max));
                    }
                    if (DeviceConfig.Alert_Enable.ZAxis_ThresholdCount)
                    {
                        s.Add(string.Format("Threshold Count={0}", DeviceConfig.ZAS_Alert_TC_Count));
                    }
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Builds the vector magnitude line. Unlike the axis methods it has no Min sub measurement,
        /// and it returns empty only when Max, Average and Threshold Count are all off.
        /// </summary>
        public static string VMString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            var l = new List<string>();
            if (DeviceConfig.Measurement_Enable.VM_Max || DeviceConfig.Measurement_Enable.VM_Average || DeviceConfig.Measurement_Enable.VM_ThresholdCount)
            {
                s.Add("Vector Magnitude");
                if (DeviceConfig.Measurement_Enable.VM_Max) l.Add("Max");
                if (DeviceConfig.Measurement_Enable.VM_Average) l.Add("Average");
                if (DeviceConfig.Measurement_Enable.VM_ThresholdCount) l.Add("Threshold Count");   
                s.Add("Sub Measurements=" + Utilities.ListString(l, " / "));
                // Baseline and the ABS setting are listed whenever the group is enabled, not only
                // when Average is measured as on the axes.
                s.Add(string.Format("Baseline={0:0.00}", DeviceConfig.VM_Set_Baseline));
                s.Add(string.Format("ABS Enable={0}", DeviceConfig.VM_Set_Abs_Enable));
                // Only the Max and Duration counter settings are listed here, since there is no
                // Min counter setting for the vector magnitude.
                if (DeviceConfig.Measurement_Enable.VM_ThresholdCount)
                {
                    s.Add(string.Format("Threshold Counter Max={0}", DeviceConfig.VM_Set_TC_Max));                   
                    s.Add(string.Format("Threshold Counter Duration={0}", DeviceConfig.VM_Set_TC_Duration));
                }
                if (DeviceConfig.Alert_Enable.VM_Max || DeviceConfig.Alert_Enable.VM_Average || DeviceConfig.Alert_Enable.VM_ThresholdCount)
                {
                    s.Add("Enabled Alerts");
                    if (DeviceConfig.Alert_Enable.VM_Max)
                    {
                        s.Add(string.Format("Max={0:0.00}", DeviceConfig.VM_Alert_Max));
                    }
                    if (DeviceConfig.Alert_Enable.VM_Average)
                    {
                        // The average alert is a single two-decimal value, not a min-max band as
                        // on the axes.
                        s.Add(string.Format("Average={0:0.00}", DeviceConfig.VM_Alert_Average));
                    }
                    if (DeviceConfig.Alert_Enable.VM_ThresholdCount)
                    {
                        s.Add(string.Format("Threshold Count={0}", DeviceConfig.VM_Alert_TC_Count));
                    }
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Orientation has a single enable flag, so the line carries the fixed word Enabled after
        /// the label instead of a Sub Measurements entry.
        /// </summary>
        public static string OrientationString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            if (DeviceConfig.Measurement_Enable.Orientation)
            {
                s.Add("Orientation");
                s.Add("Enabled");
                s.Add(string.Format("Stable={0:0.00}", DeviceConfig.ORT_Set_Stable));
                if (DeviceConfig.Alert_Enable.Orientation)
                {
                    s.Add("Enabled Alerts");
                    // The expected orientation is formatted by OrtString on ORT_Alert_Correct
                    // rather than by ToString.
                    s.Add(string.Format("Correct={0}", DeviceConfig.ORT_Alert_Correct.OrtString()));
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Builds the near zero g line when Count, Max Duration or both are enabled. With both
        /// enabled, the sub measurement list is [Count, Max Duration].
        /// </summary>
        public static string NZGString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            var l = new List<string>();
            if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count || DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
            {
                s.Add("Near zero g");
                if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count) l.Add("Count");
                if (DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration) l.Add("Max Duration");
                s.Add("Sub Measurements=" + Utilities.ListString(l, " / "));
                s.Add(string.Format("Threshold={0:0.00}", DeviceConfig.NZG_Set_Threshold));
                // The duration setting is listed only for the Count sub measurement, so Max
                // Duration alone shows just the threshold.
                if (DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
                {
                    s.Add(string.Format("Duration={0:0.00}", DeviceConfig.NZG_Set_Durration));
                }
                // One Near_ZeroG alert flag covers both sub measurements, and its only reported
                // value is the count.
                if (DeviceConfig.Alert_Enable.Near_ZeroG)
                {
                    s.Add("Enabled Alerts");
                    s.Add(string.Format("Count={0}", DeviceConfig.NZG_Alert_Count));
                }          
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Lists every peak duration setting whenever Peak_Width is enabled, and none of these
        /// entries depends on another option.
        /// </summary>
        public static string PeakDurationString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            if (DeviceConfig.Measurement_Enable.Peak_Width)
            {
                s.Add("Peak Duration");
                s.Add("Enabled");
                s.Add(string.Format("Baseline={0:0.00}", DeviceConfig.PW_Set_Baseline));
                s.Add(string.Format("Threshold={0:0.00}", DeviceConfig.PW_Set_Threshold));
                s.Add(string.Format("Sort by={0}", DeviceConfig.PW_Set_SortBy.ToString()));
                s.Add(string.Format("NZG Threshold={0:0.00}", DeviceConfig.PW_Set_NZG_Threshold));
                s.Add(string.Format("NZG Duration={0:0.00}", DeviceConfig.PW_Set_NZG_Durration));
                s.Add(string.Format("NZG Time={0:0.00}", DeviceConfig.PW_Set_NZG_Time));
                // All five alert values are printed together under one flag. PW_Alert_Logic_OP is
                // shown by its ToString name and PW_Alert_NZG without a numeric format.
                if (DeviceConfig.Alert_Enable.Peak_Width)
                {
                    s.Add("Enabled Alerts");
                    s.Add(string.Format("Peak={0:0.00}", DeviceConfig.PW_Alert_Peak));
                    s.Add(string.Format("Duration={0:0.00}", DeviceConfig.PW_Alert_Durration));
                    s.Add(string.Format("DeltaV={0:0.00}", DeviceConfig.PW_Alert_DeltaV));
                    s.Add(string.Format("Logic={0}", DeviceConfig.PW_Alert_Logic_OP.ToString()));
                    s.Add(string.Format("NZG={0}", DeviceConfig.PW_Alert_NZG));
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Temperature has no settings of its own, only its enable flag and the two alert limits.
        /// </summary>
        public static string TemperatureString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            if (DeviceConfig.Measurement_Enable.Temperature)
            {
                s.Add("Temperature");
                s.Add("Enabled");
                if (DeviceConfig.Alert_Enable.Temperature_High || DeviceConfig.Alert_Enable.Temperature_Low)
                {
                    s.Add("Enabled Alerts");
                    // Low is written before High whichever flag opened the alert block. The
                    // {0:0.0} format gives one decimal, so 21.36 becomes 21.4.
                    if (DeviceConfig.Alert_Enable.Temperature_Low)
                    {
                        s.Add(string.Format("Low={0:0.0}", DeviceConfig.TEMP_Alert_Low));
                    }
                    if (DeviceConfig.Alert_Enable.Temperature_High)
                    {
                        s.Add(string.Format("High={0:0.0}", DeviceConfig.TEMP_Alert_High));
                    }
                }
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Button press carries no settings, so its line is just the label and Enabled, or empty
        /// when the flag is off.
        /// </summary>
        public static string ButtonString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            if (DeviceConfig.Measurement_Enable.Button_Press)
            {
                s.Add("Button Press");
                s.Add("Enabled");
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Same shape as ButtonString, keyed on Battery_Voltage.
        /// </summary>
        public static string BatteryString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            if (DeviceConfig.Measurement_Enable.Battery_Voltage)
            {
                s.Add("Battery voltage");
                s.Add("Enabled");
                return Utilities.ListString(s, ",") + "\n";
            }
            return "";
        }

        /// <summary>
        /// Has no enable check, so it always returns a non-empty line with the start trigger,
        /// pre-trigger time and stop trigger.
        /// </summary>
        public static string EventRecorderString(DeviceConfig DeviceConfig)
        {
            var s = new List<string>();
            s.Add(string.Format("Start={0}", DeviceConfig.ER_Set_Trigger_Start.ToString()));
            // Threshold and duration are printed only for the Custom start trigger, and any other
            // start value shows just its name.
            if (DeviceConfig.ER_Set_Trigger_Start == DeviceConfig.ER_Trigger_Start.Custom)
            {
                s.Add(string.Format("Threshold={0:0.00}", DeviceConfig.ER_Set_Threshold));
                s.Add(string.Format("Duration={0:0.00}", DeviceConfig.ER_Set_Durration));
            }
            s.Add(string.Format("PreTrig Time={0:0.00}", DeviceConfig.ER_Set_PreTrig_Time));
            s.Add(string.Format("Stop={0}", DeviceConfig.ER_Set_Trigger_Stop.ToString()));
            // The record time appears only for a Record_Time stop. A Custom start with a
            // Record_Time stop therefore yields six entries: Start, Threshold, Duration, PreTrig
            // Time, Stop and Record Time.
            if (DeviceConfig.ER_Set_Trigger_Stop == DeviceConfig.ER_Trigger_Stop.Record_Time)
            {
                s.Add(string.Format("Record Time={0:0.00}", DeviceConfig.ER_Set_Record_Time));
            }
            return Utilities.ListString(s, ",") + "\n";
        }
    }
}
