using System;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// Type of device as mapped in firmware
    /// </summary>
    internal enum DeviceTypes : int
    {
        /// <summary>
        /// Numbers must match the firmware; members count up from 0 implicitly, e.g. Type_CLIP_MCP
        /// is 10 and Type_S200_ION is 20.
        /// </summary>
        Type_NONE = 0,
        Type_CLIP_HEAT,

        Type_CLIP_ION,
        Type_CLIP_OPT,
        Type_CLIP_VIEW,
        Type_CLIP_LASER,
        Type_CLIP_MULTI,
        Type_CLIP_COPTIR,
        Type_CLIP_GASIF,
        /// <summary>
        /// Spare entries hold their numbers; removing or inserting any member shifts every later
        /// value.
        /// </summary>
        Type_CLIP_SPARE2,

        Type_CLIP_MCP,
        Type_CLIP_MMX,
        Type_CLIP_CMX,
        Type_CLIP_ZMX,
        Type_CLIP_LBM,
        Type_CLIP_SPARE3,
        Type_CLIP_SPARE4,
        Type_CLIP_SPARE5,
        Type_CLIP_SPARE6,
        Type_CLIP_SPARE7,

        Type_S200_ION,
        Type_S200_OPT,
        Type_S200_PT,
        Type_S200_COPTIR,
        Type_S200_PTIR,
        Type_S200_TMP_S,
        Type_S200_TMP_R,
        Type_S200_TMP_H,

        Type_S200_MOD_1OP,
        Type_S200_MOD_1OP_240V,

        Type_S200_MCP_INDOOR,
        Type_S200_MCP_OUTDOOR,
        Type_S200_MOD_1IP,
        Type_S200_MOD_2IP,
        Type_S200_MOD_2IP_1OP,
        Type_S200_ZMX,
        Type_S200_MOD_1IP_MICRO,
        Type_S200_MOD_6OP,
        Type_S200_MOD_6OP_SUPR,
        Type_S200_MOD_10IP,
        Type_S200_ZMX_6WAY,
        Type_S200_KAC_WM_SDR,
        Type_S200_KAC_WM_SDR_STB,
        Type_S200_KAC_WM_STB,
        Type_S200_KAC_DB_SDR,
        Type_S200_KAC_DB_SDR_STB,
        Type_S200_KAC_DB_STB,
        Type_S200_BEAM,
        Type_S200_ZMX_R,
        Type_S200_ASD22,
        Type_S200_ASD11,
        Type_S200_ASD12,

        /// <summary>
        /// The ID2000 sensors (enhanced sensors, from firmware 1.07) and the ID2000 extinguishing
        /// module (from firmware 1.09).
        /// </summary>
        Id2000Optical,
        Id2000Multifunction,
        Id2000Extinguish,

        /// <summary>
        /// The names under which the zone manager counts the references of multi-channel modules,
        /// one per channel; they share the codes of those modules.
        /// </summary>
        Type_S533_MULTISENSOR_PHOTO_INTLG = Type_S200_MOD_2IP,
        Type_S535_IOR_MM_TEMP_SMK = Type_S200_ASD22,
        Type_S536_AIXO_SMK_TEMP = Type_S200_MOD_2IP_1OP,
        Type_S537_PHC = Type_S200_MOD_6OP,
        Type_S538_AIXO_SMK_TEMP_MODULE = Type_S200_MOD_6OP_SUPR,
        Type_S539_SOL_CO = Type_S200_MOD_10IP
    }
}
