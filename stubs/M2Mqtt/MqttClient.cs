// Stand-in for uPLibrary.Networking.M2Mqtt.MqttClient (M2Mqtt, the project's fork with MyConnectReceived), over MQTTnet.
using System;
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Adapter;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        public delegate void MyConnectEventHandler();

        private readonly IMqttClient client;
        private readonly string host;
        private readonly int port;
        private readonly bool secure;
        private ushort messageId;

        /// <summary>
        /// caCert is ignored here, unlike M2Mqtt, which uses it to check the broker's certificate
        /// when connecting securely.
        /// </summary>
        public MqttClient(IPAddress brokerIpAddress, int brokerPort, bool secure, X509Certificate caCert)
        {
            host = brokerIpAddress.ToString();
            port = brokerPort;
            this.secure = secure;
            client = new MqttClientFactory().CreateMqttClient();
            client.ApplicationMessageReceivedAsync += OnMessage;
        }

        public event MyConnectEventHandler MyConnectReceived;

        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        public bool IsConnected
        {
            get { return client.IsConnected; }
        }

        // Returns the CONNACK code as M2Mqtt does (0 = accepted); a broker that can't be reached throws.
        public byte Connect(string clientId, string username, string password)
        {
            MqttClientOptions options = new MqttClientOptionsBuilder()
                .WithTcpServer(host, port)
                .WithTlsOptions(o => o.UseTls(secure))
                .WithProtocolVersion(MqttProtocolVersion.V311)
                .WithClientId(clientId)
                .WithCredentials(username, password)
                .WithCleanSession(true)
                .Build();
            MqttClientConnectResult result;
            try
            {
                result = client.ConnectAsync(options).GetAwaiter().GetResult();
            }
            catch (MqttConnectingFailedException e)
            {
                Console.Error.WriteLine("MQTT connect refused: " + e.Message);
                return 3;
            }
            if (result.ResultCode != MqttClientConnectResultCode.Success)
            {
                return ReturnCode(result.ResultCode);
            }
            MyConnectReceived?.Invoke();
            return 0;
        }

        private static byte ReturnCode(MqttClientConnectResultCode code)
        {
            switch (code)
            {
                case MqttClientConnectResultCode.Success: return 0;
                case MqttClientConnectResultCode.UnsupportedProtocolVersion: return 1;
                case MqttClientConnectResultCode.ClientIdentifierNotValid: return 2;
                case MqttClientConnectResultCode.BadUserNameOrPassword: return 4;
                case MqttClientConnectResultCode.NotAuthorized: return 5;
                default: return 3;
            }
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            MqttClientSubscribeOptionsBuilder builder = new MqttClientSubscribeOptionsBuilder();
            for (int i = 0; i < topics.Length; i++)
            {
                builder.WithTopicFilter(topics[i], (MqttQualityOfServiceLevel)qosLevels[Math.Min(i, qosLevels.Length - 1)]);
            }
            client.SubscribeAsync(builder.Build()).GetAwaiter().GetResult();
            // Returns a count kept by this object rather than the id of the SUBSCRIBE packet
            // actually sent, which M2Mqtt returns.
            return ++messageId;
        }

        public void Disconnect()
        {
            if (client.IsConnected)
            {
                client.DisconnectAsync().GetAwaiter().GetResult();
            }
            client.Dispose();
        }

        // Raised on the client's own receiving thread, as M2Mqtt raises it.
        private Task OnMessage(MqttApplicationMessageReceivedEventArgs e)
        {
            MqttApplicationMessage message = e.ApplicationMessage;
            MqttMsgPublishEventArgs args = new MqttMsgPublishEventArgs(message.Topic, message.Payload.ToArray(),
                (byte)message.QualityOfServiceLevel, message.Retain);
            try
            {
                MqttMsgPublishReceived?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("MqttMsgPublishReceived handler failed: " + ex);
            }
            return Task.CompletedTask;
        }
    }
}
