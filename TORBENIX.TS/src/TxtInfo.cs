/*
 * Class holding a single private boolean field, is_txt.
 */
namespace TORBENIX.TS
{
    public class TxtInfo
    {
        private bool is_txt;
    }
}
