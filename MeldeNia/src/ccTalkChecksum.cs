/*
 * Computes and checks the two checksum forms used on the bus, an 8-bit additive sum and a 16-bit
 * CRC. It also applies the byte-level encryption and decryption used when a device answers only in
 * encrypted mode. The checksum methods work in place on a full frame whose last byte holds the
 * checksum. The two cipher routines transform everything after the first two bytes, are inverses
 * of each other, and share the box and pin tables.
 */
using System;

namespace MeldeNia
{
    class ccTalkChecksum
    {
        /// <summary>
        /// Shared signature for Simple and CRC16, so ccTalkDevice switches checksum type by
        /// swapping one delegate.
        /// </summary>
        public delegate bool CalcFunc(ref byte[] message, bool verify = false);

        static byte[] box = new byte[] { 7, 4, 5, 3, 1, 2, 3, 2, 6, 1 };
        static byte[] pin = new byte[] { 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// Returns the byte that makes the whole frame sum to zero modulo 256, leaving the last
        /// byte out of the sum; for 2, 0, 1, 254 the sum is 257, 257 mod 256 is 1, and the result
        /// is 255.
        /// </summary>
        static byte CalcSimple(byte[] message)
        {
            UInt32 sum = 0;

            for (int i = 0; i < message.Length - 1; i++)
                sum += message[i];

            return (byte)((256 - (sum % 256)));
        }

        /// <summary>
        /// CRC with polynomial 0x1021 and initial value 0 over every byte except byte 2 and the
        /// last, where the result is stored. It returns the low byte first, for byte 2, then the
        /// high byte, for the end.
        /// </summary>
        static byte[] CalcCRC16(byte[] message)
        {
            UInt16 crc = 0;

            for (int i = 0; i < message.Length - 1; i++)
            {
                // Byte 2 is the source field, which carries the CRC low byte in this mode, so it
                // is left out.
                if (i == 2) // checksum field
                    continue;

                crc ^= (UInt16)(message[i] << 8);

                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x8000) != 0) // is first bit set?
                    {
                        crc = (UInt16)((crc << 1) ^ 0x1021);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }

            return new byte[]{ (byte)(crc & 0xFF), (byte)((crc >> 8) & 0xFF) };
        }

        public static bool Simple(ref byte[] message, bool verify = false)
        {
            // With verify set the frame is only checked; otherwise the checksum is written into it
            // and true is returned.
            if (verify)
                return message[message.Length - 1] == CalcSimple(message);

            message[message.Length - 1] = CalcSimple(message);
            return true;
        }

        public static bool CRC16(ref byte[] message, bool verify = false)
        {
            if (verify)
            {
                var checksum = CalcCRC16(message);
                // Both halves must match: the low byte at index 2 and the high byte at the end.
                return (checksum[0] == message[2] && checksum[1] == message[message.Length - 1]);
            }

            var tmp = CalcCRC16(message);
            message[2] = tmp[0];
            message[message.Length - 1] = tmp[1];
            return true;
        }

        /// <summary>
        /// Encrypts every byte after destination and length in place. It applies an XOR mask,
        /// reverses the bits of selected bytes, runs twelve rounds of chained bit shifts, then
        /// applies a second XOR. With at most 255 data bytes, size stays at most 258, within the
        /// 260-byte work buffer.
        /// </summary>
        public static void ccEncrypt(ref byte[] message)
        {
            byte[] tmp_message = new byte[256+4];
            int size = message.Length - 2;

            for (int i = 0; i < size; i++)
                tmp_message[i] = message[i + 2];

            byte mask = (byte)(~(16 * pin[0] + pin[4]));

            for (int i = 0; i < size; ++i)
                tmp_message[i] = (byte)(tmp_message[i] ^ mask);

            for (int i = 0; i < size; ++i)
            {
                // Bytes whose position modulo 4 selects a set bit of pin[3] are bit-reversed, so
                // 0b00000001 becomes 0b10000000.
                if ((pin[3] & (1 << ((i) % 4))) != 0)
                {
                    int flip = 0;
                    for (int j = 0; j < 8; ++j)
                    {
                        if ((tmp_message[i] & (1 << (j))) != 0)
                            flip += 128 >> (j);
                    }

                    tmp_message[i] = (byte)flip;
                }
            }
            // In each round the region shifts right by one bit as a chain. Each byte's low bit,
            // possibly flipped by a bit derived from pin[5], becomes the next byte's top bit. The
            // first byte's top bit is feedback built from the last byte's low bit and bits picked
            // through box.
            for (int i = 0; i < 12; ++i)
            {
                int next = (tmp_message[size - 1] & 1) != 0 ? 128 : 0;

                for (int j = 0; j < size; ++j)
                {
                    if ((tmp_message[j] & (1 << ((box[(pin[1] + j) % 10]))) ) != 0)
                        next ^= 128;
                }

                for (int j = 0; j < size; ++j)
                {
                    int newbit = (tmp_message[j] & 1) != 0 ? 128 : 0;

                    if ((((pin[5] ^ 99) & (1 << ((i + j) % 8)))) != 0)
                        newbit ^= 128;

                    tmp_message[j] = (byte)((tmp_message[j] >> 1) + next);

                    next = newbit;
                }
            }

            mask = (byte)((16 * pin[2] + pin[2]));

            for (int i = 0; i < size; ++i)
                tmp_message[i] = (byte)(tmp_message[i] ^ mask);

            for (int i = 0; i < size; ++i)
                message[i + 2] = tmp_message[i];
        }

        /// <summary>
        /// Undoes ccEncrypt in reverse order: the closing XOR, the twelve rounds run backward with
        /// left shifts, the bit reversals, then the opening XOR.
        /// </summary>
        public static void ccDecrypt(ref byte[] message)
        {
            byte[] tmp_message = new byte[256+4];
            int size = message.Length - 2;

            for (int i = 0; i < size; i++)
                tmp_message[i] = message[i + 2];

            byte mask = (byte)((16 * pin[2] + pin[2]));

            for (int i = 0; i < size; ++i)
                tmp_message[i] = (byte)(tmp_message[i] ^ mask);

            for (int i = 11; i >= 0; i--)
            {
                int next = (tmp_message[0] & 128) != 0 ? 1 : 0;

                for (int j = 0; j < size; j++)
                {
                    if ((tmp_message[j] & (1 << ((box[(pin[1] + j) % 10]) - 1))) != 0)
                        next ^= 1;
                }

                for (int j = size - 1; j >= 0; j--)
                {
                    int history = ((tmp_message[j] & 128) != 0 ? 1 : 0);

                    if ((((pin[5] ^ 99) & (1 << ((i + j - 1) % 8)))) != 0)
                        history ^= 1;

                    tmp_message[j] = (byte)((tmp_message[j] << 1) + next);
                    next = history;
                }
            }
            for (int i = 0; i < size; ++i)
            {
                if ((pin[3] & (1 << ((i) % 4))) != 0)
                {
                    int flip = 0;

                    for (int j = 0; j < 8; ++j)
                    {
                        if ((tmp_message[i] & (1 << (j))) != 0)
                            flip += 128 >> (j);
                    }

                    tmp_message[i] = (byte)flip;
                }
            }

            mask = (byte)(~(16 * pin[0] + pin[4]));

            for (int i = 0; i < size; ++i)
                tmp_message[i] = (byte)(tmp_message[i] ^ mask);

            for (int i = 0; i < size; i++)
                message[i + 2] = tmp_message[i];
        }
    }
}
