// Engine stand-in (not Unity's code): an ICMP echo to an address, sent for real; isDone only once
// a reply has come (an address that never answers keeps it false).
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        readonly Task<System.Net.NetworkInformation.PingReply> m_task;
        readonly int m_startFrame = Time.frameCount;

        public Ping(string address)
        {
            this.address = address;
            m_task = new System.Net.NetworkInformation.Ping().SendPingAsync(address, 5000);
        }

        public string address { get; }

        bool replied
        {
            get { return m_task.Status == TaskStatus.RanToCompletion && m_task.Result.Status == System.Net.NetworkInformation.IPStatus.Success; }
        }

        public bool isDone { get { return replied && Time.frameCount > m_startFrame; } }

        /// <summary>The round trip in milliseconds; -1 until done.</summary>
        public int time { get { return isDone ? (int)m_task.Result.RoundtripTime : -1; } }
    }
}
