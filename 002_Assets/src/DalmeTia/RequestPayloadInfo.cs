/*
 * Encodes and decodes the payload a connecting client sends for approval: a hex ticket, a hex
 * 64-bit Steam ID and a game version string, joined by a separator and sent as UTF-8. ToBytes
 * writes this format and TryParsePayloadBytes reads it back, logging instead of throwing when
 * parsing fails. The static string helpers parse hex tickets after removing a TICKET_ or LT_
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using XtraOps;

namespace DalmeTia
{
    /// <summary>
    /// The request payload is used to authenticate connecting clients.
    /// Also stores Steam ID as a ulong because that's the simplest to convert to from a byte buffer.
    /// </summary>
    [System.Serializable]
    public struct RequestPayloadInfo
    {
        /// <summary>
        /// The separator is three characters: quote, comma, quote.
        /// </summary>
        const string infoSeparator = "\",\"";
        public const string TicketPrefix = "TICKET_";

        public int Ticket;
        public ulong ULongTicket;
        public string GameVersion;

        public RequestPayloadInfo(int _ticket, ulong _longTicket, string _gameVersion)
        {
            this.Ticket = _ticket;
            this.ULongTicket = _longTicket;
            this.GameVersion = _gameVersion;
        }

        public static bool TryParsePayloadBytes(byte[] _requestPayload, out RequestPayloadInfo _result)
        {
            // On failure the caller gets default: Ticket 0, ULongTicket 0 and a null GameVersion.
            _result = default;

            try
            {
                _result = RawBytesToRequestPayloadInfo(_requestPayload);
                return true;
            }
            catch (Exception e)
            {
                BraleDor.DebugConsole.LogError<RequestPayloadInfo>(
                    "Failed to parse request payload!\n"
                    + $"  Payload: {StringFromBytes(_requestPayload).Clrd("#FF5A5A").Qt()}\n"
                    + $"{e}"
                    );
                return false;
            }
        }

        static RequestPayloadInfo RawBytesToRequestPayloadInfo(byte[] _requestPayload)
        {
            RequestPayloadInfo result;

            result = new RequestPayloadInfo();
            // Parts after the first are optional, so an old payload holding only a ticket still
            // parses. An empty or non-hex first part throws, which TryParsePayloadBytes catches.
            string[] splt = Encoding.UTF8.GetString(_requestPayload).Split(infoSeparator);
            // First must be ticket.
            result.Ticket = int.Parse( splt[0], NumberStyles.HexNumber );
            // Long ticket (steam ID) has to be optional until I fix / work around transport-switching issues.
            result.ULongTicket = (ulong) ( splt.IsIndexValid(1) ? (long) ulong.Parse(splt[1], NumberStyles.HexNumber) : 0 );
            // Nessicary to make sure game version is compatible.
            result.GameVersion = splt.IsIndexValid(2) ? splt[2] : "";

            return result;
        }

        public byte[] ToBytes()
        {
            List<string> strings = new List<string>();
            // X8 writes negative tickets in two's complement, so -1 becomes FFFFFFFF, which the
            // HexNumber parse reads back as -1.
            strings.Add( $"{Ticket:X8}" );
            strings.Add( $"{ULongTicket:X16}" );
            strings.Add(GameVersion);

            // Don't let the game version mess this up.
            for (int i = 0; i < strings.Count; i++)
            {
                // Removing the separator from each field stops a version string from adding extra
                // splits. A version such as a","b is sent as ab.
                strings[i] = strings[i].Replace(infoSeparator, "");
            }

            // Example: ticket 42, ULongTicket 0 and version 1.0 give
            // 0000002A","0000000000000000","1.0.
            string str = string.Join(infoSeparator, strings);
            return Encoding.UTF8.GetBytes(str);
        }

        public static string StringFromBytes(byte[] _payload)
        {
            return Encoding.UTF8.GetString(_payload);
        }

        public static int ParseTicketString(string _ticketString)
        {
            // A string like TICKET_0000002A parses to 42. Bad hex is logged and the exception is
            // rethrown.
            _ticketString = _ticketString.Removed(RequestPayloadInfo.TicketPrefix);
            try
            {
                return int.Parse(_ticketString, NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
                BraleDor.DebugConsole.LogError<RequestPayloadInfo>(DebugOps.FormattedError("ERROR", e.Message, new[] { $"_ticketString: {_ticketString.Qt().Clrd("#FF5A5A")}" }, $"{e}".ColoredNumbers()));
                throw e;
            }
        }

        /// <summary>
        /// Unlike ParseTicketString, a failed parse throws here without logging.
        /// </summary>
        public static ulong ParseLongTicketString(string _longTicketString)
        {
            _longTicketString = _longTicketString.Removed("LT_");
            return ulong.Parse(_longTicketString, NumberStyles.HexNumber);
        }
    }
}
