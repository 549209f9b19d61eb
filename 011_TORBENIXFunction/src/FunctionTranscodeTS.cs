namespace TORBENIX.Function {

    /// <summary>
    ///     transcode TS→TS                                                          
    /// </summary>
    public class FunctionTranscodeTS : FunctionBase {
        /// <summary>
        /// Path of the transport stream to write.
        /// </summary>
        private string _outputFilename;
    }
}
