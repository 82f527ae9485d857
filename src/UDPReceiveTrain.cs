using UnityEngine;
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Receives UDP datagrams on a background thread and keeps only the newest one in data, decoded as
/// UTF-8. Readers see whatever packet arrived last.
/// </summary>
public class UDPReceiveTrain : MonoBehaviour
{
    public int port = 8080;
    public bool startReceiving = true;
    public bool printToConsole = false;
    public string data;

    private Thread receiveThread;
    private UdpClient client;

    void Start()
    {
        receiveThread = new Thread(new ThreadStart(ReceiveData));
        // A background thread does not keep the process alive on exit.
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }

    private void ReceiveData()
    {
        client = new UdpClient(port);
        while (startReceiving)
        {
            try
            {
                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                // Receive blocks until a packet arrives. The loop checks startReceiving only
                // between packets.
                byte[] dataByte = client.Receive(ref anyIP);

                data = Encoding.UTF8.GetString(dataByte);

                if (printToConsole) { print(data); }
            }
            catch (Exception err)
            {
                print(err.ToString());
            }
        }
    }

    void OnDestroy()
    {
        // Closing the socket makes a blocked Receive throw, which wakes the thread. The exception
        // is caught and logged. A thread that has not bound the port yet is aborted all the same.
        client?.Close();
        if (receiveThread != null && receiveThread.IsAlive)
        {
            receiveThread.Abort();
        }
    }
}
