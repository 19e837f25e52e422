namespace IxriFen
{
    using System.Runtime.CompilerServices;

    public enum Status
    {
        IDLE = 0,
        CHECKING = 1,
        ERASING = 2,
        WRITING = 3,
        VERIFYING = 4,
        SUCCESS = 5,
        RESETTING = 6,
        NOT_READY = 7,
        BAD_FILE = 8,
        FILE_MISMATCH = 9,
        VERIFY_FAILED = 10,
        DEVICE_ERROR = 11,
        TIMEOUT = 12,
        REBOOTED = 13,
        INFO_BASE = 14,
        INFO_USB = 15,
        INFO_HS = 0x10,
        INFO_MMI = 0x11
    }

    public enum Target
    {
        DECT_BASE = 0,
        DECT_HEADSET = 1,
        BC_BASE = 2,
        DECT_BASE_BASIC = 3,
        DECT_BASE_GRAPHICS = 4,
        DECT_BASE_LANGUAGE = 5,
        DECT_BASE_SCORPIO = 6,
        DECT_USB_SCORPIO = 7,
        BASE_CHIBA = 8,
        MONO_GRAPHIC = 9,
        MONO_LANGUAGE = 10,
        BC_MANILA_BASE = 11,
        STM_MANILA_BASE = 12,
        BC_MANILA_HS = 13,
        STM_MANILA_HS = 14,
        BC_PSR_BASE = 15,
        BC_PSR_HS = 0x10,
        CPH_ADV_BASE = 0x11,
        CPH_ADV_BASE_EXT = 0x12,
        CPH_ADV_BASE_GRAPHIC = 0x13,
        CPH_ADV_BASE_LANGUAGE = 20,
        RIO1 = 0x15,
        RIO1_MMI = 0x16,
        RIO1_BC = 0x17,
        RIO1_PSR = 0x18,
        UNUSED = 0x19,
        UNUSED1 = 0x1a,
        DECT_BASE_VOICE_PROMPTS = 0x1b,
        DECT_HS_VOICE_PROMPT = 0x1c,
        SECONDARY_IMAGE = 0x1d
    }

}
