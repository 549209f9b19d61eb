namespace MDPush
{
    /// <summary>
    /// message_type of a received content. Text and File have the numbers of MDPushType.Massage and File.
    /// </summary>
    public enum MDMessageType
    {
        Text = 0,
        File = 2,
        Mirror = 3,
    }
}
