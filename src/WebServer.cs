/*
 * Bridges an MQTT broker into the Unity scene. Connect builds a client for the configured host and
 * port, and once the connect event reports success it subscribes the configured topics. Incoming
 * publishes are queued, then drained in Update on the main thread, where each payload is parsed as
 * JSON and either passed to CommandManager or written as a real-time value on the matching
 * Placement. Topics should be set before Connect, and disabling the component disconnects.
 */
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using UnityEngine;
using System.Net;
using System;
using System.Text;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class WebServer : MonoBehaviour
    {
        /// <summary>
        /// Awake assigns this, so the WebServer that awakened last is the one other scripts reach.
        /// </summary>
        public static WebServer Instance { get;private set; }

        private string host = "192.168.1.51";
        public string Host
        {
            get { return host; }
            set { host = value; }
        }

        private int port = 1883;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }


        private MqttClient client;
        // messages come on the client's receiving thread; the scene takes them in Update
        private Queue<MqttMsgPublishEventArgs> received = new Queue<MqttMsgPublishEventArgs>();


        private bool simulated;
        public bool Simulated
        {
            get { return simulated; }
            set { simulated = value; }
        }

        private string[] topics;

        public string[] Topics
        {
            get { return topics; }
            set { topics = value; }
        }

        void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start () 
        {
    	
        }

        void Update()
        {
            // The lock is held for the whole drain, so the receive handler blocks rather than
            // enqueueing mid-loop, and every message is dispatched on the Unity main thread where
            // scene objects may be touched.
            lock (received)
            {
                while (received.Count > 0)
                    OnPublishReceived(client, received.Dequeue());
            }
        }

        public void Connect()
        {
            // With no host, no client is created and the connection step is skipped.
            if (string.IsNullOrEmpty(host))
                return;

            // IPAddress.Parse needs a literal IP address; a host name throws a FormatException.
            client = new MqttClient(IPAddress.Parse(host), port, false, null);
            client.MyConnectReceived += OnConnectedReceived;
            client.MqttMsgPublishReceived += (sender, e) => { lock (received) received.Enqueue(e); };
            // A fresh GUID per connection gives each client its own broker identity, so instances
            // do not share a client id.
            string clientName = Guid.NewGuid().ToString();
            client.Connect(clientName,"YOUR_MQTT_USER", "YOUR_MQTT_PASSWORD");
            Debug.Log("MQTT Server Connected......");
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Disconnect();
                client = null;
            }
        }

        void OnConnectedReceived()
        {
            // Subscription happens only when the client reports it is connected.
            if (!client.IsConnected)
                return;

            Debug.Log("MQTT Server Connected!");
            if (topics.Length > 0)
            {
                // One QoS byte per topic, all set to 2; three topics give {2, 2, 2}.
                byte[] qosLevels = new byte[topics.Length];
                for (int i = 0; i < qosLevels.Length; i++)
                    qosLevels[i] = 2;
                client.Subscribe(topics, qosLevels);
            }
        }

        void OnPublishReceived(object sender,MqttMsgPublishEventArgs e)
        {
            // The payload is read as UTF-8 JSON carrying "type", "data" and "objectid", or "cmd".
            string str = Encoding.UTF8.GetString(e.Message);
            Debug.Log("Received Server Info! ");
            JsonData jd = JsonMapper.ToObject(str);
            if (jd.ContainsKey("type"))
            {
                JsonData type_jd = jd["type"];
                JsonData data_jd = jd["data"];
                string type = type_jd.ToString();
                // Data for this type goes to CommandManager, as raw JSON text when it is a string
                // or as the parsed node otherwise.
                if (type == "动作")
                {
                    if (data_jd.IsString)
                    {
                        CommandManager.Instance.RunJson(data_jd.ToString());
                    }
                    else
                    {
                        CommandManager.Instance.RunJson(data_jd);
                    }
                }
                else if (type == "告警")
                {
                    // A missing object or one that is not a Placement is skipped without error.
                    string id = jd["objectid"].ToString();
                    BaseObject obj = UserObjectManager.Instance.FindObject(id);
                    Placement placement = obj as Placement;
                    if (placement)
                    {
                        MonitorData transform = placement.GetOrCreateMonitorData();
                        transform.RealTimeData["告警"] = data_jd.ToString();
                    }
                }
                else
                {
                    string id = jd["objectid"].ToString();
                    BaseObject obj = UserObjectManager.Instance.FindObject(id);
                    Placement placement = obj as Placement;
                    if (placement)
                    {
                        MonitorData transform = placement.GetOrCreateMonitorData();
                        // The type itself is the key, so {"type":"temp","objectid":"A1","data":25}
                        // sets RealTimeData["temp"] to "25".
                        transform.RealTimeData[type] = data_jd.ToString();
                    }
                }
            }

            // This check is separate from the type check, so a message carrying both keys runs
            // both paths.
            if (jd.ContainsKey("cmd"))
            {
                CommandManager.Instance.RunJson(jd);
            }
        }

        void OnDisable()
        {
            // Nothing here reconnects when the component is enabled again, so Connect has to be
            // called again.
            Disconnect();
        }
    }
}
