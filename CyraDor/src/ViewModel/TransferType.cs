namespace CyraDor.ViewModel
{
    /// <summary>
    /// 传输类型
    /// </summary>
    public enum TransferType
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 重试
        /// </summary>
        Retry = 1
    }
}
