namespace CyraDor.ViewModel
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Zero is the default, so an unset device kind reads as Unknown.
        /// </summary>
        Unknown=0,  //未知          
        PC = 1,     //PC版本         
        iOS = 2,    //iOS版本     
        Android = 3 //安卓版本
    }
}
