/*
 * Stands in for a network client for one camera of one host, so that encoded data handed in from
 * outside can go through the stream decode pipeline. It owns the input buffer the caller fills and
 * two decoded buffers. It stamps the camera index into the outgoing image header. Equality and
 * hashing use only host and camera index, so a stub can key dictionaries and sets.
 */
using System;
using Clients;
using Connections;

using Buffers;
using packetParser;
using vi;
using Decoders;
using Domination.Net;

namespace Domination
{
   public class ClientStub : Connections.TClient, IVideoClient
   {
      private int camIndex;

      int IVideoClient.SourceNo => camIndex;

      bool IVideoClient.ПолучаемКадрыПоЗапросу => false;

      CamerasDecoders serverDecoders;
      Decoders.CamerasDecoders IVideoClient.ServerDecoders { get { return serverDecoders; } set { serverDecoders = value; } }

      DecodeStatistic decodeStatistic;

      public ClientStub(Host host, int camIndex, CamerasDecoders serverDecoders, ILogSystem logSystem) : base(host)
      {
         Host = host;
         this.camIndex = camIndex;
         this.serverDecoders = serverDecoders;
         decodeStatistic = new DecodeStatisticRT();

         OutBuffer = new TBuffer(ToString() + " OutBuffer");
         InDecodedBuffer = new TDecodedBuffer(this, 1);
         OutDecodedBuffer = new TDecodedBuffer(this, 2);

         decodeContext = new DecodeContext(ToString());

         // In an unchecked context the index wraps when cast to a byte, so camera 257 is stamped
         // as source 1.
         OutBuffer.ImageHeader.source = (byte) camIndex;
      }

      public override DecodeStatistic GetDecodeStatistic(int camIndex)
      {
         return decodeStatistic;
      }

      public override bool IsDecodeBuffersSharedBetweenChanels { get { return false; } }

      public override string ToString()
      {
         return "clientStub " + Host + "[" + camIndex + "]";
      }

      public override bool Equals(object obj)
      {
         ClientStub clientStub = obj as ClientStub;
         if (clientStub == null)
            return false;

         return Host.Equals(clientStub.Host) && camIndex.Equals(clientStub.camIndex);
      }

      public override int GetHashCode()
      {
         return Host.GetHashCode() ^ camIndex.GetHashCode();
      }
   }
}
