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
        Fail = 3
    }
}
