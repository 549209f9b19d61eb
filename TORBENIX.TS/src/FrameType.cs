namespace TORBENIX.TS
{
    /// <summary>
    /// Type of an elementary Video Stream Frame
    /// </summary>
    public enum FrameType
    {
        /// <summary>not a frame</summary>
        NoFrame = 0,
        /// <summary>bidirectionally predictive picture</summary>
        B_Frame,
        /// <summary>sinlge direcly predicted frame</summary>
        P_Frame,
        /// <summary>an intra frame, usually the earliest</summary>
        I_Frame,
        /// <summary> indifing you can leave the actual GOP here </summary>
        IDR_Frame
    }
}
