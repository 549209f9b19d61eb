#region


#endregion

namespace TORBENIX.TS
{
    /// <summary>
    /// Interface used for the various stream TS packet frame checks
    /// </summary>
    /// <remarks>
    /// DE: AVC/MPEG2 Videostreams und ihre Frame-Erkennung
    /// I - Frames:
    /// Bei I-Frames ist für den DTS der Wert 0 gesetzt. Man kann also verwendet
    /// werden, wenn man einen I-Frame erkennen möchte. Der PTS-Wert (immer aktuallisiert)
    /// zeigt wohin sich die Liste verschiebt, wenn man durch spult, und ein I-Frame
    /// erkannt wird.
    /// Dann kann man genau aus der aktuallisierten "last video position" lesen, von wo
    /// A/V gestreamt werden muss.
    /// </remarks>
    public interface IFrameChecker
    {
        /// <summary>
        /// checks a transport packet for frames and collects data if it is necessary after that.
        /// </summary>
        /// <param name="packet">transport packet</param>
        void CheckTransportPacket(byte[] packet);

        /// <summary>
        /// checks normally, only if checkTransportPacket was called at least 1 time.
        /// </summary>
        /// <returns>frame type according the collected data</returns>
        FrameType Frame();

        /// <returns> number of gerated frames so far</returns>
        int GetFrameCount();

        /// <returns>true if a PES header with a PTS and a sequence header (SPS) start in the packet</returns>
        bool CheckFullHeader(TransportPacket tp);

        /// <returns>true if a PES header with a PTS and a key frame start in the packet</returns>
        bool CheckKeyFrame(TransportPacket tp);

        /// <returns>PTS of the packet the last successful check found</returns>
        TORBENIX.Basics.Timestamp PtsFound();

        /// <summary>PTS of the last PES header checked</summary>
        TORBENIX.Basics.Timestamp PTS { get; }
    }
}
