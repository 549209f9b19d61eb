namespace CyraDor.Model
{
    /// <summary>
    /// 此类用于配置统计的Action，这样可以避免在其它类中零散地硬编码，且汇总起来集中管理
    /// 需要增加统计项时，先在这里增加
    /// </summary>
    public enum StatisticAction
    {
        /// <summary>
        /// Values are fixed statistics codes, so renumbering any member changes what gets reported.
        /// </summary>
        Login = 100002,   /// 用户登录 
       
        PushImage = 100005,   /// 发送图片 
      
        PushMusic = 100006,   /// 发送音乐 
     
        PushVideo = 100007, /// 发送视频 
     
        PushFile = 100008,  /// 发送文件
      
        PushText = 100009,  /// 发送文本 
       
        ReceiveImage = 100010,  /// 接收图片 
        
        ReceiveMusic = 100011,  /// 接收音频 
       
        ReceiveVideo = 100012,  /// 接收视频 
       
        ReceiveFile = 100013,    /// 接收文件
        
        ReceiveText = 100014,   /// 接收文本 
       
        /// <summary>
        /// Code 100015 is skipped, so the next free code is not simply the last plus one.
        /// </summary>
        ReceiveMirror = 100016,     /// 接收镜像文件 
      
        Retry = 100017,  /// 重试 
       
        Feedback = 100025,   /// 反馈 
      
        Setting = 100026,    /// 设置
       
        About = 100027,  /// 关于 

        //*******点击操作统计*************************
        DragFileToMain = 100043, ///推送拖拽文件到hammer
        DragFileToWidget = 100044, ///推送拖拽文件到Widget
        ClickPushText = 100045, ///点击推送窗口文本按钮
        ClickPushFile = 100046, ///点击推送窗口文件按钮
        ScanQRCode = 100047, ///点击扫码
        DeleteDevice = 100048, ///点击删除已配对设备
        CopyText = 100049, //{app},点击复制文本链接
        DeleteRecord = 100050,//{app},点击删除单条文件历史记录
        RefreshRecord = 100051,//{app},点击刷新文件历史记录
        OpenDirctory = 100052,//{app},点击打开文件目录
        CopyTextByMenu = 100053, //{app},菜单栏里点击复制文本连接
        DeleteRecordByMenu = 100054,//{app},菜单栏里点击删除单个文件历史记录
        ClearRecord = 100055, //{app},菜单栏里点击清除历史记录
        CloseAutoRun = 100056, //{app},菜单栏里点击关闭开机启动
        DirectExist = 100057, //{app},菜单栏里点击直接关闭程序
        ChangeReceivePath = 100058,//{app},点击修改文件存储路径
        CloseMirrorNotify = 100059,//{app},点击关闭镜像
        /// <summary>
        /// Last member; a new action goes after it with its own unused code.
        /// </summary>
        HiddenWidget =  100060 //{app},点击失焦隐藏小窗口
    }
}
