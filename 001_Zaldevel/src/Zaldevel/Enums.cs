namespace Zaldevel
{
    /// <summary>
    /// The active custom mouse tool. The values are the tool flags the plug-in's Controller
    /// tests: 1-2 hide in/out, 3 limit box, 4-6 slice, 7-12 section.
    /// </summary>
    public enum MouseToolFlag
    {
        NONE = 0,
        HIDE_OUTSIDE = 1,
        HIDE_INSIDE = 2,
        LIMIT_BOX = 3,
        SLICE_XAXIS = 4,
        SLICE_YAXIS = 5,
        SLICE_ZAXIS = 6,
        SECTION_X_RIGH = 7,
        SECTION_X_LEFT = 8,
        SECTION_Y_FRONT = 9,
        SECTION_Y_BACK = 10,
        SECTION_Z_TOP = 11,
        SECTION_Z_BOTTOM = 12,
        PICK_POINT = 13,
        PICK_CENTER = 14,
        TRUSPACE_REOPEN = 15,
    }

    /// <summary>
    /// Point density level handed to the engine.
    /// </summary>
    public enum DensityMode
    {
        Low = 1,
        Medium = 2,
        High = 3,
        Full = 4,
    }

    public enum Colormodeltype
    {
        rgb,
        intensity,
    }

    public enum EAxis
    {
        XAxis,
        YAxis,
        ZAxis,
    }

    /// <summary>
    /// State of a clash test.
    /// </summary>
    public enum ClashStatus
    {
        New,
        Run,
        Done,
    }

    /// <summary>
    /// State of one clash result; the values index the per-status counters.
    /// </summary>
    public enum ClashResultStatus
    {
        New,
        Active,
        Reviewed,
        Approved,
        Resolved,
        Missing,
    }
}
