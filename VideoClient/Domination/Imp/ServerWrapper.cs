/*
 * Exposes one Сервер connection to COM clients through IServer3 and its older IServer2 and IServer
 * interfaces. Connect and disconnect notices come from the control for every server; the wrapper
 * drops those for other servers and raises the matching event on each interface version in turn,
 * oldest first. Time is converted between DateTime and file-time ticks, the state is derived from
 * two flags, and the camera list is copied under a read lock into new CameraWrapper objects.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ВидеоКлиент;
using ВидеоКлиент.Imp;
using vi;

namespace Domination.Imp
{
    internal class ServerWrapper : IServer3
    {
        private Сервер сервер;

        /// <summary>
        /// Handlers go on the control rather than on the server itself, which is why each handler
        /// first checks that the sender is this wrapper's server.
        /// </summary>
        internal ServerWrapper(Сервер сервер, DominationControlInternal dominationControl)
        {
            this.сервер = сервер;
            dominationControl.OnСерверПодключён += new СерверHandler(сервер_СерверПодключён);
            dominationControl.OnСерверОтключён += new СерверHandler(сервер_СерверОтключён);
        }

        public HOST Host
        {
            // The port is cast to ushort to fit the HOST constructor.
            get { return new Domination.HOST(сервер.Host.Host, (ushort)сервер.Host.Port); }
        }

        public long time
        {
            // Server time travels as a UTC file time, the count of 100-nanosecond ticks since
            // 1601, matching DateTime.FromFileTimeUtc in the setter.
            get { return MiscUtils.toFileTimeUtc(сервер.Now); }
            set { сервер.Now = DateTime.FromFileTimeUtc(value); }
        }

        public string Name
        {
            get { return сервер.Название; }
        }

        public ConnectionState State
        {
            // Not connected gives Disconnected; connected but not yet ready for the ActiveX side
            // gives Connecting; connected and ready gives Connected.
            get
            {
                if (!сервер.Подключён)
                {
                    return ConnectionState.Disconnected;
                }

                if (сервер.Готов_ДляActiveX)
                {
                    return ConnectionState.Connected;
                }
                else
                {
                    return ConnectionState.Connecting;
                }
            }
        }

        public IEnumerator Cameras
        {
            get
            {
                // The list is filled inside the read lock so the device collection stays unchanged
                // while it is copied; the returned enumerator walks the copy, so later changes to
                // the server's devices are not seen through it.
                ArrayList list = new ArrayList();

                using (ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
                {
                    foreach (IВидеовход videoIntput in сервер.Видеоустройства)
                    {
                        Видеовход video = (Видеовход)videoIntput;
                        list.Add(new CameraWrapper(video));
                    }
                }
                return list.GetEnumerator();
            }
        }

        /// <summary>
        /// Each interface version has its own private event, so a client subscribed through any of
        /// them gets the notice.
        /// </summary>
        event IServer3Handler connected3;
        event IServer3Handler disconnected3;

        event IServer2Handler connected2;
        event IServer2Handler disconnected2;

        event IServerHandler connected;
        event IServerHandler disconnected;

        event IServer3Handler IServer3.Connected
        {
            add { connected3 += value; }
            remove { connected3 -= value; }
        }

        event IServer3Handler IServer3.Disconnected
        {
            add { disconnected3 += value; }
            remove { disconnected3 -= value; }
        }

        event IServer2Handler IServer2.Connected
        {
            add { connected2 += value; }
            remove { connected2 -= value; }
        }

        event IServer2Handler IServer2.Disconnected
        {
            add { disconnected2 += value; }
            remove { disconnected2 -= value; }
        }

        event IServerHandler IServer.Connected
        {
            add { connected += value; }
            remove { connected -= value; }
        }

        event IServerHandler IServer.Disconnected
        {
            add { disconnected += value; }
            remove { disconnected -= value; }
        }

        private void сервер_СерверПодключён(Сервер sender)
        {
            if (sender != this.сервер)
            {
                return;
            }
            // Each event is checked for null because invoking an event with no subscribers would
            // throw.
            if (connected != null)
            {
                connected(this);
            }
            if (connected2 != null)
            {
                connected2(this);
            }
            if (connected3 != null)
            {
                connected3(this);
            }
        }
        private void сервер_СерверОтключён(Сервер sender)
        {
            if (sender != this.сервер)
            {
                return;
            }
            if (disconnected != null)
            {
                disconnected(this);
            }            
            if (disconnected2 != null)
            {
                disconnected2(this);
            }
            if (disconnected3 != null)
            {
                disconnected3(this);
            }
        }

        [ComVisibleAttribute(false)]
        ErrorCodes IServer3.Flush()
        {
            // Checks run in order: readiness, then version support, then play and control rights
            // together. The first failing check decides the code; for example, a ready server with
            // an old version returns InvalidServerVersion even when rights are also missing.
            if (!сервер.Готов)
            {
                return ErrorCodes.ServerDisconnect;
            }

            if (!сервер.Версия.ПоддерживаемFlush)
            {
                return ErrorCodes.InvalidServerVersion;
            }

            if (!сервер.МожемВоспроизводить || !сервер.МожемУправлять)
            {
                return ErrorCodes.SecurityError;
            }

            // Success is returned right after the command call, without waiting for any reply.
            сервер.послатьКомманду(26, string.Empty);
            return ErrorCodes.Success;
        }
    }
}
