namespace MDPush
{
    /// <summary>
    /// message_type of a sent content; the same field as MDMessageType.
    /// </summary>
    public enum MDPushType
    {
        Massage = 0,
        SMS = 1,
        File = 2,
    }
}
