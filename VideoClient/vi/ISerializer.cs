/*
 * Serialize and Deserialize take no stream, so each implementation decides where the data goes.
 */
using System.Net.Sockets;
using System.Net.Mail;
using System.Windows.Forms;
using Microsoft.Win32;
using Clients;
using vi;
using packetParser;

namespace vi
{
    public interface ISerializer<T>
    {
        void Serialize(T obj);
        T Deserialize();
    }
}
