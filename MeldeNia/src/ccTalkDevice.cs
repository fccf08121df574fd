/*
 * Represents one acceptor at a fixed address on a shared port and turns requests into frames. Send
 * builds each frame and adds the checksum chosen by SearchForDevice, encrypting it when needed,
 * then hands it to ccTalkIo. It returns the reply's data bytes, or null on silence or a bad
 * checksum. SearchForDevice must run first to settle the checksum and encryption mode.
 * SetupChannelAmounts then builds the channel-to-amount table and the inhibit mask used for
 * crediting.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MeldeNia
{
    class ccTalkDevice
    {
        public delegate void Logger(string msg);

        ccAddress address;
        public string shortName;
        public ccTalkIo io;
        Logger _log;
        /// <summary>
        /// Starts as the 8-bit checksum; SearchForDevice may switch it to CRC16, which then stays
        /// for all later commands.
        /// </summary>
        ccTalkChecksum.CalcFunc Checksum = ccTalkChecksum.Simple;

        Dictionary<byte, string> channels;
        /// <summary>
        /// Bit n-1 is set for each channel n that maps to a known amount; it is sent as the coin
        /// inhibit mask.
        /// </summary>
        public ushort channel_inhibits;

        bool useEncryption = false;

        public ccTalkDevice(ccTalkIo io, Logger log, ccAddress address)
        {
            this.io = io;
            this.address = address;
            _log = log;

            if (address == ccAddress.CoinAcceptor)
                shortName = "coin";

            if (address == ccAddress.BillAcceptor)
                shortName = "bill";
        }

        /// <summary>
        /// Produces lines with the command's numeric value padded to three digits, then shortName,
        /// the command name and Success or Failure.
        /// </summary>
        void log(ccCommand cmdId, bool result)
        {
            _log?.Invoke("[" + String.Format("{0:000}", (int)cmdId) 
                             + " " + shortName + "] " + cmdId.ToString() 
                             + ": " + (result ? "Success" : "Failure"));
        }

        void log(ccCommand cmdId, string result)
        {
            _log?.Invoke("[" + String.Format("{0:000}", (int)cmdId) 
                             + " " + shortName + "] " + cmdId.ToString() 
                             + ": " + result);
        }

        void log(string result)
        {
            _log?.Invoke("[    " + shortName + "] " + result);
        }

        public void GetGenericDeviceInfo()
        {
            log("[246] Manufacturer:       " + SendAscii(address, ccCommand.REQUEST_MANUFACTURER_ID, null));
            log("[245] Equipment category: " + SendAscii(address, ccCommand.REQUEST_EQUIPMENT_CATEGORY_ID, null));
            log("[244] Product code:       " + SendAscii(address, ccCommand.REQUEST_PRODUCT_CODE, null));
            log("[241] Software revision:  " + SendAscii(address, ccCommand.REQUEST_SOFTWARE_REVISION, null));
            log("[192] Build code:         " + SendAscii(address, ccCommand.REQUEST_BUILD_CODE, null));
            log("[145] Currency Revision:  " + SendAscii(address, ccCommand.REQUEST_CURRENCY_REVISION, null));
        }

        /// <summary>
        /// Queries channels 1 to 15 and keeps those whose identifier maps to an amount; channel 3
        /// reporting EU100A is stored as 1 and sets bit 2 of channel_inhibits. Bits are only ORed
        /// in, so a second call keeps earlier bits.
        /// </summary>
        public void SetupChannelAmounts()
        {
            channels = new Dictionary<byte, string>();

            for (byte i = 1; i < 16; i++)
            {
                string id = ccRequestChannelId(i);

                if (id.Length > 0)
                {
                    string MoneyValue = ccTalkChannels.ChannelToMoneyValue(address, id);

                    if (MoneyValue.Length > 0)
                    {
                        channels.Add(i, MoneyValue);
                        channel_inhibits |= (ushort)(1 << (i - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the table on first use; a channel with no stored amount makes the dictionary
        /// throw KeyNotFoundException.
        /// </summary>
        public string ChannelToAmount(byte channel)
        {
            if (channels == null)
                SetupChannelAmounts();

            return channels[channel];
        }

        /// <summary>
        /// Probes with simple polls in three modes, each keeping the previous mode's settings:
        /// 8-bit checksum, then CRC16, then CRC16 with encryption. A failed search leaves the last
        /// mode set, and the caller discards the object.
        /// </summary>
        public bool SearchForDevice()
        {
            if (Send(address, ccCommand.SIMPLE_POLL, null) != null)
            {
                log("Acceptor found using 8bit unencrypted");
                return true;
            }

            Checksum = ccTalkChecksum.CRC16;

            if (Send(address, ccCommand.SIMPLE_POLL, null) != null)
            {
                log("Acceptor found using 16bit unencrypted");
                return true;
            }

            useEncryption = true;

            if (Send(address, ccCommand.SIMPLE_POLL, null) != null)
            {
                log("Acceptor found using 16bit encrypted");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the reply as ASCII, or an empty string for no reply, an empty reply or one
        /// starting with a zero byte.
        /// </summary>
        public string SendAscii(ccAddress addr, ccCommand header, byte[] data)
        {
            byte[] answer = Send(addr, header, data);

            if (answer != null && answer.Length > 0 && answer[0] != 0)
                return Encoding.ASCII.GetString(answer);
            else
                return "";
        }

        /// <summary>
        /// Frame layout is destination, data length, source 1 (the host), header, data, then
        /// checksum, so a command without data is five bytes. In CRC16 mode the checksum overwrites
        /// byte 2 and the last byte.
        /// </summary>
        public byte[] Send(ccAddress addr, ccCommand header, byte[] data)
        {
            byte[] message = new byte[(data == null ? 0 : data.Length) + 5];

            message[0] = (byte)addr;
            message[1] = (byte)(data == null ? 0 : data.Length);
            message[2] = 1;
            message[3] = (byte)header;

            if (data != null)
                Array.Copy(data, 0, message, 4, data.Length);

            Checksum(ref message); // append simple or 16bit CRC

            if (useEncryption)
                ccTalkChecksum.ccEncrypt(ref message);

            // The reply comes back with the echo of the request already skipped.
            byte[] msg = io._send(message);
            if (msg == null)
                return null;

            if (useEncryption)
                ccTalkChecksum.ccDecrypt(ref msg);

            // The reply is checked with the same checksum type as the request.
            if (!Checksum(ref msg, true)) // verify checksum
                return null;

            // An acknowledgement without data returns an empty array rather than null, so callers
            // can tell success from silence.
            if (msg[1] == 0)
                return new byte[0];

            byte[] ret = new byte[msg[1]];
            // Data starts at byte 4, after destination, length, source and header.
            Array.Copy(msg, 4, ret, 0, msg[1]);

            return ret;
        }

        public bool ccSimplePoll()
        {
            bool ret = Send(address, ccCommand.SIMPLE_POLL, null) != null;
            log(ccCommand.SIMPLE_POLL, ret);
            return ret;
        }

        public bool ccReset()
        {
            bool ret = Send(address, ccCommand.RESET_DEVICE, null) != null;
            log(ccCommand.RESET_DEVICE, ret);
            return ret;
        }

        public bool ccModifyMasterInhibit(bool state)
        {
            byte[] data = { (byte)(state ? 1 : 0) };

            bool ret = Send(address, ccCommand.MODIFY_MASTER_INHIBIT, data) != null;
            log(ccCommand.MODIFY_MASTER_INHIBIT, ret);
            return ret;
        }

        public bool ccModifyInhibitStatus(byte[] arg)
        {
            // The mask is always two bytes, the low byte covering channels 1 to 8.
            if (arg.Length != 2)
                throw new Exception();

            bool ret = Send(address, ccCommand.MODIFY_INHIBIT_STATUS, arg) != null;
            log(ccCommand.MODIFY_INHIBIT_STATUS, ret);
            return ret;
        }

        /// <summary>
        /// Bit 0 enables the stacker and bit 1 escrow, so stacker only gives 1.
        /// </summary>
        public bool ccModifyBillOperatingMode(bool escrow, bool stacker)
        {
            byte[] arg = { 0 };
            if (stacker) arg[0] |= 0x01;
            if (escrow) arg[0] |= 0x02;

            bool ret = Send(address, ccCommand.MODIFY_BILL_OPERATING_MODE, arg) != null;
            log(ccCommand.MODIFY_BILL_OPERATING_MODE, ret);
            return ret;
        }

        /// <summary>
        /// Valid only on the coin acceptor; the reply starts with the event counter, followed by
        /// the channel and code pairs read by ParseEvents.
        /// </summary>
        public byte[] ccReadBufferedCreditOrError()
        {
            if (address != ccAddress.CoinAcceptor)
                throw new Exception();

            return Send(address, ccCommand.READ_BUFFERED_CREDIT_OR_ERROR, null);
        }

        public byte[] ccReadBufferedBillEvents()
        {
            if (address != ccAddress.BillAcceptor)
                throw new Exception();

            return Send(address, ccCommand.READ_BUFFERED_BILL_EVENTS, null);
        }

        /// <summary>
        /// Coins and bills use different request headers; the answer is the ASCII identifier
        /// decoded by ccTalkChannels.
        /// </summary>
        public string ccRequestChannelId(byte channel)
        {
            ccCommand chId = (address == ccAddress.CoinAcceptor) ? ccCommand.REQUEST_COIN_ID : ccCommand.REQUEST_BILL_ID;
            byte[] data = { channel };

            string ret = SendAscii(address, chId, data);
            log(chId, ret);
            return ret;
        }

        // some stuff needed for identification

        public string ccRequestProductCode()
        {
            string ret = SendAscii(address, ccCommand.REQUEST_PRODUCT_CODE, null);
            log(ccCommand.REQUEST_PRODUCT_CODE, ret);
            return ret;
        }
    }
}
