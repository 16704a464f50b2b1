using System.Configuration;
using System.Drawing;

namespace ChartLib.Properties
{
    /// <summary>
    /// User settings of the charts: the volcano plot's thresholds, kept across runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [UserScopedSetting]
        [DefaultSettingValue("1.5")]
        public double VolcanoFoldChange
        {
            get { return (double)this["VolcanoFoldChange"]; }
            set { this["VolcanoFoldChange"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.01")]
        public double VolcanoPValue
        {
            get { return (double)this["VolcanoPValue"]; }
            set { this["VolcanoPValue"] = value; }
        }
    }

    /// <summary>
    /// The images of the charts. The artwork is not part of this code base, so the loading image is
    /// a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Image IDLE_TELVOTRO_GIF
        {
            get { return new Bitmap(64, 64); }
        }
    }
}
