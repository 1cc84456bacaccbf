namespace DX80.ProtocolMessageBuilders
{
    /// <summary>
    /// The words of a control message. A request is four registers written at once from
    /// RequestRegister: [code][radio id][parameter][value]. The device answers in four registers
    /// from AnswerRegister with the same code, radio and parameter and the value read or written.
    /// Register numbers are 1-based.
    /// </summary>
    public static class ControlMessage
    {
        public const ushort RequestRegister = 6501;
        public const ushort AnswerRegister = 6511;
        public const ushort Length = 4;

        public static ushort[] Request(ExtendedControlCodes code, int radioID, int parameter, ushort value = 0)
        {
            return new ushort[] { (ushort)code, (ushort)radioID, (ushort)parameter, value };
        }

        /// <summary>
        /// True when the answer holds the request's code, radio and parameter.
        /// </summary>
        public static bool IsAnswerTo(ushort[] request, ushort[] answer)
        {
            return answer != null && answer.Length >= Length
                && answer[0] == request[0] && answer[1] == request[1] && answer[2] == request[2];
        }
    }
}
