/*
 * Owns one serial port at 9600 baud, 8N1, and performs one request-reply exchange at a time. _send
 * waits out a short gap after the previous exchange and writes the frame. It then skips the echo
 * of its own bytes and collects bytes until a complete reply arrives or a timeout ends the wait. A
 * lock serialises Connect, Dispose and _send across the two worker threads.
 */
using System;
using System.IO.Ports;
using System.Threading;


namespace MeldeNia
{
    public class ccTalkIo : IDisposable
    {
        public delegate byte[] send(byte[] message);

        /// <summary>
        /// The first byte may take up to 200 ms and each later byte must arrive within 50 ms; 200
        /// ms is also the pause kept before the next command.
        /// </summary>
        private const int SerialStartTimeout = 200;
        private const int SerialDataTimeout = 50;
        private readonly SerialPort port = new SerialPort();
        private readonly object portMutex = new object();
        private DateTime nextCommandTime = DateTime.MinValue;

        public ccTalkIo(string portName = null)
        {
            if (portName != null)
            {
                this.port.PortName = portName;
            }
            this.port.BaudRate = 9600;
            this.port.DataBits = 8;
            this.port.Parity = Parity.None;
            this.port.StopBits = StopBits.One;
            this.port.Handshake = Handshake.None;
            this.port.ReadBufferSize = 2048;
            this.port.WriteBufferSize = 2048;
        }

        public void Dispose()
        {
            lock (this.portMutex)
            {
                this.port.Dispose();
            }
        }

        /// <summary>
        /// Returns false when Open throws an IOException; other exceptions propagate, which in
        /// MainLoop ends the port search.
        /// </summary>
        public bool Connect(string portName = null)
        {
            lock (this.portMutex)
            {
                if (portName != null)
                {
                    this.port.PortName = portName;
                }

                try
                {
                    this.port.Open();
                }
                catch (System.IO.IOException)
                {
                    // sometimes the device is not ready yet (increase startup wait time if no longer working)
                    return false;
                }

                this.port.DiscardInBuffer();
                this.port.DiscardOutBuffer();
                return this.port.IsOpen;
            }
        }

        public byte[] _send(byte[] message)
        {
            // Enforces the gap set by the previous exchange; this wait happens outside the lock.
            while (System.DateTime.Now < nextCommandTime)
            {
                Thread.Sleep(10);
            }

            lock (this.portMutex)
            {
                // Stale bytes are dropped so the echo count below lines up with this request.
                this.port.DiscardInBuffer();
                this.port.Write(message, 0, message.Length);

                this.port.ReadTimeout = SerialStartTimeout;

                byte[] readBuffer = new byte[255];
                uint bufferIndex = 0;
                uint messageIndex = 0;

                while (true)
                {
                    try
                    {
                        byte tmpByte = (byte)this.port.ReadByte();
                        this.port.ReadTimeout = SerialDataTimeout;

                        // The first message.Length bytes read are the echo of the request and are
                        // skipped.
                        if (messageIndex < message.Length)
                        {
                            messageIndex++;
                            continue;
                        }

                        readBuffer[bufferIndex++] = tmpByte;

                        // A reply is complete at its length field plus 5 bytes, so a data length
                        // of 2 means 7 bytes; reaching 255 bytes also stops reading so the buffer
                        // cannot overflow.
                        if (bufferIndex >= 5 && (bufferIndex >= 255 || readBuffer[1] + 5 == bufferIndex))
                        {
                            nextCommandTime = DateTime.Now.AddMilliseconds(SerialStartTimeout);

                            // The reply must be addressed to the host (1) and have exactly the
                            // expected size; anything else returns null.
                            if (readBuffer[0] != 1 || readBuffer[1] + 5 != bufferIndex)
                            {
                                return null;
                            }
                            else
                            {
                                byte[] ret = new byte[readBuffer[1] + 5];
                                Array.Copy(readBuffer, 0, ret, 0, readBuffer[1] + 5);

                                return ret;
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                        // A timeout, including no reply at all, returns null, which is how
                        // SearchForDevice detects an absent device.
                        nextCommandTime = DateTime.Now.AddMilliseconds(SerialStartTimeout);
                        return null;
                    }
                }
            }
        }
    }
}
