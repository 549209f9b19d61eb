namespace TORBENIX.Basics {
    /// <summary>
    /// A message text handed to Message and IProgress. Only plain text is given to it; it holds
    /// and returns that text as it is.
    /// </summary>
    public class ProtectedStringEx {
        public static readonly ProtectedStringEx Empty = new ProtectedStringEx(string.Empty);

        private readonly string _text;

        public ProtectedStringEx(string text) {
            _text = text ?? string.Empty;
        }

        public override string ToString() {
            return _text;
        }
    }
}
