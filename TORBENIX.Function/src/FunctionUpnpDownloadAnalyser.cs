/*
 * Holds the URL, destination file, target size, progress sink, cancel flag and status of a second
 * ITorbenixProcess implementation.
 */
using TORBENIX.Basics;

namespace TORBENIX.Function {
    public partial class FunctionUpnpDownloadAnalyser : ITorbenixProcess {
        protected bool _canceled;
        protected string _downloadUrl;
        protected string _destFilename;
        protected long _targetSize;
        protected IProgress _progessInterface;
        private TorbenixProcessStatus _status;
        private string _statusMsg;
        private double _process;
    }
}
