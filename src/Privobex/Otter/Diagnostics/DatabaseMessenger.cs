/*
 * Writes diagnostic messages at or above a minimum level into the database log. When the message's
 * context data carries them, it also stores the job, server and environment details.
 */
using System.Text;
using Inedo.Diagnostics;
using Privobex.Otter.Data;

namespace Privobex.Otter.Diagnostics
{
    public sealed class DatabaseMessenger : IMessenger
    {
        private readonly MessageLevel? minimumLevelToLog;

        public DatabaseMessenger()
        {
            this.minimumLevelToLog = null;
        }
        public DatabaseMessenger(MessageLevel minimumLevelToLog)
        {
            this.minimumLevelToLog = minimumLevelToLog;
        }

        public MessageLevel MinimumLevelToLog
        {
            get
            {
                // A level passed to the constructor wins. Otherwise the configured level is read
                // again on every call, and Warning is used if reading it throws.
                if (this.minimumLevelToLog != null)
                {
                    return this.minimumLevelToLog.Value;
                }
                else
                {
                    try
                    {
                        return (MessageLevel)OtterConfig.Diagnostics.MinimumLogLevel;
                    }
                    catch
                    {
                        return MessageLevel.Warning;
                    }
                }
            }
        }

        void IMessenger.Message(IMessage message)
        {
            if (message.Level < this.MinimumLevelToLog)
                return;

            try
            {
                // Context data of any other type gives null IDs and no header notification.
                var context = message.ContextData as IOtterLogContext;
                // Empty categories and details are stored as null, and details go in as UTF-8
                // bytes. Any failure of the insert is swallowed, so a logging fault never reaches
                // the code that logged.
                DB.LogMessages_AddMessage(
                    Message_Text: message.Message,
                    Message_Level: (int)message.Level,
                    Category_Name: AH.NullIf(message.Category, string.Empty),
                    Details_Bytes: !string.IsNullOrEmpty(message.Details) ? PrivobexLib.UTF8Encoding.GetBytes(message.Details) : null,
                    ShowNotification_Indicator: context?.ShowHeaderNotification == true,
                    Job_Id: context?.JobId,
                    Server_Id: context?.ServerId,
                    Environment_Id: context?.EnvironmentId
                );
            }
            catch { }
        }
        void IMessenger.Initialize()
        {
        }
        void IMessenger.Terminate()
        {
        }
    }
}
