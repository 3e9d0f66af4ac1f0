/*
 * Connects to an existing named pipe and reads framed binary messages on a background thread,
 * raising MessageReceived for each. Read scans for a 16-byte marker, reads a 4-byte total size and
 * the payload, then rebuilds the whole frame. A malformed frame, end of stream or any error ends
 * reading and closes the stream and handle. Sending writes raw bytes with no framing.
 */
using System;
using System.Threading;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Structure
{

    public class PipeClient
    {
        public delegate void MessageReceivedHandler(byte[] message);
        public event MessageReceivedHandler MessageReceived;
        /// <summary>
        /// Set true by a successful Connect and false by Disconnect, a failed Connect or the end of
        /// Read; PipeName can only change while false.
        /// </summary>
        public bool Connected { get; private set; }

        const uint GENERIC_READ = (0x80000000);
        const uint GENERIC_WRITE = (0x40000000);
        const uint OPEN_EXISTING = 3;
        const uint FILE_FLAG_OVERLAPPED = (0x40000000);
        const int BUFFER_SIZE = 4096;

        SafeFileHandle _handle;
        string _pipeName;
        public string PipeName
        {
            set
            {
                if (!Connected)
                    _pipeName = value;
                else
                    throw new InvalidOperationException("Do not change the pipe name while connected to a server.");
            }
            get {return _pipeName;}
        }

        Thread _readThread;
        FileStream _stream;

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern SafeFileHandle CreateFile(string pipeName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplate
            );

        public void Connect()
        {
            // OPEN_EXISTING fails unless the pipe already exists; share mode 0 opens it unshared,
            // and the overlapped flag matches the asynchronous FileStream below.
            _handle = CreateFile(_pipeName, GENERIC_READ | GENERIC_WRITE, 0, System.IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_OVERLAPPED, System.IntPtr.Zero );
            if(!_handle.IsInvalid)
            {
                _stream = new FileStream(_handle, FileAccess.ReadWrite, BUFFER_SIZE, true);
                Connected = true;
                _readThread = new Thread(Read);
                _readThread.Start();
            }
            else
            {
                Connected = false;
            }
        }

        public void Disconnect()
        {
            Connected = false;
            _readThread.Abort();
            _stream.Close();
            _handle.Close();
        }

        public void Read()
        {
            while (true)
            {
                byte[] message;
                try
                {
                    BinaryReader sr = new BinaryReader(_stream);
                    bool found = false;
                    while (!found)
                    {
                        // The && stops at the first mismatching Int32, and scanning continues
                        // until all four values match in sequence.
                        if (sr.ReadInt32() == 1431655765 &&
                            sr.ReadInt32() == 1431655765 &&
                            sr.ReadInt32() == 1431655765 &&
                            sr.ReadInt32() == -1)
                        {
                            found = true;
                        }
                    }

                    // size counts the whole frame, including the 16 marker bytes and these 4 size
                    // bytes, so values under 20 end reading. Example: size 100 gives an 80-byte
                    // payload and a 100-byte message.
                    int size = sr.ReadInt32();
                    if (size < 20)
                        break;

                    byte[] payload = ReadPayload(sr, size - 20);
                    // A short payload means the stream ended mid-frame.
                    if (payload.Length != size - 20)
                        break;

                    message = new byte[size];
                    // Subscribers get the full frame: the 16 header bytes the scan matched, the
                    // size at offset 16 and the payload at offset 20.
                    message[0] = 85;
                    message[1] = 85;
                    message[2] = 85;
                    message[3] = 85;
                    message[4] = 85;
                    message[5] = 85;
                    message[6] = 85;
                    message[7] = 85;
                    message[8] = 85;
                    message[9] = 85;
                    message[10] = 85;
                    message[11] = 85;
                    message[12] = 255;
                    message[13] = 255;
                    message[14] = 255;
                    message[15] = 255;
                    BitConverter.GetBytes(size).CopyTo(message, 16);
                    payload.CopyTo(message, 20);

                }
                catch  //Read could fail because the pipe is at capacity or broken
                {
                    break;
                }

                // Raised on the read thread, not on the caller's thread.
                if (MessageReceived != null)
                    MessageReceived(message);
            }

            Connected = false;
            _stream.Close();
            _handle.Close();
        }

        /// <summary>
        /// Reads in chunks of at most BUFFER_SIZE and stops early when a read returns 0; count
        /// 10000 reads 4096, 4096 and 1808.
        /// </summary>
        private static byte[] ReadPayload(BinaryReader reader, int count)
        {
            using (MemoryStream payload = new MemoryStream())
            {
                byte[] buffer = new byte[BUFFER_SIZE];
                int remaining = count;
                while (remaining > 0)
                {
                    int read = reader.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                    if (read == 0)
                        break;
                    payload.Write(buffer, 0, read);
                    remaining -= read;
                }
                return payload.ToArray();
            }
        }

        public void SendMessage(string message)
        {
            // Encodes as UTF-16 little-endian without a byte order mark; no marker or size header
            // is added.
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] data = encoding.GetBytes(message);
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }

        public void SendMessage(byte[] message)
        {
            byte[] data = message;
            _stream.Write(data, 0, data.Length);
            _stream.Flush();
        }
    }
}
