// Stand-in for uPLibrary.Networking.M2Mqtt.Messages.MqttMsgPublishEventArgs (M2Mqtt): one received message.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        /// <summary>
        /// No dupFlag argument or DupFlag property here, unlike M2Mqtt.
        /// </summary>
        public MqttMsgPublishEventArgs(string topic, byte[] message, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; private set; }

        public byte[] Message { get; private set; }

        public byte QosLevel { get; private set; }

        public bool Retain { get; private set; }
    }
}
