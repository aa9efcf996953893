/*
 * Decodes state packets from hardware controllers and keeps a list of them keyed by a one-byte
 * address. THWControllerList.HWPacketDecode picks the controller kind from the packet's data size,
 * finds or creates the controller under the SyncRoot lock, then calls its DecodeState outside the
 * lock. The base DecodeState stores the packet time and marks the controller lost when the first
 * data byte is zero. The TVers and TAdam overrides then unpack bit fields into their own state and
 * raise stateChange, which they also raise when the controller is lost. The list raises events
 * when controllers are added, replaced or decoded, and when an alarm-contacts packet arrives.
 */
using System;
using System.Collections.Generic;

using Buffers;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using vi;
using packetParser;

namespace HWControllers {
    /// <summary>
    /// Holds a two-bit state plus two flags, filled from a single four-bit nibble by
    /// TVers.DecodeState; Empty has both flags false and vsNormal.
    /// </summary>
    public struct SVersShlafe:IComparable{
        public bool isFire;
        public bool isDuty;
        public EVersState state;
        public static readonly SVersShlafe Empty=new SVersShlafe(false,false,EVersState.vsNormal);
        public SVersShlafe(bool isFire,bool isDuty,EVersState state){
            this.isFire=isFire;
            this.isDuty=isDuty;
            this.state=state;
        }

        /// <summary>
        /// Returns 0 only when all three fields match; any difference, and any object of another
        /// type, gives -1, so the result never orders values and only tests equality.
        /// </summary>
        public int CompareTo(object obj){
            if(obj is SVersShlafe){
                var v=(SVersShlafe)obj;
                if(v.isDuty==isDuty && v.isFire==isFire && v.state==state){
                    return 0;
                }
            }
            return -1;
        }
    }

    public delegate void stateChangeCallback();
    public class THWController {
        public event stateChangeCallback stateChange;
        /// <summary>
        /// Time field copied from the last packet header; it stays 0 until the first packet
        /// arrives.
        /// </summary>
        public uint last_response_time;
        public byte Addr;
        /// <summary>
        /// Starts true and stays true until a packet with a nonzero first byte is decoded.
        /// </summary>
        public bool isLost;
        public string Model;
        public EHWType Type=EHWType.hwNone;

        public THWController(byte addr){
            Addr=addr; isLost=true; last_response_time=0;
        }
        protected void OnStateChange(){
            if(stateChange!=null){
                stateChange();
            }
        }

        /// <summary>
        /// This is the first step of every override. The first data byte doubles as the response
        /// marker, so a zero there marks the controller lost, and the header time is stored either
        /// way.
        /// </summary>
        public virtual void DecodeState(TBuffer Buf){
            byte addr=Buf.buffer[0];
            last_response_time=Buf.ImageHeader.time;
            if(addr==0x00){
                //Контроллер не отвечает
                isLost=true;
            }else{
                isLost=false;
            }
        }
    }   

    public class TVers:THWController{
        public bool BatLow;
        public bool NoPower;
        public bool isDuty;
        public SVersShlafe[] VersShlafes;

        public TVers(byte addr) : base(addr){
            Model="ВЭРС-ПК 24МС";
            Type=EHWType.hwVers; 
            VersShlafes=new SVersShlafe[24];
        }
        public override void DecodeState(TBuffer Buf){
            base.DecodeState(Buf);
            byte state;
            // When the controller is lost, subscribers are still notified, but the flags and the
            // 24 entries keep the values from the last good packet.
            if(isLost){
                OnStateChange();
                return;
            }
            state = Buf.buffer[0];
            // Status byte bits: 0x20 set means duty, 0x10 clear means low battery, 0x40 clear
            // means no power; e.g. 0x60 gives duty on, battery low, power present.
            isDuty =(state & 0x20)!=0; //state.D==1
            BatLow = (state & 0x10)==0;//state.U==0;
            NoPower = (state & 0x40)==0;//state.E==0;
            // Bytes 1..12 each carry two entries, the low nibble going to the even index and the
            // high nibble to the odd one, which is why 13-byte packets map to this type.
            for(int i=0;i<12;i++){
                int k,n;
                byte b1,b2;
                b1=(byte)(Buf.buffer[1+i]&0x0F);
                b2=(byte)((Buf.buffer[1+i]&0xF0)>>4);
                n=i*2;k=i*2+1;
                // Within a nibble, bits 0-1 are the state, bit 2 set means duty and bit 3 clear
                // means fire; e.g. 0x35 gives entry n state 1 with duty and fire, and entry k
                // state 3 with fire but no duty.
                VersShlafes[n].state=(EVersState)(byte)(b1&0x03);
                VersShlafes[k].state=(EVersState)(byte)(b2&0x03);
                VersShlafes[n].isFire=(b1&0x8)==0;
                VersShlafes[k].isFire=(b2&0x8)==0;
                VersShlafes[n].isDuty=(b1&0x4)!=0;
                VersShlafes[k].isDuty=(b2&0x4)!=0;
            }
            OnStateChange();
        }
    }

  
    public class TAdam: THWController{
        public const int Inputs=7;
        public const int Outputs=8;
        public int StateHash { get; private set;}
        /// <summary>
        /// 0..7
        /// </summary>
        private bool[] Out;
        /// <summary>
        /// 0..6
        /// </summary>
        private bool[] In;
        public TAdam(byte addr) : base(addr){
            Type=EHWType.hwAdam;
            Model="ADAM-4050";
            Out=new bool[Outputs];
            In=new bool[Inputs];
        }

        /// <summary>
        /// Returns false while the controller is lost, and for pins at or above Outputs instead of
        /// indexing past the array.
        /// </summary>
        public bool GetOut(int pin){
            return !isLost && pin < Outputs ? Out[pin] : false;
        }

        public bool GetIn(int pin){
            return !isLost && pin < Inputs ? In[pin] : false;
        }

        public override void DecodeState(TBuffer Buf){
            base.DecodeState(Buf);
            byte b;
            // As in TVers, a lost packet leaves Out, In and StateHash at their previous values.
            if(isLost){
                OnStateChange();
                return;
            }
            int k,i;
            // Byte 1 holds the eight outputs, bit k going to Out[k]; walking k down from 7 covers
            // every bit.
            b=Buf.buffer[1];
            k=7;
            for(i=0;i<8;i++){
                if((b & (1<<k))>0){
                    Out[k]=true;
                }else{
                    Out[k]=false;
                }
                k--;
            }
            // Byte 2 holds the seven inputs in bits 0..6; bit 7 is not read.
            b=Buf.buffer[2];
            k=6;
            for(i=0;i<7;i++){
                if((b & (1<<k))>0){
                    In[k]=true;
                }else{
                    In[k]=false;
                }
                k--;
            }
            // Packs the address and the three data bytes into one int, so a change in any of them
            // changes the hash; with little-endian BitConverter, Addr 1 and bytes 0x10,0x02,0x03
            // give 0x03021001.
            StateHash=BitConverter.ToInt32(new byte[]{
                    Addr,
                    Buf.buffer[0],
                    Buf.buffer[1],
                    Buf.buffer[2],
                },0);
            OnStateChange();
        }
    }

    public delegate void OnHWCallback(THWController Controller);
    public delegate void OnContactsCallback(byte? Contacts,DateTime time);

    /// <summary>
    /// Holds the controllers in an ArrayList guarded by SyncRoot through TimedLock; the alarm
    /// contacts state lives here rather than in any controller.
    /// </summary>
    public class THWControllerList:IEnumerable{
        private ArrayList controllers=new ArrayList();
        public readonly NamedObject SyncRoot=new NamedObject("ControllerList.SyncRoot");


        /// <summary>
        /// Null until the first one-byte packet arrives; after that it holds the raw contacts byte
        /// and its header time.
        /// </summary>
        public byte? Contacts;
        public uint LastContactsTime;

        public event OnHWCallback OnHWChangedCallback;
        public event OnContactsCallback ContactsChanged;
        public event EventHandler ControllerAdded;
        public event EventHandler ControllerRemoved;

        /// <summary>
        /// ОБРАЩЕНИЕ ТОЛЬКО В SyncronizedBlock
        /// </summary>
        private THWController findController(byte addr){
                // Linear scan. Addresses stay unique because AddController only creates a
                // controller when this returns null.
                foreach(THWController Controller in controllers){
                    if(Controller.Addr==addr){
                        return Controller;
                    }
                }
            return null;
        }
        /// <summary>
        /// Removes all controllers without raising ControllerRemoved.
        /// </summary>
        public void Clear(){
            using(TimedLock sl=TimedLock.Lock(SyncRoot)){
                controllers.Clear();
            }
        }
        /// <returns>Возвращет добавленный контроллер. Если такой уже был, вернется существующий. Если тип не соответствует известному, результат null</returns>
        public THWController AddController(byte addr,EHWType type){
            THWController Controller;
            // ControllerAdded is raised while the lock is still held, after the controller is in
            // the list; types other than hwVers and hwAdam leave Controller null and nothing is
            // added.
            using(TimedLock sl=TimedLock.Lock(SyncRoot)){
                Controller=findController(addr);
                if(Controller==null){
                    if(type==EHWType.hwVers){
                        Controller=new TVers(addr);
                    }else if(type==EHWType.hwAdam){
                        Controller=new TAdam(addr);
                    }
                    if(Controller!=null){
                        controllers.Add(Controller);
                        if(ControllerAdded!=null){
                            ControllerAdded(Controller,EventArgs.Empty);
                        }
                    }
                }
            }
            return Controller;
        }
        /// <summary>
        /// Вернет истину, если контроллер удалился
        /// </summary>
        public bool RemoveController(byte addr){
            // Raises no event; HWPacketDecode raises ControllerRemoved itself before calling this.
            bool res=false;
            using(TimedLock sl=TimedLock.Lock(SyncRoot)){
                var Controller=findController(addr);
                if(Controller!=null){
                    controllers.Remove(Controller);
                    res=true;
                }
            }
            return res;
        }

        public void HWPacketDecode(TBuffer Buf,bool add_if_not_exists){
            bool updated=false;
            THWController Controller=null;
            if(Buf.DataSize==1){
                //Отработка пакета с тревожными контактами
                Contacts=Buf.buffer[0];
                LastContactsTime=Buf.ImageHeader.time;
                // The source is overwritten and the method returns below, so contacts never reach
                // a controller; the event gets the time as seconds since the Unix epoch.
                Buf.ImageHeader.source=0xFF; //неизвестно
                if(ContactsChanged!=null){
                    ContactsChanged(Contacts,Utils.TimeConverter.timeIndex2time((int)LastContactsTime));
                }
                return;
            }
            EHWType type=EHWType.hwNone;
            // Packet size selects the type: 13 bytes for TVers (status plus 12 nibble pairs), 3
            // for TAdam; any other size stays hwNone, for which AddController returns null.
            if(Buf.DataSize==13){ 
                type=EHWType.hwVers;
            }else if(Buf.DataSize==3){ 
                type=EHWType.hwAdam;
            }
            byte addr=Buf.ImageHeader.source;
            // Only the lookup and insertion run under the lock; DecodeState and the events below
            // run outside it.
            using(TimedLock sl=TimedLock.Lock(SyncRoot)){
                Controller=findController(addr);
                if(Controller==null && add_if_not_exists){
                    Controller=AddController(addr,type);
                }
            }
            if(Controller!=null){
                if(Controller.Type==type){
                    Controller.DecodeState(Buf);
                    updated=true;
                }else{
                    //Найден контроллер с таким адресом, но с другим типом
                    if(add_if_not_exists){
                        if(ControllerRemoved!=null){
                            ControllerRemoved(Controller,EventArgs.Empty);
                        }
                        RemoveController(addr);
                        Controller=AddController(addr,type);
                        if(Controller!=null){
                            Controller.DecodeState(Buf);
                            updated=true;
                        }
                    }
                }
            }  
            // Raised only when DecodeState ran, with the controller that decoded the packet.
            if(updated && OnHWChangedCallback!=null){
                OnHWChangedCallback(Controller);
            }
        }

        /// <summary>
        /// The enumerator is returned without taking SyncRoot; an ArrayList enumerator throws
        /// InvalidOperationException if the list changes during iteration.
        /// </summary>
        public IEnumerator GetEnumerator(){
            return controllers.GetEnumerator();
        }
    }
}
