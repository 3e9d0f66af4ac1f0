/*
 * Runs a Windows named-pipe server that accepts any number of clients, each served by its own
 * thread. Each thread reads framed messages and raises MessageReceived with the client's id and
 * the full message. A listener thread loops, creating a pipe instance and blocking until a client
 * connects; connected clients sit in a shared list that every access locks. Incoming messages are
 * recognized by the preamble and length that PipeHelper.CreateHeader writes, while outgoing data
 * is written as given. PipeName must be set before Start, and Start must precede Stop.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Threading;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace Structure {
  public class PipeServer {
    /// <summary>
    /// Win32 open-mode flags for inbound plus outbound access and for overlapped I/O, which the
    /// asynchronous FileStream opened on the handle requires.
    /// </summary>
    private const uint Duplex = (0x00000001 | 0x00000002);
    private const uint FileFlagOverlapped = 0x40000000;
    private const int BufferSize = 4096;

    public PipeServer() {
      _clients = new List<Client>();
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern SafeFileHandle CreateNamedPipe(
      string pipeName,
      uint dwOpenMode,
      uint dwPipeMode,
      uint nMaxInstances,
      uint nOutBufferSize,
      uint nInBufferSize,
      uint nDefaultTimeOut,
      IntPtr lpSecurityAttributes);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern int ConnectNamedPipe(
      SafeFileHandle hNamedPipe,
      IntPtr lpOverlapped);

    /// <summary>
    /// One connected client: its pipe handle, the stream wrapping it, and a generated id.
    /// MessageReceived reports this id, and the targeted SendMessage overloads match against it.
    /// </summary>
    internal class Client {
      public SafeFileHandle handle;
      public FileStream stream;
      public string Guid;
    }

    private List<Client> _clients;

    public string PipeName {
      get { return _pipeName; }
      // Changing the name while running is refused, because the listener passes _pipeName to every
      // new pipe instance and Stop connects to it.
      set {
        if (this.Running)
          throw new System.InvalidOperationException("Do not change the pipe name while the server is running!");
        else
          _pipeName = value;
      }
    }

    private Thread _listenThread;

    private string _pipeName;
    private bool _stop;
    public bool Running { get; private set; }

    public void Start() {
      this._stop = false;
      this._listenThread = new Thread(new ThreadStart(ListenForClients));
      this._listenThread.Start();
      this.Running = true;
    }

    /// <summary>
    /// The listener thread blocks in ConnectNamedPipe and checks _stop only between connections, so
    /// a throwaway connection is needed to wake it. Closing each client's stream afterwards makes
    /// that reader thread's next read fail, which ends the thread through its catch.
    /// </summary>
    public void Stop() {
      if (!this.Running)
        return;

      this._stop = true;
      //create a new connection just to let the thread terminate.
      PipeClient pipeClient = new PipeClient {
        PipeName = this._pipeName
      };
      pipeClient.Connect();
      pipeClient.Disconnect();
      lock (_clients) {
        foreach (Client client in _clients) {
          client.stream.Close();
          client.handle.Close();
        }
      }
      this._clients = new List<Client>();
      this.Running = false;
    }

    private void ListenForClients() {
      while (!_stop) {
        // Pipe mode 0 selects byte mode with blocking waits, and 255 is the Win32 value for
        // unlimited instances, so each client gets a fresh instance. The name is passed unchanged,
        // so it must be a full pipe path.
        SafeFileHandle clientHandler = CreateNamedPipe(
          _pipeName,
          Duplex | FileFlagOverlapped,
          0,
          255,
          BufferSize,
          BufferSize,
          0,
          IntPtr.Zero);

        // An invalid handle ends the listener thread, and no further clients are accepted.
        if (clientHandler.IsInvalid)
          return;

        int success = ConnectNamedPipe(clientHandler, IntPtr.Zero);

        // A zero result means the connect failed, so the loop starts over with a new instance.
        if (success == 0)
          continue;

        Client client = new Client {
          handle = clientHandler,
          stream = new FileStream(clientHandler, FileAccess.ReadWrite, BufferSize, true),
          Guid = System.Guid.NewGuid().ToString()
        };

        lock (_clients) {
          _clients.Add(client);
        }
        Thread thread = new Thread(Read);
        thread.Start(client);
      }
    }

    #region Delegates
    public delegate void MessageReceivedHandler(string clientGuid, byte[] message);
    public event MessageReceivedHandler MessageReceived;
    #endregion

    /// <summary>
    /// Runs on one thread per client. Any failure, such as end of stream, a closed stream or a
    /// length under 48, leaves the loop through the catch; the client is then closed and removed
    /// from the list.
    /// </summary>
    private void Read(object clientObj) {
      Client client = (Client)clientObj;
      while (true) {
        byte[] message;
        try {
          BinaryReader reader = new BinaryReader(client.stream);

          bool startTagFound = false;
          // Reads 4-byte words until three 0x55555555 words are followed by 0xffffffff. Any
          // mismatch restarts the match at the next word, so bytes before a preamble are skipped.
          while (!startTagFound) {
            if (reader.ReadInt32() == unchecked((int)0x55555555)) {
              if (reader.ReadInt32() == unchecked((int)0x55555555)) {
                if (reader.ReadInt32() == unchecked((int)0x55555555)) {
                  if (reader.ReadInt32() == unchecked((int)0xffffffff)) {
                    startTagFound = true;
                  }
                }
              }
            }
          }

          int length = reader.ReadInt32();
          // The length counts the whole message, including its 48-byte header, so a smaller value
          // cannot hold a header.
          if (length < 48)
            throw new InvalidDataException("Invalid message length.");
          // The preamble and length field (20 bytes) are already consumed, so length - 20 bytes
          // remain. For a length of 100, 80 bytes are read and copied to offsets 20–99.
          byte[] body = ReadBody(reader, length - 20);
          // The message is rebuilt with the preamble and length in front, so handlers receive the
          // layout that GetHeader and GetParts expect.
          message = new byte[length];
          message[0] = 0x55;
          message[1] = 0x55;
          message[2] = 0x55;
          message[3] = 0x55;
          message[4] = 0x55;
          message[5] = 0x55;
          message[6] = 0x55;
          message[7] = 0x55;
          message[8] = 0x55;
          message[9] = 0x55;
          message[10] = 0x55;
          message[11] = 0x55;
          message[12] = 0xff;
          message[13] = 0xff;
          message[14] = 0xff;
          message[15] = 0xff;

          BitConverter.GetBytes(length).CopyTo(message, 16); //Message Length
          body.CopyTo(message, 20);
        } catch {
          break;
        }
        // The event is raised outside the try, so an exception from a handler is not caught here.
        if (this.MessageReceived != null) {
          this.MessageReceived(client.Guid, message);
        }
      }
      client.stream.Close();
      client.handle.Close();
      lock (_clients) {
        _clients.Remove(client);
      }
    }

    /// <summary>
    /// Loops because a single Read may return fewer bytes than requested. A zero read means the
    /// pipe closed mid-message and throws, and Read's catch turns that into a disconnect.
    /// </summary>
    private static byte[] ReadBody(BinaryReader reader, int count) {
      using (MemoryStream buffer = new MemoryStream()) {
        byte[] chunk = new byte[BufferSize];
        int remaining = count;
        while (remaining > 0) {
          int read = reader.Read(chunk, 0, Math.Min(chunk.Length, remaining));
          if (read == 0)
            throw new EndOfStreamException();
          buffer.Write(chunk, 0, read);
          remaining -= read;
        }
        return buffer.ToArray();
      }
    }

    /// <summary>
    /// Writes the text to every client as raw UTF-16 bytes, with no header or length, while holding
    /// the list lock.
    /// </summary>
    public void SendMessage(string message) {
      lock (_clients) {
        byte[] messageBytes = new UnicodeEncoding().GetBytes(message);
        foreach (Client client in _clients) {
          client.stream.Write(messageBytes, 0, messageBytes.Length);
          client.stream.Flush();
        }
      }
    }

    /// <summary>
    /// Writes the bytes unchanged to every client; a write error propagates to the caller and skips
    /// the remaining clients.
    /// </summary>
    public void SendMessage(byte[] message) {
      lock (_clients) {
        byte[] messageBytes = message;
        foreach (Client client in _clients) {
          client.stream.Write(messageBytes, 0, messageBytes.Length);
          client.stream.Flush();
        }
      }
    }

    /// <summary>
    /// Sends only to the first client whose id matches; an unknown id sends nothing.
    /// </summary>
    public void SendMessage(string message, string clientGuid) {
      lock (_clients) {
        byte[] messageBytes = new UnicodeEncoding().GetBytes(message);
        foreach (Client client in _clients) {
          if (client.Guid == clientGuid) {
            client.stream.Write(messageBytes, 0, messageBytes.Length);
            client.stream.Flush();
            return;
          }
        }
      }
    }

    public void SendMessage(byte[] message, string clientGuid) {
      lock (_clients) {
        byte[] messageBytes = message;
        foreach (Client client in _clients) {
          if (client.Guid == clientGuid) {
            client.stream.Write(messageBytes, 0, messageBytes.Length);
            client.stream.Flush();
            return;
          }
        }
      }
    }
  }
}
