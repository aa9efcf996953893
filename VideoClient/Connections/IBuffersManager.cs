/*
 * Declares a dispatcher that processes or clears clients and handles stream disconnects, plus a
 * manager that checks output buffers and received client data.
 */
using vi;
using Buffers;
using Clients;

namespace Connections
{
    public interface IBufferDispatcher
    {
        void Process(TClient client);
        void Clear();
        void OnDisconnectedClient(TStreamClient streamClient);
    }

    public interface IBuffersManager
    {
        bool CanProcessOutputData(Buffers.TBuffer outBuffer);
        void ProcessRecivedData(TClient client);
        bool CheckOutputReaded(TClient client);
    }
}
