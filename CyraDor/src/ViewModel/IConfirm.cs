namespace CyraDor.ViewModel
{
    /// <summary>
    /// Called before an action proceeds; returning false stops that action.
    /// </summary>
    public interface IConfirm
    {
        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        /// <returns>true:允许继续操作,false:不允许继续操作</returns>
        bool Confirm(object sender, object arg);
    }
}
