namespace CyraDor.ViewModel
{
    /// <summary>
    /// 传输方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 发送
        /// </summary>
        Send = 0,
        /// <summary>
        /// 接收
        /// </summary>
        Receive = 1
    }
}
