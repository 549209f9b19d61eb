namespace CyraDor.ViewModel
{
    /// <summary>
    /// 传输状态
    /// </summary>
    public enum TransferState
    {
        /// <summary>
        /// 就绪
        /// </summary>
        Ready = 0,
        /// <summary>
        /// 传输等待中
        /// </summary>
        Waiting = 1,
        /// <summary>
        /// 传输中
        /// </summary>
        Transfering = 2,
        /// <summary>
        /// 传输失败
        /// </summary>
        Fail = 3,
        /// <summary>
        /// 传输成功
        /// </summary>
        Success = 4,
        /// <summary>
        /// 传输完成 (the same state as Success, under the name the file records use)
        /// </summary>
        Complete = Success
    }
}
