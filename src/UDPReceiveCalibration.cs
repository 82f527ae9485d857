using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System;
using System.Linq;
using UnityEngine;


public class UDPReceiveCalibration : MonoBehaviour
{
    // receiving Thread
    Thread receiveThread;

    // udpclient object
    UdpClient client;

    public int port = 8080; // define > init

    public bool startReceiving = true;
    public bool printToConsole = false;
    public string data; //public just to see which data is sent in the console


    // Start is called before the first frame update
    void Start()
    {
        receiveThread = new Thread(new ThreadStart(ReceiveData));
        // Background thread, so it does not keep the process alive on exit.
        receiveThread.IsBackground = true;
        receiveThread.Start();

    }
    private void ReceiveData()
    {
        // Binds the port from the thread; a bind failure ends the thread without a message.
        client = new UdpClient(port);
        while (startReceiving)
        {
            try
            {
                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                byte[] dataByte = client.Receive(ref anyIP);
                // Only the latest packet is kept; the main thread reads this field without locking
                // and may miss packets.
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
        // Closing unblocks Receive, and the loop then logs the exception and keeps retrying until
        // aborted; a thread that has not bound the port yet is aborted all the same.
        client?.Close();

        if (receiveThread != null && receiveThread.IsAlive)
        {
            receiveThread.Abort();
        }
    }
}
