using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;

namespace Privobex.Agents.Commands
{
    /// <summary>
    /// Runs a method on the agent (<see cref="IRemoteMethodExecuter"/>); the method, its target
    /// and arguments travel binary formatted, and so does the value it returns.
    /// </summary>
    [AgentCommand(106)]
    public sealed class InvokeMethodCommand : AgentCommand<object>
    {
        public MethodBase Method { get; set; }
        public object Instance { get; set; }
        public object[] Parameters { get; set; }

        public override void Serialize(Stream stream) => new BinaryFormatter().Serialize(stream, new object[] { this.Method, this.Instance, this.Parameters });
        public override void Deserialize(Stream stream)
        {
            var data = (object[])new BinaryFormatter().Deserialize(stream);
            this.Method = (MethodBase)data[0];
            this.Instance = data[1];
            this.Parameters = (object[])data[2];
        }
        public override Task<object> ExecuteAsync()
        {
            try
            {
                return Task.FromResult(this.Method.Invoke(this.Instance, this.Parameters));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
        public override void SerializeResponse(Stream stream, object response)
        {
            stream.WriteByte(response == null ? (byte)0 : (byte)1);
            if (response != null)
                new BinaryFormatter().Serialize(stream, response);
        }
        public override object DeserializeResponse(Stream stream) => stream.ReadByte() == 1 ? new BinaryFormatter().Deserialize(stream) : null;
    }
}
