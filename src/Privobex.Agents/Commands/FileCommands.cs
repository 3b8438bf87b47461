using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Privobex.Agents.Commands
{
    /// <summary>
    /// Opens a file on the agent (kept in <see cref="RemoteFileHost"/>); answers its id and length.
    /// </summary>
    [AgentCommand(101)]
    public sealed class FileOpenCommand : AgentCommand<Tuple<Guid, long>>
    {
        public string FileName { get; set; }
        public FileMode FileMode { get; set; }
        public FileAccess FileAccess { get; set; }
        public FileShare FileShare { get; set; }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(this.FileName);
            writer.Write((int)this.FileMode);
            writer.Write((int)this.FileAccess);
            writer.Write((int)this.FileShare);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            this.FileName = reader.ReadString();
            this.FileMode = (FileMode)reader.ReadInt32();
            this.FileAccess = (FileAccess)reader.ReadInt32();
            this.FileShare = (FileShare)reader.ReadInt32();
        }
        public override Task<object> ExecuteAsync() => Task.FromResult<object>(RemoteFileHost.OpenFile(this.FileName, this.FileMode, this.FileAccess, this.FileShare));
        public override void SerializeResponse(Stream stream, object response)
        {
            var result = (Tuple<Guid, long>)response;
            var writer = new BinaryWriter(stream);
            writer.Write(result.Item1.ToByteArray());
            writer.Write(result.Item2);
        }
        public override Tuple<Guid, long> DeserializeResponse(Stream stream)
        {
            var reader = new BinaryReader(stream);
            return Tuple.Create(new Guid(reader.ReadBytes(16)), reader.ReadInt64());
        }
    }

    /// <summary>
    /// Reads up to <see cref="Length"/> bytes at <see cref="Offset"/> of an open file; fewer at its end.
    /// </summary>
    [AgentCommand(102)]
    public sealed class FileReadCommand : AgentCommand<byte[]>
    {
        public Guid FileId { get; set; }
        public long Offset { get; set; }
        public int Length { get; set; }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(this.FileId.ToByteArray());
            writer.Write(this.Offset);
            writer.Write(this.Length);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream);
            this.FileId = new Guid(reader.ReadBytes(16));
            this.Offset = reader.ReadInt64();
            this.Length = reader.ReadInt32();
        }
        public override Task<object> ExecuteAsync() => Task.FromResult<object>(RemoteFileHost.ReadFile(this.FileId, this.Offset, this.Length));
        public override void SerializeResponse(Stream stream, object response)
        {
            var data = (byte[])response;
            stream.Write(data, 0, data.Length);
        }
        public override byte[] DeserializeResponse(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            return data.ToArray();
        }
    }

    /// <summary>
    /// Writes <see cref="Data"/> at <see cref="Offset"/> of an open file.
    /// </summary>
    [AgentCommand(103)]
    public sealed class FileWriteCommand : AgentCommand
    {
        public Guid FileId { get; set; }
        public long Offset { get; set; }
        public byte[] Data { get; set; }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(this.FileId.ToByteArray());
            writer.Write(this.Offset);
            writer.Write(this.Data.Length);
            writer.Write(this.Data);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream);
            this.FileId = new Guid(reader.ReadBytes(16));
            this.Offset = reader.ReadInt64();
            this.Data = reader.ReadBytes(reader.ReadInt32());
        }
        public override Task<object> ExecuteAsync()
        {
            RemoteFileHost.WriteFile(this.FileId, this.Offset, this.Data);
            return Task.FromResult<object>(null);
        }
    }

    /// <summary>
    /// Sets the length of an open file.
    /// </summary>
    [AgentCommand(104)]
    public sealed class FileSetLengthCommand : AgentCommand
    {
        public Guid FileId { get; set; }
        public long Length { get; set; }

        public override void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(this.FileId.ToByteArray());
            writer.Write(this.Length);
        }
        public override void Deserialize(Stream stream)
        {
            var reader = new BinaryReader(stream);
            this.FileId = new Guid(reader.ReadBytes(16));
            this.Length = reader.ReadInt64();
        }
        public override Task<object> ExecuteAsync()
        {
            RemoteFileHost.SetFileLength(this.FileId, this.Length);
            return Task.FromResult<object>(null);
        }
    }

    /// <summary>
    /// Closes an open file.
    /// </summary>
    [AgentCommand(105)]
    public sealed class FileCloseCommand : AgentCommand
    {
        public Guid FileId { get; set; }

        public override void Serialize(Stream stream) => stream.Write(this.FileId.ToByteArray(), 0, 16);
        public override void Deserialize(Stream stream) => this.FileId = new Guid(new BinaryReader(stream).ReadBytes(16));
        public override Task<object> ExecuteAsync()
        {
            RemoteFileHost.CloseFile(this.FileId);
            return Task.FromResult<object>(null);
        }
    }
}
