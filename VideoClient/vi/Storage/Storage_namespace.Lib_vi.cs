/*
 * Pairs a FolderStorageReader with IDisposable, so callers can hold it in a using block.
 */
using System;
using System.Net.Mail;
using System.Net.Mime;
using System.Timers;

namespace vi.Storage
{
    public interface IStorageReaderAccessor: IDisposable
    {
        Clients.FolderStorageReader Reader { get; }
    }
}
