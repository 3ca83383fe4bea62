using System.Buffers.Binary;
using System.Net.Sockets;

namespace Models.Messages
{
    /// <summary>
    /// A message: its id and its content bytes. A message to send is built from its fields, a received one from its
    /// content; Write is the one place that writes its fields.
    /// </summary>
    public abstract class Message
    {
        public ushort Id { get; }

        protected Message(Enum id)
        {
            Id = Convert.ToUInt16(id);
        }

        public byte[] Content
        {
            get
            {
                var stream = new MemoryStream();
                using (var writer = new BinaryWriter(stream))
                    Write(writer);
                return stream.ToArray();
            }
        }

        protected abstract void Write(BinaryWriter writer);

        protected static BinaryReader Read(byte[] content) => new(new MemoryStream(content));
    }

    /// <summary>
    /// Reads and writes framed messages on a socket. A frame is a ushort id, an int content length, then the content.
    /// </summary>
    public abstract class MessageHandler
    {
        /// <summary>
        /// Hands each message to ParseMessage until the peer closes the connection, then returns; socket errors
        /// propagate.
        /// </summary>
        public void ReadMessage(Socket socket)
        {
            var header = new byte[6];
            while (Receive(socket, header))
            {
                var content = new byte[BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(2))];
                if (!Receive(socket, content)) return;
                ParseMessage(BinaryPrimitives.ReadUInt16LittleEndian(header), content);
            }
        }

        /// <summary>Writes one whole frame in one send.</summary>
        public void SendMessage(Socket socket, Message message)
        {
            var content = message.Content;
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(message.Id);
                writer.Write(content.Length);
                writer.Write(content);
            }
            socket.Send(stream.ToArray());
        }

        protected abstract void ParseMessage(ushort id, byte[] content);

        /// <summary>False when the peer closed the connection before the buffer was full.</summary>
        private static bool Receive(Socket socket, byte[] buffer)
        {
            for (var read = 0; read < buffer.Length;)
            {
                var count = socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                if (count == 0) return false;
                read += count;
            }
            return true;
        }
    }
}
