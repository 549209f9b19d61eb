/*
 * Downloads a URL into a file and checks the transport stream as it arrives, or, in the analyser,
 * downloads it without checks. Start streams each read into the destination file and hands the
 * same bytes to CheckData. CheckData cuts them into packets and carries a partial packet over to
 * the next read. CheckTp checks each packet: sync byte, continuity counter per PID, PES
 * completeness and audio time stamp gaps. Every error goes through AddError, whose position list
 * ReturnValue returns once Start has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.TS;

namespace TORBENIX.Function {
    /// <summary>
    /// The job half of FunctionUpnpDownload. Parameters: [0] url, [1] destination file, [2] size in bytes
    /// (0: unknown). Each packet of the download is checked: sync byte and continuity per PID, PES packets
    /// complete (PesErrorCheck), audio gaps (AudioCheckSilence). ReturnValue gives the byte positions of the
    /// errors found.
    /// </summary>
    public partial class FunctionUpnpDownload {
        /// <summary>
        /// Runs the whole download on the calling thread; a missing url or destination parameter
        /// throws inside the try and ends as Failed with the exception's message.
        /// </summary>
        public void Start(params object[] parameter) {
            try {
                _downloadUrl = (string)parameter[0];
                _destFilename = (string)parameter[1];
                _targetSize = parameter.Length > 2 ? Convert.ToInt64(parameter[2]) : 0;
                TsPaketSize = TransportPacket.Size;
                // The dictionaries are keyed by PID and keep per-PID state across reads; they are
                // rebuilt here, so a second Start begins with no history.
                _pidOrginalCountineCounter = new Dictionary<long, short>();
                _pesErrorCheck = new Dictionary<long, PesErrorCheck>();
                audioCheckSilence = new Dictionary<long, AudioCheckSilence>();
                _errorPosition = new List<long>();
                errorScan = new ErrorScan();
                buffer = new byte[bufferMaxSize];
                tempBuffer = new byte[TsPaketSize];
                // tempDataLen counts the bytes of an unfinished packet waiting in tempBuffer;
                // tempAbsPos is the file position of the next packet to be checked.
                tempDataLen = 0;
                tempAbsPos = 0;
                _statusMsg = "Download " + _downloadUrl;

                using (_webClient = new WebClient())
                using (Stream source = _webClient.OpenRead(_downloadUrl))
                using (writer = new BinaryWriter(new FileStream(_destFilename, FileMode.Create))) {
                    long total = 0;
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0) {
                        // Cancel is seen once per read; the bytes written so far stay in the
                        // destination file.
                        if (_canceled)
                            throw new UserCancelException();
                        writer.Write(buffer, 0, read);
                        CheckData(buffer, read);
                        total += read;
                        // With an unknown size (0) progress stays at 0 until the end sets it to
                        // 1.0.
                        if (_targetSize > 0)
                            _process = Math.Min(1.0, (double)total / _targetSize);
                    }
                }
                // PES packets still open at the end of the download are reported at the position
                // where they started.
                foreach (var pes in _pesErrorCheck)
                    if (!pes.Value.Valid && pes.Value.Diff() > 0)
                        AddError(pes.Value.ReaderStartPos, "PES incomplete, PID " + pes.Key);
                // Audio gaps are added after all packet errors, so the returned positions are not
                // in file order.
                foreach (var audio in audioCheckSilence.Values)
                    foreach (long position in audio.GapPositions)
                        AddError(position, "audio gap");
                _process = 1.0;
                _statusMsg = _errorPosition.Count + " errors";
                _status = TorbenixProcessStatus.Done;
            }
            catch (UserCancelException) {
                _status = TorbenixProcessStatus.Canceled;
            }
            catch (Exception ex) {
                _statusMsg = ex.Message;
                _status = TorbenixProcessStatus.Failed;
            }
        }

        /// <summary>
        /// Checks the whole packets of the data; a rest that fills no packet waits in tempBuffer.
        /// </summary>
        private void CheckData(byte[] data, int length) {
            // Example with 188-byte packets: 100 bytes wait and a read brings 50, so the rest
            // grows to 150 and nothing is checked. The next read of 1000 bytes takes 38 to finish
            // that packet, then checks 5 whole packets (to offset 978) and keeps 22 bytes.
            int offset = 0;
            if (tempDataLen > 0) {
                int take = Math.Min(TsPaketSize - tempDataLen, length);
                Array.Copy(data, 0, tempBuffer, tempDataLen, take);
                tempDataLen += take;
                offset = take;
                if (tempDataLen < TsPaketSize)
                    return;
                // The clone keeps the checked packet apart from tempBuffer, which the next rest
                // overwrites.
                CheckTp((byte[])tempBuffer.Clone(), tempAbsPos);
                tempAbsPos += TsPaketSize;
                tempDataLen = 0;
            }
            for (; offset + TsPaketSize <= length; offset += TsPaketSize) {
                // Each packet gets its own array, so nothing handed to CheckTp shares storage with
                // buffer, which the next read refills.
                singleTpData = new byte[TsPaketSize];
                Array.Copy(data, offset, singleTpData, 0, TsPaketSize);
                CheckTp(singleTpData, tempAbsPos);
                tempAbsPos += TsPaketSize;
            }
            // The rest is always shorter than a packet; when the data ends on a packet boundary it
            // is 0 and nothing is copied.
            tempDataLen = length - offset;
            Array.Copy(data, offset, tempBuffer, 0, tempDataLen);
        }

        private void CheckTp(byte[] tp, long position) {
            ++fileTpCount;
            // A packet without the sync byte is only reported; the packet grid stays fixed, so the
            // next packets are read at the same offsets.
            if (tp[0] != 0x47) {
                AddError(position, "sync byte");
                return;
            }
            TransportPacket packet = new TransportPacket(tp, position / TsPaketSize);
            // PID 0x1fff marks null packets, which carry no data to check.
            if (packet.PID == 0x1fff)
                return;
            // The continuity counter is the low four bits of byte 3 and is only checked for
            // packets with a payload. A repeated counter counts as valid, and the counter wraps:
            // after 15 the next expected value is 0.
            short cc = (short)(tp[3] & 0x0f), last;
            bool payload = (tp[3] & 0x10) != 0;
            if (payload && _pidOrginalCountineCounter.TryGetValue(packet.PID, out last) && cc != ((last + 1) & 0x0f) && cc != last)
                AddError(position, "continuity, PID " + packet.PID);
            if (payload)
                _pidOrginalCountineCounter[packet.PID] = cc;

            // A new PES header ends the PID's previous PES; if that one still lacked bytes (Diff
            // above 0) it is reported before being replaced.
            if (packet.PesHeader != null) {
                PesErrorCheck check;
                if (_pesErrorCheck.TryGetValue(packet.PID, out check) && check.Diff() > 0)
                    AddError(check.ReaderStartPos, "PES incomplete, PID " + packet.PID);
                _pesErrorCheck[packet.PID] = new PesErrorCheck(position, packet);
                if (packet.Timestamp != null) {
                    lastTpPts = packet.Timestamp;
                    // The stream id follows the three-byte start code of the PES header; only ids
                    // 0xC0 to 0xDF (MPEG audio) take part in the gap check.
                    int streamId = tp[packet.PayloadOffset + 3];
                    if (streamId >= 0xc0 && streamId <= 0xdf) {
                        if (firstAudioPts == null)
                            firstAudioPts = packet.Timestamp;
                        AudioCheckSilence audio;
                        if (!audioCheckSilence.TryGetValue(packet.PID, out audio))
                            audioCheckSilence[packet.PID] = audio = new AudioCheckSilence();
                        audio.Add(position, packet.Timestamp);
                    }
                }
            }
            else if (payload && _pesErrorCheck.ContainsKey(packet.PID)) {
                _pesErrorCheck[packet.PID].AddTp(packet);
            }
        }

        /// <summary>
        /// Both lists get the same entries: _errorPosition holds the positions alone for
        /// ReturnValue, errorScan holds them with their reasons.
        /// </summary>
        private void AddError(long position, string reason) {
            _errorPosition.Add(position);
            errorScan.Add(position, reason);
        }

        public void Cancel() {
            _canceled = true;
        }

        public double Progress() {
            return _process;
        }

        /// <summary>
        /// Gives the same value as Progress.
        /// </summary>
        public double ProgressRate() {
            return _process;
        }

        public TorbenixProcessStatus Status() {
            return _status;
        }

        public string StatusMsg() {
            return _statusMsg;
        }

        /// <summary>
        /// Byte positions of the errors found in the download.
        /// </summary>
        public object ReturnValue() {
            // The list is the one the job fills; it is complete only once Status reports Done.
            return _errorPosition;
        }

        public void TryToPause() {
        }

        public void TryToResume() {
        }
    }

    /// <summary>
    /// The job half of FunctionUpnpDownloadAnalyser: downloads [0] url to [1] destination file ([2] size in
    /// bytes, 0: unknown) for analysis, without checks.
    /// </summary>
    public partial class FunctionUpnpDownloadAnalyser {
        /// <summary>
        /// Same loop as FunctionUpnpDownload.Start with no packet checks; ReturnValue gives the
        /// destination file name.
        /// </summary>
        public void Start(params object[] parameter) {
            try {
                _downloadUrl = (string)parameter[0];
                _destFilename = (string)parameter[1];
                _targetSize = parameter.Length > 2 ? Convert.ToInt64(parameter[2]) : 0;
                using (WebClient client = new WebClient())
                using (Stream source = client.OpenRead(_downloadUrl))
                using (FileStream target = new FileStream(_destFilename, FileMode.Create)) {
                    byte[] data = new byte[188 * 1024];
                    long total = 0;
                    int read;
                    while ((read = source.Read(data, 0, data.Length)) > 0) {
                        if (_canceled)
                            throw new UserCancelException();
                        target.Write(data, 0, read);
                        total += read;
                        if (_targetSize > 0)
                            _process = Math.Min(1.0, (double)total / _targetSize);
                    }
                }
                _process = 1.0;
                _status = TorbenixProcessStatus.Done;
            }
            catch (UserCancelException) {
                _status = TorbenixProcessStatus.Canceled;
            }
            catch (Exception ex) {
                _statusMsg = ex.Message;
                _status = TorbenixProcessStatus.Failed;
            }
        }

        public void Cancel() { _canceled = true; }
        public double Progress() { return _process; }
        public double ProgressRate() { return _process; }
        public TorbenixProcessStatus Status() { return _status; }
        public string StatusMsg() { return _statusMsg; }
        public object ReturnValue() { return _destFilename; }
        public void TryToPause() { }
        public void TryToResume() { }
    }
}
