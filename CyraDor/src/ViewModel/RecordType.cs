namespace CyraDor.ViewModel
{
    /// <summary>
    /// 传输记录类型
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// File is zero, so a record with no type set counts as a file.
        /// </summary>
        File = 0,   //文件
        Text = 1,   //文本
        Mirror = 2  //镜像
    }
}
