/*
 * Static mailbox for dialogs requested from a worker thread: the worker fills the message fields
 * and sets Status to Request, and WaitForResult polls until another thread sets Status to
 * Response.
 */
namespace TORBENIX.Projects
{
    public static class GuiWorkerInterface
    {
        public static System.Windows.MessageBoxResult LastResult { get; set; }

        public static GuiWorkerInterface.StatusEnum Status { get; set; }

        public static string MsgText { get; set; }

        public static string DialogTitle { get; set; }

        public static System.Windows.MessageBoxButton MsgButtons { get; set; }

        public static int Progress { get; set; }

        public static string WaitingText { get; set; }

        public enum StatusEnum
        {
            None,
            Request,
            Waiting,
            Response
        }

        public static System.Windows.MessageBoxResult WaitForResult()
        {
            // Polls every 10 ms with no timeout, so it blocks until some other thread sets
            // Response.
            while (GuiWorkerInterface.Status != GuiWorkerInterface.StatusEnum.Response)
            {
                System.Threading.Thread.Sleep(10);
            }
            // Reset to Waiting so the next call does not return at once on the old Response.
            GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Waiting;
            return GuiWorkerInterface.LastResult;
        }
    }
}
