namespace Misc.Network
{
    /// <summary>
    /// Op-code pages of the get/set-parameter messages the program uses.
    /// </summary>
    public enum IRControlCode1 : byte
    {
        INPUT_CONTROL = 0x00,
        MISC = 0x02,
        CONFIG_CONTROL = 0x02,
        Usage = 0x02,
        DEV_SPEED = 0x10,
    }

    /// <summary>
    /// Op-codes within the pages of IRControlCode1.
    /// </summary>
    public enum IRControlCode2 : byte
    {
        // INPUT_CONTROL
        INPUT_TERMINAL1 = 0x60,
        // MISC
        MISC_DEV_ID = 0x3E,
        SEL_CURRENT_TEMPERATURE_SENSOR = 0x78,
        CURRENT_TEMPERATURE = 0x79,
        SEL_CURRENT_FAN_SENSOR = 0x7A,
        CURRENT_FAN_STATUS = 0x7B,
        FAN_CNTR_SETTING = 0x7D,
        // CONFIG_CONTROL
        DISP_SIZE_H = 0x50,
        DISP_SIZE_V = 0x51,
        // Usage
        ON_TIME = 0xFA,
        Running_TIME = 0xFB,
        // DEV_SPEED
        FAN_REV_MODE = 0x30,
        FAN_CNTR_SENSOR1 = 0x31,
        FAN_CNTR_SENSOR1_DIFF = 0x32,
        FAN_CNTR_SENSOR2 = 0x33,
        FAN_CNTR_SENSOR2_DIFF = 0x34,
        FAN_CNTR_SENSOR3 = 0x35,
        FAN_CNTR_SENSOR3_DIFF = 0x36,
    }

    /// <summary>
    /// Temperature sensor numbers selected with SEL_CURRENT_TEMPERATURE_SENSOR.
    /// </summary>
    public enum TempSelect
    {
        MIN = 1,
        MAX = 3,
    }

    /// <summary>
    /// Fan numbers selected with SEL_CURRENT_FAN_SENSOR.
    /// </summary>
    public enum FanSelect
    {
        MIN = 1,
        MAX = 3,
    }
}
