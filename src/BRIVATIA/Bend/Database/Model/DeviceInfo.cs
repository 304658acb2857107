/*
 * Client-setting statistics in three shapes. DeviceInfo groups one class per setting, and each of
 * those has a nullable session count per option and a matching *_bet total.
 * BendStats_session_device describes one session, and AgentSummary totals one User-Agent. Every
 * member can be null, so an absent value can be told from 0.
 */
namespace BRIVATIA.Bend.Database.Model
{
    /// <summary>
    /// Counts of sessions (and their bets, the *_bet members) by device setting.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceStyleInfo StyleInfo { get; set; }
        /// <summary>
        /// Four settings share DeviceOnOffInfo, so each of them is split into on and off only.
        /// </summary>
        public DeviceOnOffInfo AutostartInfo { get; set; }
        public DeviceModeInfo ModeInfo { get; set; }
        public DeviceQualityInfo QualityInfo { get; set; }
        public DeviceOnOffInfo AccelerationInfo { get; set; }
        public DeviceOnOffInfo SkipInfo { get; set; }
        public DeviceOnOffInfo SoundInfo { get; set; }
    }

    public class DeviceStyleInfo
    {
        public int? desktop { get; set; }
        public int? mobile_landscape { get; set; }
        public int? mobile_portrait { get; set; }
        /// <summary>
        /// Bet sums are float, not decimal as in the statistics rows, so they carry binary
        /// rounding; convert them before mixing them with decimal money.
        /// </summary>
        public float? desktop_bet { get; set; }
        public float? mobile_landscape_bet { get; set; }
        public float? mobile_portrait_bet { get; set; }
    }

    public class DeviceOnOffInfo
    {
        public int? on { get; set; }
        public int? off { get; set; }
        public float? on_bet { get; set; }
        public float? off_bet { get; set; }
    }

    public class DeviceModeInfo
    {
        public int? webgl { get; set; }
        public int? canvas { get; set; }
        public float? webgl_bet { get; set; }
        public float? canvas_bet { get; set; }
    }

    public class DeviceQualityInfo
    {
        public int? nhd { get; set; }
        public int? hd { get; set; }
        public int? fhd { get; set; }
        public int? uhd { get; set; }
        public float? nhd_bet { get; set; }
        public float? hd_bet { get; set; }
        public float? fhd_bet { get; set; }
        public float? uhd_bet { get; set; }
    }

    /// <summary>
    /// Percentages of one session's device settings.
    /// </summary>
    public class BendStats_session_device
    {
        /// <summary>
        /// The first four are float and the three style fields are int, so style shares are whole
        /// numbers.
        /// </summary>
        public float? accelerate { get; set; }
        public float? autostart { get; set; }
        public float? skip { get; set; }
        public float? rtp { get; set; }
        public int? desktop { get; set; }
        public int? mobile_landscape { get; set; }
        public int? mobile_portrait { get; set; }
    }

    /// <summary>
    /// Totals of the sessions played with one User-Agent.
    /// </summary>
    public class AgentSummary
    {
        public string Agent { get; set; }
        /// <summary>
        /// Spins and Sessions share the float type of the money fields.
        /// </summary>
        public float? Spins { get; set; }
        public float? Bet { get; set; }
        public float? Win { get; set; }
        public float? Netto { get; set; }
        public float? Sessions { get; set; }
    }
}
