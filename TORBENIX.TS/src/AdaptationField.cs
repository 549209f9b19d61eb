using System;

namespace TORBENIX.TS
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// The transport_scrambling_control bits are 2 bits in the header.
    /// They are used to indicate whether the TS packet is scrambled '10' 
    /// or '11' or not '00'. If it is scrambled then the transport packet will 
    /// not be decodable unless it is decrypted as well. The variation in 
    /// values '10' and '11' on scrambled packets is used to indicate which 
    /// key is used for scrambling. '00' used for not-scrambled packets, '01' 
    /// undefined.
    /// </summary>
    public struct AdaptationField
    {
        /// <summary>
        /// Two-bit adaptation_field_control from the TS header; 0 is reserved and such packets
        /// should not be decoded.
        /// </summary>
        public const Int32 Reserved = 0x0;
        /// no adaption field, payloade only:
        public const Int32 payload_only = 0x1;
        /// no payload only Adaptation field:        
        public const Int32 Adaptation_field_only = 0x2;
        /// both adaptation field and payload:
        public const Int32 Adaptation_field_payload = 0x3;
    }
}
